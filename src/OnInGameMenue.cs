/*
 * Pauses, stops or resumes a set of audio sources when the game menu opens or closes. Awake
 * gathers the sources from the array, from this object and from its children, according to the
 * flags, and subscribes to both static events. Each event applies pause, stop and unpause in that
 * fixed order, using its own set of flags. By default sources pause on open and resume on close.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnInGameMenue : MonoBehaviour
{
    public bool OnGetComponentAudioSource = true;
    public bool OnGetComponentInChildrenAudioSource;
    public AudioSource[] OnThisAudioSources = new AudioSource[0];
    public bool PauseOnOpen = true;
    public bool ResumeOnClose = true;
    public bool StopOnOpen, ResumeOnOpen, PauseOnClose, StopOnClose;
    private List<AudioSource> audioSources = new List<AudioSource>();

    private void Awake()
    {
        if (OnThisAudioSources != null && OnThisAudioSources.Length > 0)
        {
            // Replaces the empty starting list with a copy of the assigned array, so the later
            // additions do not change the array.
            audioSources = new List<AudioSource>(OnThisAudioSources);
        }

        if (OnGetComponentAudioSource)
        {
            AudioSource tmpAS = GetComponent<AudioSource>();
            if (tmpAS)
            {
                audioSources.Add(tmpAS);
            }
        }

        if (OnGetComponentInChildrenAudioSource)
        {
            // The result includes this object's own source too. With both flags on, that source
            // appears twice in the list.
            AudioSource[] tmpAS = GetComponentsInChildren<AudioSource>(true);
            if (tmpAS != null && tmpAS.Length > 0)
            {
                audioSources.AddRange(tmpAS);
            }
        }

        GameMenu.OnGameMenueOpen += OnGameMenueOpen;
        GameMenu.OnGameMenueClose += OnGameMenueClose;
    }

    private void OnGameMenueOpen()
    {
        for (int i = 0; i < audioSources.Count; i++)
        {
            // Sources destroyed after Awake are skipped.
            if (audioSources[i] != null)
            {
                if (PauseOnOpen)
                {
                    audioSources[i].Pause();
                }

                if (StopOnOpen)
                {
                    audioSources[i].Stop();
                }

                // Unpause runs last, so setting ResumeOnOpen together with PauseOnOpen leaves the
                // sources playing.
                if (ResumeOnOpen)
                {
                    audioSources[i].UnPause();
                }
            }
        }
    }

    private void OnGameMenueClose()
    {
        for (int i = 0; i < audioSources.Count; i++)
        {
            if (audioSources[i] != null)
            {
                if (PauseOnClose)
                {
                    audioSources[i].Pause();
                }

                if (StopOnClose)
                {
                    audioSources[i].Stop();
                }

                if (ResumeOnClose)
                {
                    audioSources[i].UnPause();
                }
            }
        }
    }
}
