/*
 * Hands out scripted jobs to NPCs that are not busy. NPCs register through AddMeForWork into a
 * free pool. Each Prepare method draws NPCs from that pool, builds a Job from a task sequence,
 * assigns it and records it in runningJobs. Every frame, CheckAndReleaseNPCs puts NPCs back once
 * their job is done and they are idle. Event preparations are scheduled on the Timeline at start,
 * while cheering pairs, special spot visits and cheering at a player start from random rolls each
 * physics step or the L and M keys.
 */
using System.Collections.Generic;
using System.Linq;
using PlayerInstance;
using UnityEngine;

public class JobManager : MonoBehaviour
{
    [SerializeField]
    PlayerInstance.PrefabManager m_prefabManager;


    public List<NpcScript> NPCs = new List<NpcScript>();
    public List<EventSpot> eventSpots = new List<EventSpot>();

    /// <summary>
    /// NPCs without a job from this manager; they are removed when drawn and added back on release
    /// or when a prepared job is abandoned.
    /// </summary>
    List<NpcScript> freeNPCs = new List<NpcScript>();
    public List<Job> runningJobs = new List<Job>();
    public List<SpecialSpot> specialSpots = new List<SpecialSpot>();

    public bool allowSpeaiclSpots = true;

    public float goToSpecialSpotChance = 0.005f;
    public float goToCheerChance = 0.005f;
    public float goToCheerPlayerChance = 0.002f; //goToCheer every second physics step with 10% chance(= 1 * (0.1/50))

    void Start()
    {
        eventSpots = FindObjectsOfType<EventSpot>().ToList();
        specialSpots = FindObjectsOfType<SpecialSpot>().ToList();
        foreach(var ev in eventSpots) {
            // Each spot is scheduled at its preparation start and keeps one place free. The
            // foreach variable is fresh per iteration in C#, so each callback keeps its own spot.
            Timeline.Instance.AddTimelineEvent(ev.startPrepareH,ev.startPrepareM, () => {PrepareEvent(ev, 1); });
        }

    }

    void Update()
    {
        CheckAndReleaseNPCs();

        if(Input.GetKeyDown(KeyCode.L)){
            PrepareCheer(2);
        }

        if(Input.GetKeyDown(KeyCode.M)){
            PrepareCheerPlayer();
        }
    }

    void FixedUpdate()
    {
        // Three independent rolls run per physics step. A chance of 0.005 at the default 50 steps
        // per second averages one trigger every 4 seconds.
        float r = UnityEngine.Random.Range(0.0f, 1.0f);
        if (allowSpeaiclSpots && r <= goToSpecialSpotChance) {
            PrepareSpecialSpot(ChooseSpecialSpot());
        }

        r=UnityEngine.Random.Range(0.0f, 1.0f);
        if (r <= goToCheerChance) {
             PrepareCheer(2);
        }

        r = UnityEngine.Random.Range(0.0f, 1.0f);
        if (r <= goToCheerPlayerChance) {
             PrepareCheerPlayer();
        }

    }

    public void PrepareEvent(EventSpot eventSpot, int leaveFreeSpots){
        // Example: maxSpots 10 and leaveFreeSpots 1 give 9. Without allAttend, the integer
        // Random.Range excludes its maximum, so 4 to 8 NPCs attend.
        int maxParticipating = eventSpot.maxSpots-leaveFreeSpots;
        int participating = maxParticipating;

        if(!eventSpot.allAttend){
            participating = UnityEngine.Random.Range(maxParticipating/2, maxParticipating);
        }

        eventSpot.eventStatus=EventSpot.EventStatus.prepare;
        // many jobs are created here but the npc could also have entered the think about there work state. In that case they fail to join, since an npc can only handle one job
        for (int i = 0; i < participating; i++)
        {
            int r = UnityEngine.Random.Range(0,freeNPCs.Count);
            if(freeNPCs.Count==0){
                Debug.LogWarning("No Free NPCs");
                break;
            }
            NpcScript n = freeNPCs[r];
            freeNPCs.Remove(n);
            // Walk to a spot at the event, wait for the event to run and then to finish, then
            // linger a random time up to maxDelayAfterDone.
            Job j = new Job(this, n, new Task[] {
                new Task_Walk(eventSpot.getRandomSpot(),n.agent),
                new Task_WaitForEventState(eventSpot, EventSpot.EventStatus.running),
                new Task_WaitForEventState(eventSpot, EventSpot.EventStatus.done),
                new Task_Wait(UnityEngine.Random.Range(0.0f, eventSpot.maxDelayAfterDone))
            });
            // The start goes in as hour 0 plus minutes since midnight drawn from the preparation
            // window, so 14:10 to 14:30 gives a value from 850 up to 870, spreading arrivals.
            n.AssignJob(j, 0, UnityEngine.Random.Range(eventSpot.startPrepareH*60+eventSpot.startPrepareM,eventSpot.endPrepareH*60+eventSpot.endPrepareM));
            eventSpot.attendingNPCs.Add(n);
            runningJobs.Add(j);
        }
    }

    void CheckAndReleaseNPCs()
    {
        // Finished jobs are collected first and removed afterwards, because changing runningJobs
        // inside the foreach would throw. EndJob does not set a dead NPC to idle, so such an NPC
        // is not released by this check.
        List<Job> doneJobs = new List<Job>();
        //check if npcs can be released (free again)
        foreach (Job j in runningJobs)
        {
            if (j.jobState == Job.JobState.done && j.npc.npcState == NpcScript.NpcState.idle)
            {
                freeNPCs.Add(j.npc);
                doneJobs.Add(j);
            }
        }

        //remove done Jobs
        runningJobs = runningJobs.Except(doneJobs).ToList();
    }

