/*
 * Builds a bare Timeline in a scene and checks that scheduled callbacks fire in clock order, each
 * exactly once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PlayerLoop;
using Xunit;

public class TimelineTests
{
    [Fact]
    public void AnEventFiresOnceOnlyAfterTheClockHasPassedItsTime()
    {
        Timeline timeline = null;
        Play.Scene(() => timeline = new GameObject("Timeline").AddComponent<Timeline>());
        var fired = new List<string>();
        timeline.AddTimelineEvent(0.1f, () => fired.Add("second"));
        timeline.AddTimelineEvent(0, 0, () => fired.Add("first"));

        // A single frame step fires nothing, not even the event set at time 0.
        FrameLoop.Step();
        Assert.Empty(fired);
        FrameLoop.Run(0.1f);
        Assert.Equal(new[] { "first" }, fired);
        FrameLoop.Run(1);
        Assert.Equal(new[] { "first", "second" }, fired);
    }
}
