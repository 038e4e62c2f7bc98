/*
 * Tests for the job rules, run in a live scene through the Play helper. Each test first calls
 * Crowd to start a seeded round, then drives the JobManager, NPCs, player objectives or the prefab
 * pool directly or by simulated key presses. Simulated time moves forward through Play.Do waits or
 * Play.Until, and the assertions check job states, pool contents and positions.
 */
using System.Collections.Generic;
using System.Linq;
using PlayerInstance;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: objectives, the crowd's pools and draws, and jobs.</summary>
public class RuleTests
{
    /// <summary>
    /// The manager is looked up afresh on every access, so each test reads the one that belongs to
    /// the round Crowd just started.
    /// </summary>
    static JobManager Jobs { get { return Play.Find<JobManager>(); } }

    /// <summary>
    /// Every test starts here: a seeded round, calmed, with the clock moved to the same point, so
    /// each test begins from the same repeatable state.
    /// </summary>
    static void Crowd(int seed = 1)
    {
        Play.Round(seed);
        Play.Calm();
        Play.Until(19, 16);
    }

    [Fact]
    public void ATimedObjectiveCountsOnlyStrictlyInsideItsWindow()
    {
        Crowd();
        var player = Play.Player(0);
        float now = Timeline.Instance.clockTime;
        // Both objectives get the same window, so the final check on objective 1 can only fail
        // because the window has closed.
        for (int i = 0; i < 2; i++)
        {
            player.objectives[i].timeBased = true;
            player.objectives[i].startTime = now + 60;
            player.objectives[i].endTime = now + 600;
        }
        var type = player.objectives[0].objectiveType;
        Assert.False(player.CompleteObjectiveIfPossible(type));
        // The window opens 60 clock units after the starting time, and advancing here puts the
        // clock inside it. The first completion then succeeds, and the repeat at once returns
        // false because the objective is already counted.
        Play.Until(19, 18);
        Assert.True(player.CompleteObjectiveIfPossible(type));
        Assert.False(player.CompleteObjectiveIfPossible(type));
        Play.Until(19, 27);
        Assert.False(player.CompleteObjectiveIfPossible(player.objectives[1].objectiveType));
    }

    [Fact]
    public void SpecialSpotsAreDrawnByTheirChanceVisitedByOneNpcAndNoneFromAnEmptyList()
    {
        Crowd();
        // The ranges centre on 3000 and 1000 draws, which is three quarters and one quarter of
        // 4000, with 200 draws of slack either way.
        var draws = Enumerable.Range(0, 4000).Select(_ => Jobs.ChooseSpecialSpot().name).ToList();
        Assert.InRange(draws.Count(d => d == "Bar"), 2800, 3200);
        Assert.InRange(draws.Count(d => d == "Buffet"), 800, 1200);

        var bar = Play.Find<SpecialSpot>("Bar");
        Jobs.PrepareSpecialSpot(bar);
        var visit = Jobs.runningJobs.Single();
        var visitor = visit.npc;
        // This polls in 0.02 steps, up to 500 times, until the visitor is within 1 unit of the
        // bar.
        for (int i = 0; i < 500 && Vector3.Distance(visitor.transform.position, bar.transform.position) > 1; i++)
        {
            Play.Do("wait 0.02");
        }
        // One job while the visitor stands at the spot shows that no second NPC was sent to it.
        Assert.Single(Jobs.runningJobs);
        Assert.InRange(Vector3.Distance(visitor.transform.position, bar.transform.position), 0, 1);
        Play.Do("wait 5");
        Assert.Equal(Job.JobState.done, visit.jobState);

        // An empty spot list yields null, and preparing a null spot must add no job.
        int running = Jobs.runningJobs.Count;
        Jobs.specialSpots.Clear();
        Assert.Null(Jobs.ChooseSpecialSpot());
        Jobs.PrepareSpecialSpot(null);
        Assert.Equal(running, Jobs.runningJobs.Count);
    }

    [Fact]
    public void TheFreeNpcPoolNeverLendsAnNpcTwice()
    {
        Crowd();
        var lent = Jobs.getFreeNPCs(3);
        Assert.Equal(3, lent.Distinct().Count());
        // After 3 of the 8 are lent, asking for 6 returns nothing rather than the 5 that are left.
        Assert.Empty(Jobs.getFreeNPCs(6));
        var rest = Jobs.getFreeNPCs(5);
        Assert.Empty(lent.Intersect(rest));
        Assert.Empty(Jobs.getFreeNPCs(1));

        // With every NPC lent out, these key actions must start no job.
        Play.Do("key L", "key M", "wait 0.02");
        Assert.Empty(Jobs.runningJobs);
    }

    [Fact]
    public void EachPairSentToCheerStandsCloseEnoughToMeetAndComesBack()
    {
        // Seed 29: the second pair's spots once lay farther apart than the 1 unit they wait for.
        Crowd(29);
        for (int i = 0; i < 2; i++)
        {
            var before = Jobs.runningJobs.ToList();
            Play.Do("key L", "wait 0.02");
            // The new pair is whatever appeared in the running list after the key press.
            var pair = Jobs.runningJobs.Except(before).ToList();
            Play.Do("wait 12");
            Assert.Equal(2, pair.Count);
            Assert.All(pair, j => Assert.Equal(Job.JobState.done, j.jobState));
        }
    }

