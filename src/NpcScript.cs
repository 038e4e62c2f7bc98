/*
 * Drives one NPC's movement and job state. While idle it wanders to random navmesh points.
 * JobManager assigns Jobs whose coroutines run on this object, and cheering or drinking suspends
 * the current job and resumes it afterwards. A dead NPC ignores new jobs and has its NavMeshAgent
 * switched off.
 */
using System.Collections;
using System.Collections.Generic;
using PlayerInstance;
using UnityEngine;
using UnityEngine.AI;

public class NpcScript : MonoBehaviour, Interaction.Cheerable
{

    public Job currentJob;
    public UnityEngine.AI.NavMeshAgent agent;
    public NpcState npcState;

    [SerializeField]
    public Animator m_animator;

    // fixing stuff for cheering
    private bool canResetNow;
    private bool walkChanged;
    //end fixing stuff for cheering
    public enum NpcState
    {
        idle, occupied, suspended, dead
    }

    // Start is called before the first frame update
    void Start()
    {
        // Registers with the first JobManager found, so one must exist in the scene when Start
        // runs.
        agent = GetComponent<NavMeshAgent>();
        StartCoroutine(IdleWalking());
        FindObjectOfType<JobManager>().AddMeForWork(this);

        m_animator = GetComponentInChildren<Animator>();
    }

    void Update() {
        // Every NPC checks this key, so pressing K makes all NPCs cheer at once, without a player.
        if (Input.GetKeyDown(KeyCode.K)) {
            Cheer(null, 3f);
        }

        if(agent.velocity.magnitude >= 0.2){
            m_animator.SetBool("walking",true);
        }else{
            m_animator.SetBool("walking",false);
        }

        if (npcState == NpcState.dead) {
            agent.enabled = false;
        }
    }

    /// <summary>
    /// While idle, it picks a point within 15 units and pauses 0 to 5 seconds before picking again.
    /// In any other state it rechecks every frame.
    /// </summary>
    IEnumerator IdleWalking()
    {
        while (true)
        {
            if (npcState == NpcState.idle)
            {
                Vector3 loc = RandomNavmeshLocation(15.0f, transform.position);
                agent.destination = loc;
                float seconds = UnityEngine.Random.Range(0.0f, 5.0f); //Until NPC walks again
                yield return new WaitForSeconds(seconds);
            }
            else
            {
                //infinte loop check diffrence state after 1 frame
                yield return null;
            }
        }
    }

    /// <summary>
    /// Retries until NavMesh.SamplePosition finds navmesh within 1 unit of a random point in the
    /// sphere, using area mask 1. A hit exactly at the origin also counts as a miss, so navmesh
    /// must be reachable near position for the loop to end.
    /// </summary>
    public static Vector3 RandomNavmeshLocation(float radius, Vector3 position)
    {
        Vector3 randomLocation = Vector3.zero;
        while (randomLocation == Vector3.zero)
        {
            Vector3 randomDirection = UnityEngine.Random.insideUnitSphere * radius;
            randomDirection += position;
            NavMeshHit hit;
            if (NavMesh.SamplePosition(randomDirection, out hit, 1f, 1))
            {
                randomLocation = hit.position;
            }
        }
        return randomLocation;
    }

    /// <summary>
    /// From idle it stops the agent by making its own position the destination; from occupied it
    /// pauses the job. A suspended or dead NPC is left as it is, so the second call DrinkCo makes
    /// during a cheer changes nothing.
    /// </summary>
    void SuspendJob()
    {
        Debug.Log("SuspendJob @" + Time.timeSinceLevelLoad);

        if (npcState == NpcState.idle)
        {
            npcState = NpcState.suspended;
            agent.destination = agent.transform.position;
        }
        else if (npcState == NpcState.occupied)
        {
            npcState = NpcState.suspended;
            currentJob.SuspendJob();
        }

    }
    /// <summary>
    /// Acts only on a suspended NPC: with a job it resumes it as occupied, otherwise it returns to
    /// idle.
    /// </summary>
    void UnSuspendJob()
    {
        Debug.Log("UnSuspendJob @" + Time.timeSinceLevelLoad);

        if (npcState == NpcState.suspended)
        {
            if (currentJob != null)
            {
                npcState = NpcState.occupied;
                currentJob.UnSuspendJob();
            }
            else if (npcState != NpcState.dead)
            {
                npcState = NpcState.idle;
            }
        }

    }

    /// <summary>
    /// currentJob is set at once, but the job coroutine starts only when the Timeline reaches the
    /// given time.
    /// </summary>
    public void AssignJob(Job j, float timeH, float timeM)
    {
        if (npcState == NpcState.dead) {
            return;
        }

        if (currentJob != null)
        {
            Debug.LogWarning("Assigning job to npc already having a job");
        }

        currentJob = j;
        Timeline.Instance.AddTimelineEvent(timeH, timeM, () =>
        {
            StartCoroutine(j.DoJob());
        });
    }
    public void AssignJob(Job j)
    {
        if (npcState == NpcState.dead) {
            return;
        }

        if (currentJob != null)
        {
            Debug.LogWarning("Assigning job to npc already having a job");
        }
        currentJob = j;
        StartCoroutine(j.DoJob());
    }

    /// <summary>
    /// A dead NPC keeps its state and job, so JobManager's release check skips it.
    /// </summary>
    public void EndJob()
    {
        if (npcState != NpcState.dead) {
            npcState = NpcState.idle;
            currentJob = null;
        }
    }

    /// <summary>
    /// player and seconds are not used, and the cheer is refused while suspended.
    /// </summary>
    public void Cheer(PlayerInstance.Player player, float seconds) {
        if (npcState == NpcState.suspended)
        {
            Debug.LogWarning("already suspended");
            return;
        }

        #region trigger cheering
        StartCoroutine(CheerCo());
        #endregion

        #region reset after 30 secs
        StartCoroutine(ResetJob(30f));
        #endregion
    }

    public void Drink() {
        if (npcState == NpcState.suspended) {
            Debug.LogWarning("already suspended");
            return;
        }

        StartCoroutine(DrinkCo());
    }

    IEnumerator DrinkCo() {
        // The job is paused during the drink and resumed afterwards; a poisoned NPC ends up dead,
        // and UnSuspendJob then leaves it that way.
        SuspendJob();

        var drinkComp = GetComponent<PlayerInstance.Drink>();
        yield return drinkComp.Drinking(null);

        if (drinkComp.m_drinkPoisened) {
            npcState = NpcState.dead;
            Debug.Log("___1");
        }

        UnSuspendJob();
    }

    /// <summary>
    /// canResetNow is true only while the cheer and drink sequence runs. So ResetJob ends the job
    /// after 30 seconds only if the sequence is still running then.
    /// </summary>
    IEnumerator CheerCo()
    {
        canResetNow = true;
        SuspendJob();

        yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 1.0f));

        yield return Cheering();

        yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 0.5f));

        yield return DrinkCo();


        canResetNow = false;


    }

    /// <summary>
    /// Finishes only after the animator has entered the cheer state and then come back to the talk
    /// state; until then it yields each frame.
    /// </summary>
    public IEnumerator Cheering()
    {
        m_animator.SetTrigger("Cheer");
        while(!m_animator.GetCurrentAnimatorStateInfo(0).IsName("LorroniaCheers")) //Needs to be the exact name of the cheer animation
        {
            yield return null;
        }
        while(!m_animator.GetCurrentAnimatorStateInfo(0).IsName("LorroniaTalk"))
        {
            yield return null;
        }
    }

    public IEnumerator ResetJob(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        if(canResetNow){
            EndJob();
        }
    }

}
