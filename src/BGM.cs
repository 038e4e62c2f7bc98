/*
 * Drives the scene's music by moving between four mixer snapshots according to a State value.
 * Start registers the component as the shared instance and finds the crowd, music, dance and
 * speech AudioSources among its children by their output mixer group. SetBGMState or the inspector
 * only changes activeState; Update sees the change on its next frame and calls execute to move the
 * mixer and, for dance and speech, restart the track. Update also watches those two tracks, and
 * when one stops after having played it falls back to normal music and fires the matching event.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class BGM : MonoBehaviour
{
    private static BGM _instance;
    public float TransitionSpeed { get { return transitionSpeed; } }
    
    [Header("Event Hook for the end of the dance music track")]
    public UnityEngine.Events.UnityEvent OnEndOfDance;
    [Header("Event Hook for the end of the speech track")]
    public UnityEngine.Events.UnityEvent OnEndOfSpeech;

    public enum State
    {
        SILENT,
        NORMAL_BGM,
        DANCE,
        SPEECH,
    }

    // for event firing on the end of the dance music track
    private State lastState = State.SILENT;
    /// <summary>
    /// Whether the dance or speech source was playing on the previous frame; a track counts as
    /// finished only when isPlaying changes from true to false.
    /// </summary>
    private bool sourceWasActive;

    /// <summary>
    /// Seconds each snapshot transition takes, and also the delay before a restarted dance or
    /// speech track begins.
    /// </summary>
    [SerializeField] float transitionSpeed;

    [Header("Mixer Snapshots")]
    [SerializeField] AudioMixerSnapshot silenceSnapshot;
    [SerializeField] AudioMixerSnapshot normalSnapshot;
    [SerializeField] AudioMixerSnapshot danceSnapshot;
    [SerializeField] AudioMixerSnapshot speechSnapshot;
    [Header("AudioSource Identification")]
    [SerializeField] AudioMixerGroup crowdAmbienceGroup;
    private AudioSource crowdSource;
    [SerializeField] AudioMixerGroup danceMusicGroup;
    private AudioSource danceSource;
    [SerializeField] AudioMixerGroup backgroundMusicGroup;
    private AudioSource bgmSource;
    [SerializeField] AudioMixerGroup speechGroup;
    private AudioSource speechSource;

    [Header("BGM State")]
    [SerializeField] State activeState = State.NORMAL_BGM;

    public static BGM Instance { get => _instance; }

    void Start()
    {
        // A second instance only logs the error; it still replaces the stored instance.
        if (_instance != null) { Debug.LogError("Duplicate BGM Object"); }
        _instance = this;

        // Each child source is matched to one field by its mixer group; if two sources share a
        // group, the one found later wins.
        var sources = GetComponentsInChildren<AudioSource>();
        foreach (var source in sources)
        {
            if (source.outputAudioMixerGroup == crowdAmbienceGroup)
            {
                crowdSource = source;
            }
            else if (source.outputAudioMixerGroup == backgroundMusicGroup)
            {
                bgmSource = source;
            }
            else if (source.outputAudioMixerGroup == danceMusicGroup)
            {
                danceSource = source;
            }
            else if (source.outputAudioMixerGroup == speechGroup)
            {
                speechSource = source;
            }
            else {
                Debug.LogError("BGM object did not recognize MixerGroup " 
                    + source.outputAudioMixerGroup.name + " of attached AudioSource " + source.name);
            }
        }
        
    }

    void Update()
    {
        // Snapshot changes happen only here, so a state set anywhere takes effect on the next
        // frame, and setting the current state again does not restart its track.
        if(activeState != lastState)
        {
            execute(activeState);
            lastState = activeState;
        }

        // call the appropriate events on the termination of certain tracks.
        if (activeState == State.DANCE)
        {
            if( sourceWasActive && danceSource.isPlaying == false)
            {
                // Set before the event fires, so a handler that calls SetBGMState overrides the
                // fallback to normal music.
                activeState = State.NORMAL_BGM;
                OnEndOfDance.Invoke();
            }
            sourceWasActive = danceSource.isPlaying;
        } else if (activeState == State.SPEECH)
        {
            if (sourceWasActive && speechSource.isPlaying == false)
            {
                activeState = State.NORMAL_BGM;
                OnEndOfSpeech.Invoke();
            }
            sourceWasActive = speechSource.isPlaying;
        }
    }

    void execute(State state)
    {
        float inertia = transitionSpeed;
        // Leaving silence switches instantly and starts tracks without delay; e.g. with
        // transitionSpeed 2, SILENT to DANCE plays at once, while NORMAL_BGM to DANCE fades over 2
        // seconds and starts the track 2 seconds later.
        if (lastState == State.SILENT) { inertia = 0.0f; }

        switch (state)
        {
            case State.SILENT:
                silenceSnapshot.TransitionTo(inertia);
                break;
            case State.NORMAL_BGM:
                normalSnapshot.TransitionTo(inertia);
                break;
            case State.DANCE:
                // for sake of the event on completion
                if (danceSource.isPlaying) { danceSource.Stop(); }
                // Cleared so that the stop above is not taken for the track ending.
                sourceWasActive = false;

                // offset to make sure the mixer transition doesn't count as "playing"
                danceSource.PlayDelayed(inertia);
                danceSnapshot.TransitionTo(inertia);
                break;
            case State.SPEECH:
                // for sake of the event on completion
                if (speechSource.isPlaying) { speechSource.Stop(); }
                sourceWasActive = false;

                // offset to make sure the mixer transition doesn't count as "playing"
                speechSource.PlayDelayed(inertia);
                speechSnapshot.TransitionTo(inertia);
                break;
        }
    }

    public void SetBGMState(State nextState)
    {
        activeState = nextState;
    }
}
