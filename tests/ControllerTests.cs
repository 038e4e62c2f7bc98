/*
 * Covers how gamepads are noticed and read through the controller manager. Raw joystick, axis and
 * press commands plug pads in and set inputs, and the manager is then asked by slot index or by a
 * scene object. A pad counts only about a second after it is plugged in, so the tests wait 1 to
 * 1.1 seconds before reading it.
 */
using UnityEngine;
using Xunit;

/// <summary>Job 17: gamepads plugged and unplugged, read by slot or by a player's object.</summary>
public class ControllerTests
{
    [Fact]
    public void PluggingAndUnpluggingIsNoticedWithinASecondAndInputsAreReadBySlotOrObject()
    {
        Play.Launch();
        var controllers = Game.assets.controllerManager;
        Play.Do("wait 0.5", "joystick 1 Pad", "axis controller_1_leftStickX 0.5", "wait 0.02");
        // 0.02 seconds after plugging, slot 1 still reads 0. After one more second the held 0.5
        // comes through.
        Assert.Equal(0f, controllers.GetAxisForIndex("leftStickX", 1));
        Play.Do("wait 1");
        Assert.Equal(0.5f, controllers.GetAxisForIndex("leftStickX", 1));
        Play.Do("press controller_1_bButton", "wait 0.02");
        // A press is down and held for the frame that reads it, and it is released on the next
        // frame.
        Assert.True(controllers.GetButtonDownForIndex("bButton", 1));
        Assert.True(controllers.GetButtonForIndex("bButton", 1));
        Play.Do("wait 0.02");
        Assert.True(controllers.GetButtonUpForIndex("bButton", 1));
        Assert.False(controllers.GetButtonForIndex("bButton", 1));

        // A joystick command without a name unplugs the pad. After that, slot 1 reads 0 even
        // though its axis is still set to 0.5.
        Play.Do("joystick 1", "wait 1");
        Assert.Equal(0f, controllers.GetAxisForIndex("leftStickX", 1));
        Play.Do("axis controller_1_leftStickX 0");
    }

    [Fact]
    public void APlayersObjectReadsOnlyItsOwnGamepadAndAnUnregisteredOneTakesTheNextFreeSlot()
    {
        Play.Round();
        var controllers = Game.assets.controllerManager;
        var player = Play.Player(1).gameObject;
        Play.Do("axis controller_1_leftStickY 0.25", "press controller_0_xButton", "wait 0.02");
        // Player 1's object reads only slot 1, so controller 0's X press reaches player 0 and not
        // player 1.
        Assert.Equal(0.25f, controllers.GetAxisForObject("leftStickY", player));
        Assert.False(controllers.GetButtonForObject("xButton", player));
        Assert.True(controllers.GetButtonDownForObject("xButton", Play.Player(0).gameObject));
        Play.Do("axis controller_1_leftStickY 0");

        // The Timeline object has no pad of its own. Once slot 2 registers, its reads go to slot
        // 2, as the B press on controller 2 shows.
        var stranger = Play.Find<Timeline>().gameObject;
        Assert.False(controllers.GetButtonDownForObject("bButton", stranger));
        Assert.False(controllers.IsRegistered(2));
        Play.Do("joystick 2 Pad", "wait 1");
        Assert.False(controllers.GetButtonUpForObject("bButton", stranger));
        Assert.True(controllers.IsRegistered(2));
        Play.Do("press controller_2_bButton", "wait 0.02");
        Assert.True(controllers.GetButtonDownForObject("bButton", stranger));

        Play.Do("joystick 1", "wait 1", "axis controller_1_leftStickY 1");
        Assert.Equal(0f, controllers.GetAxisForObject("leftStickY", player));
        Play.Do("axis controller_1_leftStickY 0");

        // A player whose gamepad is gone takes the next one plugged in.
        Play.Do("joystick 3 Pad", "wait 1.1", "axis controller_3_leftStickY 1");
        Assert.Equal(1f, controllers.GetAxisForObject("leftStickY", player));
        Play.Do("axis controller_3_leftStickY 0");
    }

    [Fact]
    public void OnlyTheFourInputSlotsAreTakenSoAFifthGamepadBringsInNoPlayer()
    {
        Play.Launch();
        var controllers = Game.assets.controllerManager;
        // Five pads join, yet only slots 0 to 3 make players. Slot 4 never registers, not even
        // after slot 0 is unplugged and player 0's inputs are asked for.
        Play.Do("joystick 0 Pad", "joystick 1 Pad", "joystick 2 Pad", "joystick 3 Pad", "joystick 4 Pad", "wait 1.1",
            "mouse down Telephone", "wait 1.2", "press controller_0_aButton", "press controller_1_aButton",
            "press controller_2_aButton", "press controller_3_aButton", "press controller_4_aButton", "wait 0.1");
        Assert.Equal(4, Object.FindObjectsOfType<PlayerInstance.Player>().Length);
        Assert.False(controllers.IsRegistered(4));

        Play.Do("joystick 0", "wait 1.1");
        controllers.GetInputsForObject(Play.Player(0).gameObject);
        Assert.False(controllers.IsRegistered(4));
    }
}