    [Fact]
    public void ACheerHoldsTheNpcsJobAndTheNpcComesBackToThePoolOnceItIsDone()
    {
        Crowd();
        var npc = Jobs.getFreeNPCs(1).Single();
        var job = new Job(Jobs, npc, new Task_Wait(1));
        // The job is registered and assigned by hand, in the same way the manager would do it.
        Jobs.runningJobs.Add(job);
        npc.AssignJob(job);
        // K is pressed halfway through the 1-unit wait, and the job stays suspended and listed
        // until the NPC is free again.
        Play.Do("wait 0.5", "key K", "wait 1.5");
        Assert.Equal(Job.JobState.suspended, job.jobState);
        Assert.Contains(job, Jobs.runningJobs);
        Play.Do("wait 3");
        Assert.Equal(Job.JobState.done, job.jobState);
        Assert.DoesNotContain(job, Jobs.runningJobs);
        Assert.Equal(NpcScript.NpcState.idle, npc.npcState);
    }

    [Fact]
    public void ThePoolKeepsALookForEachOpenPlayerSlot()
    {
        Crowd();
        var prefabs = Game.assets.prefabManager;
        // After the round spawns, no NPC look is left and exactly two player looks remain.
        Assert.Null(prefabs.GetRandomNotUsedObjectNpc(Vector3.zero, Quaternion.identity));
        Assert.NotNull(prefabs.GetRandomNotUsedObjectPlayer(Vector3.zero, Quaternion.identity));
        Assert.NotNull(prefabs.GetRandomNotUsedObjectPlayer(Vector3.zero, Quaternion.identity));
        Assert.Null(prefabs.GetRandomNotUsedObjectPlayer(Vector3.zero, Quaternion.identity));
        var looks = prefabs.GetPlayerInstancesCreations().Select(c => c.CharacterPrefab.name + c.Hat.name);
        Assert.Equal(4, looks.Distinct().Count());
    }

    [Fact]
    public void ASuspendedJobHoldsItsNpcAndResumesWhereItStopped()
    {
        Crowd();
        var npc = Jobs.getFreeNPCs(1).Single();
        var target = npc.transform.position + new Vector3(6, 0, 0);
        var job = new Job(Jobs, npc, new Task_Walk(target, npc.agent), new Task_Wait(1));
        npc.AssignJob(job);
        Play.Do("wait 0.5");
        // Suspending mid-walk must freeze the NPC, which the unchanged position over the next wait
        // shows.
        job.SuspendJob();
        Play.Do("wait 0.1");
        var stopped = npc.transform.position;
        Play.Do("wait 1");
        Assert.Equal(stopped, npc.transform.position);
        Assert.Equal(Job.JobState.suspended, job.jobState);

        job.UnSuspendJob();
        Play.Do("wait 1.5");
        Assert.Equal(Job.JobState.running, job.jobState);
        // The NPC reaches the exact target while the job is still running its 1-unit wait.
        Assert.Equal(target, npc.transform.position);
        Play.Do("wait 1.5");
        Assert.Equal(Job.JobState.done, job.jobState);
        Assert.Null(npc.currentJob);
    }

    [Fact]
    public void ASuspendedNpcIgnoresACheerAndADeadOneTakesNoJob()
    {
        Crowd();
        var npc = Jobs.getFreeNPCs(1).Single();
        // Drinking suspends the NPC, so the cheer that follows is ignored, and the NPC returns to
        // idle on its own.
        npc.Drink();
        Assert.Equal(NpcScript.NpcState.suspended, npc.npcState);
        npc.Cheer(null, 0);
        Play.Do("wait 1.5");
        Assert.True(npc.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("LorroniaTalk"));
        Assert.Equal(NpcScript.NpcState.idle, npc.npcState);

        npc.GetComponent<Drink>().Kill();
        npc.Drink();
        Play.Do("wait 1.5");
        Assert.Equal(NpcScript.NpcState.dead, npc.npcState);
        // A dead NPC refuses the job and keeps its navigation agent disabled.
        npc.AssignJob(new Job(Jobs, npc, new Task_Wait(0)));
        Assert.Null(npc.currentJob);
        Assert.False(npc.agent.enabled);
    }

    [Fact]
    public void NoGuestComesToCheerADeadPlayer()
    {
        Crowd();
        Play.WalkTo(0, Play.Find<SpecialSpot>("Buffet").transform);
        Play.WalkTo(1, Play.Player(0).transform);
        Play.Press(0, "yButton");
        Play.Press(1, "yButton");
        Play.Press(0, "xButton");
        Play.Press(1, "xButton");
        Play.Do("wait 1.1");
        // Both players must be dead before the cheer requests are tried.
        Assert.All(Object.FindObjectsOfType<Player>(), p => Assert.Equal(Player.PlayerState.Dead, p.CurrentPlayerState));
        for (int i = 0; i < 10; i++)
        {
            Jobs.PrepareCheerPlayer();
        }
        Assert.Empty(Jobs.runningJobs);
        // Ten requests with no living player leave all 8 NPCs free.
        Assert.Equal(8, Jobs.getFreeNPCs(8).Count);
    }
}
