using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is a Script attached to a GameObject in a scene.
/// It is called an EventSpot, since NPCs will be alerted
/// to it if it is in their relevant room and it is running.
/// </summary>
public class EventSpot : MonoBehaviour /* makes it so Unity can use it to handle GameObjects */
{
    /* used to differenciate this Collider from other Colliders put on the EventSpot-GameObject */
    public Collider coll;

    /* H and M stand for the string "Hour" and "Minute", in the case of preparation times,
       the vocabulary used to speak about these variables is "start" and "end".
       In the case of eventTimes, the following nouns are used here: "eventTime", "eventDuration". */
    public float startPrepareH, startPrepareM,
                 endPrepareH  , endPrepareM  ,
                 eventTimeH   , eventTimeM;

    /* expressed in minutes */
    public float eventDurationM;

    /* If NPCs react to the event at different times, 
       the event stays internally in the state of being done, 
       until the amount of seconds appearing in this variable have passed */
    public float maxDelayAfterDone;

    /* NPCs can leave the Room in which they want to attend the game, 
       however, this can be used as a way to limit the amount of
       NPCs being attracted by the event at once. Ignore if allAttend is set to true. */
    public int maxSpots;

    /* If this is true, each NPC in the relevant room will be attracted by
       this EventSpot */
    public bool allAttend;

    /* the telephone and its object to be attached to this field */
    [SerializeField] Interaction.Telephone m_telephone;

    /* stores the value of the current status of the EventSpot as a state */
    public enum EventStatus { idle, prepare, running, done }
    [SerializeField] EventStatus _eventStatus = EventStatus.idle;

    /* the NPCs attending this event */
    public List<NpcScript> attendingNPCs = new List<NpcScript>();

    /* the property is required to schedule events when certain states are reached */
    public EventStatus eventStatus
    {
        get { return _eventStatus; }
        // Always assign through this property, because writing _eventStatus directly skips
        // StateChanged.
        set { _eventStatus = value; StateChanged(); } /* update behaviours */
    }

    /// <summary>
    /// Each spot schedules two Timeline events: one at eventTimeH:eventTimeM and one eventDurationM
    /// minutes later. For example, 21:30 with a 15-minute duration ends at 21*3600 + 30*60 + 15*60
    /// = 78300 seconds.
    /// </summary>
    private void Start()
    {
        // With a telephone attached, the start event also makes it ring and the end event silences
        // it. Both branches change the status the same way.
        if (m_telephone != null)
        {
            /* When in Timeline, the game hour is eventHourH:eventMinuteM, 
               set the status to running and activate the telephone */
            Timeline.Instance.AddTimelineEvent(eventTimeH, eventTimeM, () => 
            {
                // This assignment goes through the property, so StateChanged runs on every
                // transition.
                eventStatus = EventStatus.running;
                m_telephone.Activate();
            });
            /* When in Timeline, the game hour is eventTimeHour:eventTimeMinute, 
               plus eventDurationM*60 seconds (because we assume this method takes seconds as input) 
            */
            Timeline.Instance.AddTimelineEvent
            (
                (eventTimeH*60*60) + (eventTimeM*60) + (eventDurationM*60), 
                () =>
                {
                    eventStatus = EventStatus.done; 
                    m_telephone.StopRinging();
                    Debug.Log("Trigger EventEnd");
                }
            );
        }
        else
        {
            /* When in Timeline, the game hour is eventHourH:eventMinuteM, 
               set the status to running */
            Timeline.Instance.AddTimelineEvent(eventTimeH, eventTimeM, () =>
            {
                eventStatus = EventStatus.running;
            });
            /* When in Timeline, the game hour is eventTimeHour:eventTimeMinute, 
               plus eventDurationM*60 seconds (because we assume this method takes seconds as input) 
            */
            Timeline.Instance.AddTimelineEvent
            (
                (eventTimeH * 60 * 60) + (eventTimeM * 60) + (eventDurationM * 60), 
                () =>
                {
                    eventStatus = EventStatus.done;
                    Debug.Log("Trigger EventEnd");
                }
            );
        }
    }

    private void Update()
    {
    }

    void StateChanged()
    {
        switch (_eventStatus)
        {
            case EventStatus.idle:
                break;

            case EventStatus.prepare:
                break;

            case EventStatus.running:
                break;

            case EventStatus.done:
                break;
                
            default:
                break;
        }
    }
     
    /* returns a random point inside the bounds of coll, at floor height,
       for an attending NPC to walk to */
    public Vector3 getRandomSpot()
    {
        Bounds area = coll.bounds;
        return new Vector3(UnityEngine.Random.Range(area.min.x, area.max.x),
                           transform.position.y,
                           UnityEngine.Random.Range(area.min.z, area.max.z));
    }

    /* returns true if the current status has reached the given one */
    public bool StateIsOrWas(EventStatus es)
    {
        // This relies on the enum's declaration order idle < prepare < running < done, so
        // reordering EventStatus changes the result. For example, StateIsOrWas(running) is true
        // while the status is running or done.
        return es <= eventStatus;
    }
}
