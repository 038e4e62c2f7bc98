using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using System;

/// <summary>
/// Singleton pool of sound effect sources, grouped into categories by mixer group. Every public
/// call looks up sfxDict[category], so a group with no child source throws KeyNotFoundException.
/// </summary>
public class SFX : MonoBehaviour
{
    private static SFX _instance = null;
    public static SFX Instance { get => _instance; }

    [Header("Debugstuff")]
    public AudioMixerGroup group;
    [Range(0,10)]   
    public int index;
    public bool random = true;

    // Dictionary for sorting the attached Audiosources into categories based on their 
    // mixer group
    Dictionary<AudioMixerGroup, List<AudioSource>> sfxDict 
        = new Dictionary<AudioMixerGroup, List<AudioSource>>();

    /// <summary>
    /// The categories are built only here, from the child AudioSources. Sources added later are
    /// never seen.
    /// </summary>
    void Start()
    {
        
        if (_instance != null) {
            Debug.LogError("There already is an SFX object registered. This scene ain't big enough fer two.");
        }
        _instance = this;

        var sources = GetComponentsInChildren<AudioSource>();
        if (sources == null || sources.Length == 0) {
            Debug.LogError("SFX object did not find any audiosources. All soundeffect audiosources must be attached in child objects of the sfx object.");
        }

        foreach (var source in sources)
        {
            if (!sfxDict.ContainsKey(source.outputAudioMixerGroup))
            {
                sfxDict.Add(source.outputAudioMixerGroup, new List<AudioSource>());
            }

            sfxDict[source.outputAudioMixerGroup].Add(source);
        }
    }

    /// <summary>
    /// Debug trigger: Return plays the inspector group, either as a random draw or by list index.
    /// </summary>
    void Update()
    {
        if (group != null && Input.GetKeyDown(KeyCode.Return)) {
            if (random) { PlayGlobal(group); }
            else
            { playByID(group, index); }
        }
    }

    AudioSource drawRandomFromCategory(AudioMixerGroup category)
    {
        // fetch the list of all sources in a given category
        var categorySources = sfxDict[category];

        // Select one source at random from the list.
        // To avoid any instance where all available sources have been used,
        // revert to a fixed draw if the drawn source has already been drawn.
        AudioSource drawnSource = categorySources[UnityEngine.Random.Range(0, categorySources.Count)];
        // A busy draw is replaced by a random idle source. If all sources are busy, the drawn one
        // is stopped and reused.
        if (drawnSource.isPlaying)
        {
            // if drawn audio source is busy, search for all available sources
            var availables = categorySources.FindAll(s => s.isPlaying == false);

            // If there are none, just abort whatever the current sound is.
            if (availables.Count > 0)
            {
                drawnSource = availables[UnityEngine.Random.Range(0, availables.Count)];
            } else
            {
                drawnSource.Stop();
            }
        }

        return drawnSource;
    }

    // Version of the oneshot function that is not linked to a specific
    // Gameobject and instead just plays the sound at the position of this object
    public void PlayGlobal(AudioMixerGroup category)
    {
        PlayAtPosition(category, transform.position);
    }

    // Version that is centered on a given position.
    public void PlayAtPosition(AudioMixerGroup category, Vector3 position)
    {
        var source = drawRandomFromCategory(category);
        // This moves the pooled source itself, so a sound still playing on it moves too.
        source.transform.position = position;
        source.PlayOneShot(source.clip);
    }

    public void PlaySpecificSFX(AudioMixerGroup category, string name, Vector3 position) {
        // fetch the list of all SFX in a given category
        var categorySources = sfxDict[category];

        // A clip name match is tried first, then the GameObject name. The first match wins, and an
        // unknown name is ignored.
        var drawnSource = categorySources.Find(s => s.clip.name == name);
        if (drawnSource == null) { drawnSource = categorySources.Find(s => s.name == name); } // open back-up mode for debugging
        
        if(drawnSource == null)  { return;  } // no sound found

        drawnSource.transform.position = position;
        drawnSource.PlayOneShot(drawnSource.clip);
    }

    public void StopSFXCategory(AudioMixerGroup category)
    {
        var categorySources = sfxDict[category];
        foreach (var source in categorySources)
        {
            if (source.isPlaying) { source.Stop(); }
        }
    }

    public void StopSpecificSFX(AudioMixerGroup category, string name)
    {
        // fetch the list of all SFX in a given category
        var categorySources = sfxDict[category];

        var drawnSource = categorySources.Find(s => s.clip.name == name);
        if (drawnSource == null) { drawnSource = categorySources.Find(s => s.name == name);} // open back-up mode for debugging

        if (drawnSource != null)
        {
            if (drawnSource.isPlaying ) { drawnSource.Stop(); }
        }

    }

    /// <summary>
    /// index must be below the category's source count. The inspector range of 0 to 10 does not
    /// enforce this.
    /// </summary>
    void playByID(AudioMixerGroup category, int index)
    {
        var src = sfxDict[category][index];
        src.PlayOneShot(src.clip);
    }
}
