/*
 * Waits for an EventSpot to start running, then starts the speech animation and switches the
 * background music to speech. When the event is done, it ends the speech and restores normal
 * music.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ListenToEventSpot : MonoBehaviour
{
    public EventSpot es;
    public Animator animator;
    public BGM bgm;

    void Start()
    {
        // Without an assigned spot, the EventSpot on the same object is used.
        if (es == null)
        {
            es = GetComponent<EventSpot>();
        }


        StartCoroutine(WaitForEventRunning());
    }

    bool EventStatusRunning()
    {
        return es.eventStatus == EventSpot.EventStatus.running;
    }

    bool EventStatusDone()
    {
        return es.eventStatus == EventSpot.EventStatus.done;
    }

    IEnumerator WaitForEventRunning()
    {
        yield return new WaitUntil(EventStatusRunning);
        animator.SetTrigger("SpeechStart");
        bgm.SetBGMState(BGM.State.SPEECH);
        yield return new WaitUntil(EventStatusDone);
        animator.SetTrigger("SpeechEnd");
        bgm.SetBGMState(BGM.State.NORMAL_BGM);
    }

}
