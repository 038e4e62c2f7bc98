/*
 * Checks the clock hands, the clock arithmetic, the effect pool and the dance music by driving the
 * game through Play and then looking at which AudioSources are playing. Each test that launches
 * the game clicks the menu telephone and waits 1.1 seconds, past the telephone's delay, before
 * reading scene objects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>Jobs 13 and 14: the clock and the sound.</summary>
public class ClockAndSoundTests
{
    static AudioSource[] Playing
    {
        get { return Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).ToArray(); }
    }

    [Fact]
    public void TheClockStartsAtSevenTurnsItsHandsAndChimesEveryFullHour()
    {
        Play.Launch();
        Play.Do("mouse down Telephone", "wait 1.1");
        var clock = Play.Find<Clock>();
        // At 19:00 the hour hand sits at -570 degrees, which is 19 × 30, so it turns 30 degrees
        // per hour. At 19:30 the minute hand is at -19.5 × 360, one full turn per hour.
        Assert.Equal(-570f, clock.hours.rotation.eulerAngles.z, 0);
        Play.Until(19, 30);
        Assert.Equal(-19.5f * 360, clock.minutes.rotation.eulerAngles.z, 0);

        Play.Until(19, 59);
        // At 19:59 no hour chime is playing yet. The extra 0.02 second wait after 20:00 gives the
        // chime a frame to start.
        Assert.DoesNotContain(Playing, s => s.outputAudioMixerGroup == clock.hourSFXCategory);
        Play.Until(20, 0);
        Play.Do("wait 0.02");
        Assert.Contains(Playing, s => s.outputAudioMixerGroup == clock.hourSFXCategory);
    }

    [Fact]
    public void TheClockShowsHourAndMinuteFromSevenOnAndWrapsAtMidnight()
    {
        // Clock time counts seconds from 19:00: 900 is 15 minutes, 17999 is 23:59:59, and 18000,
        // five hours, wraps the hour to 0 rather than 24.
        Assert.Equal(19, Timeline.GetClockHour(0));
        Assert.Equal(15, Timeline.GetClockMinute(900));
        Assert.Equal(23, Timeline.GetClockHour(17999));
        Assert.Equal(59, Timeline.GetClockMinute(17999));
        Assert.Equal(0, Timeline.GetClockHour(18000));
    }

    [Fact]
    public void EffectsPlayFromTheirGroupsPoolByNameAndStopByGroupOrName()
    {
        Play.Launch();
        Play.Do("mouse down Telephone", "wait 1.1", "key Return", "wait 0.02");
        var sfx = SFX.Instance;
        Assert.Single(Playing, s => s.outputAudioMixerGroup == sfx.group);

        var ring = Game.assets.ringGroup;
        // Each PlayGlobal call takes another source from the ring group's pool, named Ring0 and
        // Ring1 here. Stopping by name ends only Ring1, while stopping the group ends both.
        sfx.PlayGlobal(ring);
        sfx.PlayGlobal(ring);
        Assert.Equal(2, Playing.Count(s => s.outputAudioMixerGroup == ring));
        sfx.StopSpecificSFX(ring, "Ring1");
        Assert.Equal(new[] { "Ring0" }, Playing.Where(s => s.outputAudioMixerGroup == ring).Select(s => s.name));
        sfx.StopSFXCategory(ring);
        Assert.DoesNotContain(Playing, s => s.outputAudioMixerGroup == ring);

        sfx.PlaySpecificSFX(ring, "Ring1", new Vector3(1, 0, 1));
        var played = Assert.Single(Playing, s => s.outputAudioMixerGroup == ring);
        Assert.Equal("Ring1", played.name);
        Assert.Equal(new Vector3(1, 0, 1), played.transform.position);
        // An unknown name plays nothing, so the count stays at one.
        sfx.PlaySpecificSFX(ring, "NoSuchSound", Vector3.zero);
        Assert.Single(Playing, s => s.outputAudioMixerGroup == ring);
    }

    [Fact]
    public void TheMusicMovesToTheDanceTrackAndTellsWhenItEnds()
    {
        Play.Launch();
        Play.Do("mouse down Telephone", "wait 1.1");
        var bgm = Play.Find<BGM>();
        int ended = 0;
        bgm.OnEndOfDance.AddListener(() => ended++);
        bgm.SetBGMState(BGM.State.DANCE);
        // The dance track is playing by 0.6 seconds. The end event has not fired at 10.4 seconds
        // but has fired exactly once by 10.6, by which time Dance0 has stopped.
        Play.Do("wait 0.6");
        Assert.Contains(Playing, s => s.name == "Dance0");
        Play.Do("wait 9.8");
        Assert.Equal(0, ended);
        Play.Do("wait 0.2");
        Assert.Equal(1, ended);
        Assert.DoesNotContain(Playing, s => s.name == "Dance0");
    }
}
