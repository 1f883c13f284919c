/*
 * A persistent singleton that plays menu sounds. The first instance survives scene loads, and
 * later copies destroy themselves in Awake; this is why callers reach it through instance and
 * check it for null. Each Play method does nothing while its source is already playing, so fast
 * input does not stack overlapping sounds.
 */
using UnityEngine;

public class MenuSoundPlayer : MonoBehaviour
{
    public static MenuSoundPlayer instance;

    public AudioSource BackSoundSource;
    public AudioSource DeleteSoundSource;

    public AudioClip[] ChangeSelectionVertSounds;
    public AudioSource SelectionVertAudioSource;

    public AudioClip[] ChangeSelectionHorSounds;
    public AudioSource SelectionHorAudioSource;

    public AudioSource DingAudioSource;

    void Awake()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
        else
        {
            // Removes a duplicate right away, so a second menu scene load keeps the original
            // player.
            DestroyImmediate(gameObject);
        }
    }

    public void PlaySelect()
    {
        if (!SelectionVertAudioSource.isPlaying)
        {
            // The int overload of Random.Range excludes its maximum, so r runs from 0 to Length-1.
            // With an empty array r is 0, which is out of range.
            int r = UnityEngine.Random.Range(0, ChangeSelectionVertSounds.Length);
            // Each selection sound gets a random pitch between 0.8 and 1 to vary repeated presses.
            float pitch = UnityEngine.Random.Range(0.8f, 1f);
            SelectionVertAudioSource.pitch = pitch;
            SelectionVertAudioSource.clip = ChangeSelectionVertSounds[r];
            SelectionVertAudioSource.Play();
        }
    }

    public void PlayBack()
    {
        if (!BackSoundSource.isPlaying)
        {
            float pitch = UnityEngine.Random.Range(0.8f, 1f);
            BackSoundSource.pitch = pitch;
            BackSoundSource.Play();
        }
    }

    public void PlayDing()
    {
        if (!DingAudioSource.isPlaying)
        {
            DingAudioSource.Play();
        }
    }

    public void PlayDelete()
    {
        if (!DeleteSoundSource.isPlaying)
        {
            DeleteSoundSource.Play();
        }
    }

    public void PlaySelectHorizontal()
    {
        if (!SelectionHorAudioSource.isPlaying)
        {
            int r = UnityEngine.Random.Range(0, ChangeSelectionHorSounds.Length);
            float pitch = UnityEngine.Random.Range(0.8f, 1f);
            SelectionHorAudioSource.pitch = pitch;
            SelectionHorAudioSource.clip = ChangeSelectionHorSounds[r];
            SelectionHorAudioSource.Play();
        }
    }
}
