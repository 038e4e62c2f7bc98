/*
 * Builds a scene of its own with Play.Scene, holding a NavControllerMovement walker, a RandomNav
 * wanderer, and a LookToCam object under a parent turned 90 degrees about y. It then checks each
 * mover.
 */
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>Job 18: the movers a scene maker tries things with.</summary>
public class MoverTests
{
    [Fact]
    public void NavControllerWalksByTheAxesRandomNavWandersAndNPicksAPointAndLookToCamHoldsItsRotation()
    {
        Play.Launch();
        GameObject walker = null, wanderer = null, holder = null;
        Play.Scene(() =>
        {
            walker = new GameObject("Walker");
            walker.AddComponent<NavMeshAgent>();
            walker.AddComponent<NavControllerMovement>();
            wanderer = new GameObject("Wanderer");
            wanderer.AddComponent<NavMeshAgent>();
            wanderer.AddComponent<RandomNav>();
            var parent = new GameObject("Turned");
            parent.transform.rotation = Quaternion.Euler(0, 90, 0);
            holder = new GameObject("Holder");
            holder.transform.SetParent(parent.transform);
            holder.AddComponent<LookToCam>();
        });

        Input.SetAxis("Horizontal", 1);
        Play.Do("wait 1");
        Input.SetAxis("Horizontal", 0);
        // One second of Horizontal at 1 moves the walker 3 to 3.6 units along x, with z left at 0.
        Assert.InRange(walker.transform.position.x, 3f, 3.6f);
        Assert.Equal(0f, walker.transform.position.z);

        var agent = wanderer.GetComponent<NavMeshAgent>();
        var first = agent.destination;
        // The wanderer's first destination has a whole-number x between -10 and 9. Pressing N
        // picks a different one.
        Assert.InRange(first.x, -10, 9);
        Assert.Equal(first.x, (float)System.Math.Round(first.x));
        Play.Do("key N", "wait 0.02");
        Assert.NotEqual(first, agent.destination);
        Assert.InRange(agent.destination.z, -10, 9);

        // The holder's world rotation stays at the asserted angles instead of taking on the
        // parent's turn.
        Assert.Equal(new Vector3(0, 0, -1), holder.transform.rotation.eulerAngles);
    }
}