    public void AddMeForWork(NpcScript n)
    {
        NPCs.Add(n);
        freeNPCs.Add(n);
    }

    public void PrepareCheer(int amount = 2)
    {
        List<NpcScript> participants = getFreeNPCs(amount);
        if (participants.Count != amount)
        {
            Debug.LogWarning("Missing NPC");
            return;
        }


        // Uses the midpoint of the first two participants. A navmesh point within 5 units of it is
        // jittered by up to 0.5 on x and z.
        Vector3 location = NpcScript.RandomNavmeshLocation(5.0f, Midpoint(participants[0].transform.position, participants[1].transform.position));
        location += new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0, UnityEngine.Random.Range(-0.5f, 0.5f));

        foreach (NpcScript n in participants){
            // At most 0.99 apart, within the 1 unit that Task_WaitForParticipants waits for.
            Vector3 spot = location + new Vector3(UnityEngine.Random.Range(-0.35f, 0.35f), 0, UnityEngine.Random.Range(-0.35f, 0.35f));

            // The integer Random.Range(0, 2) gives a final wait of 0 or 1 second.
            Job j = new Job(this, n, new Task[]
            {
                new Task_Walk(spot,n.agent),
                new Task_WaitForParticipants(participants),
                new Task_Cheer(),
                new Task_Wait(UnityEngine.Random.Range(0,2))
            });
            n.AssignJob(j);
            runningJobs.Add(j);
        }
    }

    public static Vector3 Midpoint(Vector3 a, Vector3 b)
    {
        return a + (b - a) / 2f;
    }

    /// <summary>
    /// All or nothing: when fewer than amount NPCs are free, an empty list comes back and the pool
    /// is untouched. Otherwise, amount distinct NPCs are drawn at random and removed, and callers
    /// must add back any they do not use.
    /// </summary>
    public List<NpcScript> getFreeNPCs(int amount)
    {
        List<NpcScript> participants = new List<NpcScript>();
        if (amount > freeNPCs.Count)
        {
            return participants;
        }
        for (int i = 0; i < amount; i++)
        {
            int r = UnityEngine.Random.Range(0, freeNPCs.Count);
            if (freeNPCs.Count == 0)
            {
                Debug.LogWarning("No Free NPCs");
                break;
            }
            NpcScript n = freeNPCs[r];
            freeNPCs.Remove(n);
            participants.Add(n);

        }
        return participants;

    }

    public void PrepareSpecialSpot(SpecialSpot s)
    {
        List<NpcScript> personalguy = getFreeNPCs(1);
        if(personalguy.Count == 0)
        {
            return;
        }
        NpcScript ppg = personalguy[0];
        //stupid cryptic bug fixing
        if (s == null){
            freeNPCs.Add(ppg);
            return;
        }

        // Walk to a point up to 0.5 units off the spot, then wait 2, 3 or 4 seconds.
        Vector3 spot = s.transform.position + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0, UnityEngine.Random.Range(-0.5f, 0.5f));
        Job j = new Job(this, ppg, new Task[]
        {
            new Task_Walk(spot,ppg.agent),
                new Task_Wait(UnityEngine.Random.Range(2,5))
            });
        ppg.AssignJob(j);
        runningJobs.Add(j);
    }

    /// <summary>
    /// Weighted choice: with chances 1 and 3 the sum is 4, so a value of 0.5 picks the first spot
    /// and 2.5 the second. An empty list gives a sum of 0 and returns null.
    /// </summary>
    public SpecialSpot ChooseSpecialSpot()
    {
        float _sum = 0.0f;

        foreach (var spot in specialSpots) {
            _sum += spot.chance;
        }

        float value = UnityEngine.Random.Range(0.0f, _sum);
        float _iSum = 0.0f;

        foreach (var spot in specialSpots) {
            _iSum += spot.chance;
            if(value<=_iSum){
                return spot;
            }
        }

        return null;
    }

    public void PrepareCheerPlayer()
    {
       List<NpcScript> personalguy = getFreeNPCs(1);
        if(personalguy.Count == 0)
        {
            return;
        }
        NpcScript ppg = personalguy[0];

        // Player objects are the prefab manager's instances with a Player component in their
        // children. Only one is drawn, and if it is dead there is no retry with another.
        List<GameObject> players = m_prefabManager.GetAllInstantiatedObjects().FindAll(delegate (GameObject gameObject)
            { return gameObject.GetComponentInChildren<Player>() != null; });

        if (players.Count == 0) {
            freeNPCs.Add(ppg);
            return;
        }

        GameObject player = players[UnityEngine.Random.Range(0, players.Count)];

        // spot is only a small random offset around zero, not a world position; it goes to
        // Task_Follow together with the player.
        Vector3 spot = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0, UnityEngine.Random.Range(-0.5f, 0.5f));


        var playerInteraction = player.GetComponentInChildren<PlayerInteraction>();
        if (playerInteraction.m_player.CurrentPlayerState == Player.PlayerState.Dead) {
            freeNPCs.Add(ppg);
            return;
        }
        // Follow the player, make them cheer, cheer back, wait until the player has cheered and
        // drunk, then pause 0 or 1 second.
        Job j = new Job(this, ppg, new Task[]
        {
            new Task_Follow(player, ppg.agent, spot),
            new Task_ForcePlayerCheer(playerInteraction),
            new Task_Cheer(),
            new Task_WaitForPlayerCheer(playerInteraction),
            new Task_WaitForPlayerDrink(playerInteraction),
            new Task_Wait(UnityEngine.Random.Range(0,2))
            });
        ppg.AssignJob(j);
        runningJobs.Add(j);
    }

}
