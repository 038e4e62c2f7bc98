/*
 * Coroutine-based NPC task system. Each Task runs DoTask on the MonoBehaviour passed to StartTask
 * and reports progress through a TaskState field that callers poll. Subclasses walk to a point,
 * follow an object, wait for time, an event state, gathered participants or a player's cheer flag,
 * or play NPC cheer and drink routines. Suspension is cooperative: SuspendTask only changes the
 * state. Any DoTask that checks it stops its agent or holds on WaitWhile(IsSuspended) until
 * UnSuspendTask sets the state back to running. npc must be assigned before tasks that use it
 * start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayerInstance;
using UnityEngine;
using UnityEngine.AI;
using static EventSpot;

/// <summary>
/// In the base class, DoTask only logs a warning and ends after one frame, so working tasks
/// override it.
/// </summary>
public class Task
{
    public enum TaskState
    {
        idle,
        running,
        done,
        suspended
    }

    /// <summary>
    /// Moves from idle to running in StartTask and to done in EndTask; suspended is set and cleared
    /// only through the suspend calls.
    /// </summary>
    public TaskState currentTaskState = TaskState.idle;
    public NpcScript npc;
    public bool repeatAfterSuspended;

    /// <summary>
    /// The coroutine belongs to mono, so it stops if that object is destroyed or deactivated, and
    /// the state then stays running.
    /// </summary>
    public void StartTask(MonoBehaviour mono)
    {
        currentTaskState = TaskState.running;
        mono.StartCoroutine(DoTask());
    }

    /// <summary>
    /// Overwrites any state, including suspended.
    /// </summary>
    public void EndTask()
    {
        currentTaskState = TaskState.done;
    }

    public virtual IEnumerator DoTask()
    {
        Debug.LogWarning("BaseTask called");
        yield return null;
        EndTask();
    }

    public bool IsRunning()
    {
        if (currentTaskState == TaskState.running)
        {
            return true;
        }

        return false;
    }

    public bool IsDone()
    {
        if (currentTaskState == TaskState.done)
        {
            return true;
        }

        return false;
    }

    public virtual void SuspendTask()
    {
        currentTaskState = TaskState.suspended;
        
    }
    /// <summary>
    /// Sets running whatever the previous state was.
    /// </summary>
    public virtual void UnSuspendTask()
    {
        currentTaskState = TaskState.running;
    }
    public bool IsSuspended()
    {
        return currentTaskState == TaskState.suspended;
    }
}

public class Task_Walk : Task

{
    private Vector3 destination;
    private readonly NavMeshAgent agent;

    public Task_Walk(Vector3 dest, NavMeshAgent agent)
    {
        this.destination = dest;
        this.agent = agent;
    }

    /// <summary>
    /// Finishes within 2 units of the destination, measured in 3D. Suspension is noticed once per
    /// frame: the agent is retargeted to its own position to stop it, and UnSuspendTask restores
    /// the real destination before the loop continues.
    /// </summary>
    public override IEnumerator DoTask()
    {
        agent.destination = destination; 
        while (true)
        {
            if (currentTaskState == TaskState.suspended)
            {
                agent.destination = agent.transform.position;
                yield return new WaitWhile(IsSuspended);
            }
            if (Vector3.Distance(agent.gameObject.transform.position, destination) < 2)
            {
                break;
            }
            yield return null;
        }
        EndTask();
    }

    public override void SuspendTask()
    {
        base.SuspendTask();
    }
    public override void UnSuspendTask()
    {
        base.UnSuspendTask();
        // Needed because DoTask pointed the agent at its own position while the task was
        // suspended.
        agent.destination = destination;
    }
}

public class Task_Wait : Task
{
    private readonly float seconds;
    
    public Task_Wait(float seconds)
    {
        this.seconds = seconds;
    }

    /// <summary>
    /// Suspension does not pause the timer; it only delays the end. A 5-second wait suspended at 2
    /// s and resumed at 8 s ends at 8 s.
    /// </summary>
    public override IEnumerator DoTask()
    {
        yield return new WaitForSeconds(seconds);
        yield return new WaitWhile(IsSuspended);
        EndTask();
    }
}
public class Task_WaitForEventState : Task
{
    private EventSpot eventSpot;
    private EventStatus eventStatus;
    
    public Task_WaitForEventState(EventSpot eventSpot, EventStatus eventStatus)
    {
        this.eventSpot = eventSpot;
        this.eventStatus = eventStatus;
    }

    /// <summary>
    /// StateIsOrWas also accepts a state that has already passed. Suspension only holds the end
    /// after the state is seen.
    /// </summary>
    public override IEnumerator DoTask()
    {
        yield return new WaitUntil(CheckEventState);
        yield return new WaitWhile(IsSuspended);
        EndTask();
    }

    private bool CheckEventState()
    {
        return eventSpot.StateIsOrWas(eventStatus);
    }
}

public class Task_Cheer : Task
{
    public override IEnumerator DoTask()
    {
        // A random delay of 0 to 1 second staggers NPCs before the cheer. The npc needs a Drink
        // component, and Drinking receives null.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0, 1f));
        yield return npc.Cheering();
        yield return new WaitForSeconds(UnityEngine.Random.Range(0, 0.5f));
        yield return npc.GetComponent<Drink>().Drinking(null);
        EndTask();
    }
}

public class Task_Drink : Task
{
    public override IEnumerator DoTask()
    {
        yield return npc.GetComponent<Drink>().Drinking(null);
        EndTask();
    }
}

public class Task_WaitForParticipants : Task
{
    private List<NpcScript> participants = new List<NpcScript>();
    private float range = 1.0f;
    private float maxTime = 30.0f;

    public Task_WaitForParticipants(List<NpcScript> participants)
    {
        this.participants = participants;
    }

    public override IEnumerator DoTask()
    {
        yield return new WaitUntil(AllTogether);
        EndTask();
    }

    /// <summary>
    /// True only when every participant is within 1 unit of this npc's agent. An empty list passes
    /// at once.
    /// </summary>
    public bool AllTogether()
    {
        foreach (var partner in participants)
        {
            if (Vector3.Distance(npc.agent.transform.position, partner.transform.position) > range) return false;
        }
        return true;
    }
}

public class Task_Follow : Task
{
    private GameObject destination;
    private readonly NavMeshAgent agent;
    private Vector3 offset;

    public Task_Follow(GameObject dest, NavMeshAgent agent, Vector3 offset)
    {
        this.destination = dest;
        this.agent = agent;
        this.offset = offset;
    }

    /// <summary>
    /// The target is re-read every frame, so a moving object is tracked, and resuming needs no
    /// restore because the next pass retargets. The task ends within 2 units of the object itself,
    /// not of object plus offset. For example, with offset (3, 0, 0) it heads 3 units to the side
    /// but finishes as soon as it comes within 2 units of the object.
    /// </summary>
    public override IEnumerator DoTask()
    {
        while (true)
        {
            agent.destination = destination.transform.position + offset;
            if (currentTaskState == TaskState.suspended)
            {
                agent.destination = agent.transform.position;
                yield return new WaitWhile(IsSuspended);
            }
            if (Vector3.Distance(agent.gameObject.transform.position, destination.transform.position) < 2)
            {
                break;
            }
            yield return null;
        }
        EndTask();
    }

    public override void SuspendTask()
    {
        base.SuspendTask();
    }
    public override void UnSuspendTask()
    {
        base.UnSuspendTask();
    }
}

public class Task_ForcePlayerCheer : Task
{
    private PlayerInteraction player;

    public Task_ForcePlayerCheer(PlayerInteraction p)
    {
        player = p;
    }

    /// <summary>
    /// PlayerInteraction.Cheer ignores its arguments, so null and 0 are enough. It blocks the
    /// player and sets CheeredByOther, and the task ends one frame later.
    /// </summary>
    public override IEnumerator DoTask()
    {
        player.Cheer(null, 0);
        yield return null;
        EndTask();
    }
}

public class Task_WaitForPlayerCheer : Task
{
    private PlayerInteraction player;

    public Task_WaitForPlayerCheer(PlayerInteraction p)
    {
        player = p;
    }

    /// <summary>
    /// Cheered becomes true when the player's non-solo cheer animation finishes.
    /// </summary>
    public override IEnumerator DoTask()
    {
        yield return new WaitUntil(GetCheered);
        EndTask();
    }

    public bool GetCheered()
    {
        return player.m_player.Cheered;
    }
}

public class Task_WaitForPlayerDrink : Task
{
    private PlayerInteraction player;

    public Task_WaitForPlayerDrink(PlayerInteraction p)
    {
        player = p;
    }

    /// <summary>
    /// Waits for Cheered to go false again. It only waits if Cheered is already set, for example
    /// after Task_WaitForPlayerCheer; otherwise it ends at once.
    /// </summary>
    public override IEnumerator DoTask()
    {
        yield return new WaitWhile(GetCheered);
        EndTask();
    }
    public bool GetCheered()
    {
        return player.m_player.Cheered;
    }
}
