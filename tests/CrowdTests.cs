/*
 * Drives the crowd with the K, L and M keys and follows the event through its prepare, running and
 * done states. Play.Calm first zeroes the chances of NPCs starting jobs by themselves, so only the
 * keys and the clock set them moving. The checks read NPC state, animator state through
 * Play.InState, and the JobManager's running jobs.
 */
using System.Linq;
using PlayerInstance;
using UnityEngine;
using Xunit;

/// <summary>Jobs 11 and 12: the crowd and the event.</summary>
public class CrowdTests
{
    static NpcScript[] Npcs { get { return Object.FindObjectsOfType<NpcScript>(); } }

    [Fact]
    public void KeysMakeTheCrowdCheerPairUpAndComeToCheerAPlayer()
    {
        Play.Round();
        Play.Calm();
        // By 19:16 the round's crowd has come in, and after 0.1 more seconds at least one NPC is
        // walking.
        Play.Until(19, 16);
        var jobs = Play.Find<JobManager>();
        Play.Do("wait 0.1");
        Assert.Contains(Npcs, n => n.agent.velocity.magnitude > 0);

        // K suspends every NPC at once. Within 1.5 seconds some cheer or drink, and 3 seconds
        // later all are idle again.
        Play.Do("key K", "wait 0.02");
        Assert.All(Npcs, n => Assert.Equal(NpcScript.NpcState.suspended, n.npcState));
        Play.Do("wait 1.5");
        Assert.Contains(Npcs, n => Play.InState(n, "LorroniaCheers") || Play.InState(n, "LorroniaDrink"));
        Play.Do("wait 3");
        Assert.All(Npcs, n => Assert.Equal(NpcScript.NpcState.idle, n.npcState));

        Play.Do("key L", "wait 0.02");
        // L starts exactly two jobs, one for each NPC of the pair.
        var pair = jobs.runningJobs.Select(j => j.npc).ToList();
        Assert.Equal(2, pair.Count);
        // Each of the pair cheers once both stand together, after a short random pause.
        var cheered = new System.Collections.Generic.HashSet<NpcScript>();
        // 250 frames of 0.02 seconds sample 5 seconds, so a brief cheer by either NPC is caught
        // whenever it falls.
        for (int i = 0; i < 250; i++)
        {
            Play.Do("wait 0.02");
            cheered.UnionWith(pair.Where(n => Play.InState(n, "LorroniaCheers")));
        }
        Assert.Equal(2, cheered.Count);
        Play.Do("wait 5");
        Assert.All(pair, n => Assert.Null(n.currentJob));
        Assert.All(pair, n => Assert.Equal(NpcScript.NpcState.idle, n.npcState));

        Play.Do("key M", "wait 0.02");
        // M adds a job whose NPC walks to a player. B from that player keeps the job running, and
        // X ends it 3.5 seconds later and unblocks the player.
        var guest = jobs.runningJobs.Last().npc;
        Play.Do("wait 6");
        var player = Object.FindObjectsOfType<Player>().Single(p => p.CheeredByOther);
        Assert.True(player.Blocked);
        Assert.True(Vector3.Distance(guest.transform.position, player.transform.position) < 2);
        Play.Press(player.ControllerIndex, "bButton");
        Play.Do("wait 1.5");
        Assert.NotNull(guest.currentJob);
        Play.Press(player.ControllerIndex, "xButton");
        Play.Do("wait 3.5");
        Assert.Null(guest.currentJob);
        Assert.False(player.Blocked);
    }

    [Fact]
    public void TheEventPreparesRunsAndEndsWithItsCrowdThePhoneAndTheSpeech()
    {
        Play.Round();
        Play.Calm();
        var eventSpot = Play.Find<EventSpot>();
        var telephone = Play.Find<Interaction.Telephone>();
        var speaker = Play.Find<ListenToEventSpot>();
        Play.Until(19, 41);
        // At 19:41 the event is preparing with 2 to 4 NPCs. At 20:01 it runs: the telephone rings,
        // the speaker speaks, and every attendee is occupied within 2 units of the event
        // collider's bounds on x and z.
        Assert.Equal(EventSpot.EventStatus.prepare, eventSpot.eventStatus);
        Assert.InRange(eventSpot.attendingNPCs.Count, 2, 4);

        Play.Until(20, 1);
        Assert.Equal(EventSpot.EventStatus.running, eventSpot.eventStatus);
        Assert.True(Play.InState(telephone, "Ringing"));
        Assert.True(Play.InState(speaker, "Speaking"));
        Play.Do("wait 0.6");
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.name == "SpeechTrack0" && s.isPlaying);
        var area = eventSpot.coll.bounds;
        Assert.All(eventSpot.attendingNPCs, n =>
        {
            Assert.InRange(n.transform.position.x, area.min.x - 2, area.max.x + 2);
            Assert.InRange(n.transform.position.z, area.min.z - 2, area.max.z + 2);
            Assert.Equal(NpcScript.NpcState.occupied, n.npcState);
        });

        // By 20:21 the event is done and both animators are back to Idle. The attendees go idle
        // within 2.1 more seconds.
        Play.Until(20, 21);
        Assert.Equal(EventSpot.EventStatus.done, eventSpot.eventStatus);
        Assert.True(Play.InState(telephone, "Idle"));
        Assert.True(Play.InState(speaker, "Idle"));
        Play.Do("wait 2.1");
        Assert.All(eventSpot.attendingNPCs, n => Assert.Equal(NpcScript.NpcState.idle, n.npcState));
    }

    [Fact]
    public void TheEventsCrowdSetsOffWithinAPrepareWindowThatCrossesTheHour()
    {
        Play.Round();
        Play.Calm();
        var eventSpot = Play.Find<EventSpot>();
        // The window now runs from minute 50 to hour 1, minute 5. The jobs taken at 19:41 are
        // therefore still idle at 19:49, and all have left idle by 20:06.
        eventSpot.startPrepareM = 50;
        eventSpot.endPrepareH = 1;
        eventSpot.endPrepareM = 5;
        Play.Until(19, 41);
        var jobs = eventSpot.attendingNPCs.Select(n => n.currentJob).ToList();
        Assert.NotEmpty(jobs);
        Play.Until(19, 49);
        Assert.All(jobs, j => Assert.Equal(Job.JobState.idle, j.jobState));
        Play.Until(20, 6);
        Assert.All(jobs, j => Assert.NotEqual(Job.JobState.idle, j.jobState));
    }
}
