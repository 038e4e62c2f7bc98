using System.Linq;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one global state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's game as a player would, one command at a time.</summary>
static class Play
{
    public static void Launch(int seed = 1)
    {
        Game.Start(seed);
    }

    public static void Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            Game.Execute(command);
        }
    }

    /// <summary>Plugs in two gamepads, starts a round from the menu's telephone and joins both.</summary>
    public static void Round(int seed = 1)
    {
        Launch(seed);
        Do("joystick 0 Pad", "joystick 1 Pad", "wait 1.1", "mouse down Telephone", "wait 1.2",
            "press controller_0_aButton", "press controller_1_aButton", "wait 0.1");
    }

    /// <summary>Keeps the crowd from starting jobs by chance, so that only the players act.</summary>
    public static void Calm()
    {
        var jobs = Find<JobManager>();
        jobs.goToCheerChance = jobs.goToCheerPlayerChance = jobs.goToSpecialSpotChance = 0;
    }

    /// <summary>Builds a scene of the test's own and loads it.</summary>
    public static void Scene(System.Action build)
    {
        SceneManager.Register("Test", build);
        SceneManager.LoadScene("Test");
        FrameLoop.Step();
    }

    public static T Find<T>(string name = null) where T : Component
    {
        return Object.FindObjectsOfType<T>().First(c => name == null || c.name == name);
    }

    /// <summary>Taps a gamepad button and runs the frame that reads it.</summary>
    public static void Press(int controller, string button)
    {
        Do("press controller_" + controller + "_" + button, "wait 0.02");
    }

    /// <summary>Holds the stick toward the target, even a moving one, until the player is near it.</summary>
    public static void WalkTo(int controller, Transform target)
    {
        var player = Player(controller).transform;
        for (int i = 0; i < 1000 && Vector3.Distance(player.position, target.position) > 1f; i++)
        {
            var way = (target.position - player.position).normalized;
            Input.SetAxis("controller_" + controller + "_leftStickX", way.x);
            Input.SetAxis("controller_" + controller + "_leftStickY", way.z);
            FrameLoop.Step();
        }
        Input.SetAxis("controller_" + controller + "_leftStickX", 0);
        Input.SetAxis("controller_" + controller + "_leftStickY", 0);
        FrameLoop.Step();
    }

    /// <summary>Runs the frames until the game clock shows the given time.</summary>
    public static void Until(int hour, int minute)
    {
        while (Timeline.GetClockHour(Timeline.Instance.clockTime) != hour || Timeline.GetClockMinute(Timeline.Instance.clockTime) != minute)
        {
            FrameLoop.Step();
        }
    }

    public static bool InState(Component component, string state)
    {
        return component.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
    }

    public static PlayerInstance.Player Player(int controller)
    {
        return Object.FindObjectsOfType<PlayerInstance.Player>().Single(p => p.ControllerIndex == controller);
    }
}
