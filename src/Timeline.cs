using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In-game clock in seconds since Awake. Each event fires once, after the clock passes its start
/// time.
/// </summary>
public class Timeline : MonoBehaviour
{
    public static Timeline Instance = null;

    public struct TimelineEvent
    {
        public float startTime;
        public Action startAction;
    }

    public float clockSpeed = 1f;
    public float clockTime;
    private LinkedList<TimelineEvent> timelineEvents;
    private LinkedList<TimelineEvent> eventsToAdd;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.LogError($"{GetType().Name} cannot have multiple instances!");
        }
        
        timelineEvents = new LinkedList<TimelineEvent>();
        eventsToAdd = new LinkedList<TimelineEvent>();
        clockTime = 0f;
    }

	void Start()
    {
    }

	void Update()
    {
        // Move timeline events that were added before to the actual list.
        // It is not possible to add a new entry in the foreach loop below.
        foreach (var e in eventsToAdd)
        {
            timelineEvents.AddLast(e);
        }
        eventsToAdd.Clear();
        // Iterate over all registered events and trigger all that are in the past.
        var removeList = new LinkedList<TimelineEvent>();
        foreach (var e in timelineEvents)
        {
            // Strictly greater, so an event at time 0 fires only after the clock has advanced
            // once. Due events run in the order they were added.
            if (clockTime > e.startTime)
            {
                e.startAction();
                removeList.AddLast(e);
            }
        }
        // Remove all finished timeline events
        foreach (var e in removeList)
        {
            timelineEvents.Remove(e);
        }

        // Advanced after the checks, so events are compared against the time reached at the end of
        // the previous frame.
        clockTime += Time.deltaTime * clockSpeed;
    }

    public void AddTimelineEvent(float startHours, float startMinutes, Action startAction)
    {
        // For example, 0 h 15 min gives 900 s.
        AddTimelineEvent(startHours * 60 * 60 + startMinutes * 60, startAction);
    }

    public void AddTimelineEvent(float startTime, Action startAction)
    {
        TimelineEvent newEvent;
        newEvent.startTime = startTime;
        newEvent.startAction = startAction;
        eventsToAdd.AddLast(newEvent);
    }

    static public int GetClockMinute(float t)
    {
        // Shown minute including the offset. For example, t = 900 gives 69300 / 60 = 1155, and
        // 1155 % 60 = 15.
        return (int)((Clock.offset + t) / 60) % 60;
    }

    static public int GetClockHour(float t)
    {
        // Shown hour, wrapping at 24. For example, t = 18000 gives 86400 / 3600 = 24, and 24 % 24
        // = 0.
        return (int)(Clock.offset + t) / 3600 % 24;
    }
}
