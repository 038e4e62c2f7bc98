using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Linq;

/// <summary>
/// A job consists of a number of tasks each NPC can
/// execute in a specific order to reach a specific grand object
/// given the physical limitations of ther world the game
/// is played in. The phase in which an NPC is (queued, running,
/// occupied) or not (done, suspended). 
/// </summary>
public class Job
{
    /// <summary>
    /// the sequence of states the current Job is in
    /// and therefore the NPC -> jobcancelable, readTask, jobpossible,
    /// idle in a symbolic style.
    /// </summary>
    public enum JobState { idle, running, done, suspended };
    /// <summary>
    /// a list of tasks that are executed to run in
    /// a well-defined manner.
    /// </summary>
    private List<Task> tasks;
    /// <summary>
    /// reference back to the main-thread.
    /// </summary>
    private MonoBehaviour mono;
    /// <summary>
    /// the character that is to be affected
    /// by the given tasks and who may be
    /// in several states, as defined in NPCScript.
    /// </summary>
    public NpcScript npc;
    /// <summary>
    /// the state changes throughout the applicability of
    /// the behaviour from idle over running and
    /// sometimes suspended in realtion to the NPC-state.
    /// </summary>
    public JobState jobState;
    private int TaskIndex;
    /// <summary>
    /// Generates a job ready for execution
    /// by indexing into our NPCs it to work with and
    /// </summary>
    /// <param name="mono"> referece to calling main-threaded class for callbacks </param>
    /// <param name="npc"> the character considered for the tasks </param>
    /// <param name="tasks"> list of tasks to be executed in a row for the NPC </param>
    public Job(MonoBehaviour mono, NpcScript npc, List<Task> tasks)
    {
        this.tasks = tasks;
        this.mono = mono;
        this.npc = npc;
        SetNPC();
    }
    /// <summary>
    /// Powerful constructor that can have any number of task
    /// as input. Other than that, the same as the constructor
    /// with a list as input.
    /// </summary>
    /// <param name="mono"> referece to calling main-threaded class for callbacks </param>
    /// <param name="npc"> the character considered for the tasks </param>
    /// <param name="tasks"> list of tasks to be executed in a row for the NPC </param>
    public Job(MonoBehaviour mono, NpcScript npc, params Task[] tasks)
    {
        this.tasks = new List<Task>();
        this.tasks.AddRange(tasks);
        this.mono = mono;
        this.npc = npc;
        SetNPC();
    }
    /// <summary>
    /// The most crucial method to use when brinkning these tasks to live.
    /// Executes all the tasks in the preserved order and sets
    /// the right state for both, job and npc.
    /// </summary>
    public IEnumerator DoJob()
    {
        jobState = JobState.running;
        npc.npcState = NpcScript.NpcState.occupied;
        // TaskIndex is kept on the Job rather than in the loop, so it records how far the task
        // list has progressed. Suspend and UnSuspend act on that current task.
        while (TaskIndex < tasks.Count)
        {
            Task task = tasks[TaskIndex];
            task.StartTask(mono);
            // This waits frame by frame until the current task reports done, and suspension keeps
            // the loop waiting here.
            yield return new WaitUntil(task.IsDone);
            TaskIndex++;
        }
        yield return null;
        jobState = JobState.done;
        // The job is marked done before the NPC is told, so EndJob sees the finished state.
        npc.EndJob();
    }
    /// <summary>
    /// method is actually never used, once existed
    /// for debugging the right NPC assignment form
    /// other class. Sets the npc-attribute as a side-effect.
    /// </summary>
    /// <param name="npc"> we wish to execute this Job on. </param>
    private void SetNPC(NpcScript npc)
    {
        this.npc = npc;
        foreach (Task task in tasks)
        {
            task.npc = npc;
        }
    }
    /// <summary>
    /// Will allow each task to share the state
    /// of the character that has been allocated to execute
    /// this Job. For now, it can only be used in the constructors of Job.
    /// </summary>
    private void SetNPC()
    {
        foreach (Task task in tasks)
        {
            task.npc = npc;
        }
    }
    /// <summary>
    /// checks whether this job is suspended.
    /// </summary>
    /// <returns>returns true if the job has the state as being suspended</returns>
    private bool IsSuspended()
    {
        return jobState == JobState.suspended;
    }
    /// <summary>
    /// suspends the whole job and its tasks too.
    /// </summary>
    public void SuspendJob()
    {
        // Only the state and the current task are changed, and DoJob keeps polling that same task.
        jobState = JobState.suspended;
        tasks[TaskIndex].SuspendTask();
    }
    /// <summary>
    /// reverses the suspension of the pausing state back to running.
    /// </summary>
    public void UnSuspendJob()
    {
        jobState = JobState.running;
        tasks[TaskIndex].UnSuspendTask();
    }
}
