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
        Assert.Equal(0f, controllers.GetAxisForIndex("leftStickX", 1));
        Play.Do("wait 1");
        Assert.Equal(0.5f, controllers.GetAxisForIndex("leftStickX", 1));
        Play.Do("press controller_1_bButton", "wait 0.02");
        Assert.True(controllers.GetButtonDownForIndex("bButton", 1));
        Assert.True(controllers.GetButtonForIndex("bButton", 1));
        Play.Do("wait 0.02");
        Assert.True(controllers.GetButtonUpForIndex("bButton", 1));
        Assert.False(controllers.GetButtonForIndex("bButton", 1));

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
        Assert.Equal(0.25f, controllers.GetAxisForObject("leftStickY", player));
        Assert.False(controllers.GetButtonForObject("xButton", player));
        Assert.True(controllers.GetButtonDownForObject("xButton", Play.Player(0).gameObject));
        Play.Do("axis controller_1_leftStickY 0");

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
    }
}
