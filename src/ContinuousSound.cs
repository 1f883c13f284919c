/*
 * Fades a sound in and out on a main source, with an optional second source that can take over
 * while the sound stays on. SetSoundState fades whichever source is current in or out, and
 * SetAlternativeSoundState cross-fades between the two when the choice changes. Every change stops
 * all running fades first, so only the coroutines started by the latest call move the volumes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ContinuousSound : MonoBehaviour {

    public float MaxAudioVolume;
    public AudioSource TargetAudioSource;
    public AudioSource TargetAudioSourceAlternative;

    private bool mActive;
    private bool mAlternative;

    public void SetSoundState(bool onState)
    {
        // A repeated on-request while already on does nothing, but every off-request restarts the
        // fade-out.
        if (onState && !mActive)
        {
            mActive = true;
            StopAllCoroutines();
            if (mAlternative)
            {
                StartCoroutine(StartSoundAlternative());
            }
            else
            {
                StartCoroutine(StartSound());
            }
        }
        else if (!onState)
        {
            mActive = false;
            StopAllCoroutines();
            if (mAlternative)
            {
                StartCoroutine(EndSoundAlternative());
            }
            else
            {
                StartCoroutine(EndSound());
            }
        }
    }

    public void SetAlternativeSoundState(bool useAlternative)
    {
        if (TargetAudioSourceAlternative == null)
        {
            Debug.LogError("Trying to use alternative ContinuousSound, but TargetAudioSourceAlternative == null!");
            return;
        }

        if(useAlternative && !mAlternative)
        {
            mAlternative = true;
            StopAllCoroutines();
            if (mActive)
            {
                // When switching while off, only the main source's fade-out runs, and the
                // alternative stays silent until the sound is turned on.
                StartCoroutine(StartSoundAlternative());
            }
            StartCoroutine(EndSound());
        }
        else if(!useAlternative && mAlternative)
        {
            mAlternative = false;
            StopAllCoroutines();
            StartCoroutine(EndSoundAlternative());
            if (mActive)
            {
                StartCoroutine(StartSound());
            }
        }
    }

    IEnumerator StartSound()
    {
        TargetAudioSource.Play();
        // Play is called even if the volume already meets MaxAudioVolume, in which case the sound
        // starts without a fade.
        while (TargetAudioSource.volume < MaxAudioVolume)
        {
            // Volume rises by 2 per second, so going from 0 to a MaxAudioVolume of 1 takes about
            // half a second; pitch climbs toward 1 at the same rate and is capped there.
            TargetAudioSource.volume += Time.deltaTime * 2;
            if (TargetAudioSource.pitch < 1)
            {
                TargetAudioSource.pitch += Time.deltaTime * 2;
            }
            if (TargetAudioSource.pitch > 1)
            {
                TargetAudioSource.pitch = 1;
            }
            yield return null;
        }
    }

    IEnumerator EndSound()
    {
        while (TargetAudioSource.volume > 0)
        {
            TargetAudioSource.volume -= Time.deltaTime * 2;
            // While fading out, pitch falls at the same rate toward a floor of 0.7.
            if (TargetAudioSource.pitch > 0.7f)
            {
                TargetAudioSource.pitch -= Time.deltaTime * 2;
            }
            if (TargetAudioSource.pitch < 0.7f)
            {
                TargetAudioSource.pitch = 0.7f;
            }
            yield return null;
        }
        // Stop is reached only at zero volume; a fade cut short by StopAllCoroutines leaves the
        // source playing at whatever volume it had.
        TargetAudioSource.Stop();
    }

    IEnumerator StartSoundAlternative()
    {
        TargetAudioSourceAlternative.Play();
        while (TargetAudioSourceAlternative.volume < MaxAudioVolume)
        {
            TargetAudioSourceAlternative.volume += Time.deltaTime * 2;
            if (TargetAudioSourceAlternative.pitch < 1)
            {
                TargetAudioSourceAlternative.pitch += Time.deltaTime * 2;
            }
            if (TargetAudioSourceAlternative.pitch > 1)
            {
                TargetAudioSourceAlternative.pitch = 1;
            }
            yield return null;
        }
    }

    IEnumerator EndSoundAlternative()
    {
        while (TargetAudioSourceAlternative.volume > 0)
        {
            TargetAudioSourceAlternative.volume -= Time.deltaTime * 2;
            if (TargetAudioSourceAlternative.pitch > 0.7f)
            {
                TargetAudioSourceAlternative.pitch -= Time.deltaTime * 2;
            }
            if (TargetAudioSourceAlternative.pitch < 0.7f)
            {
                TargetAudioSourceAlternative.pitch = 0.7f;
            }
            yield return null;
        }
        TargetAudioSourceAlternative.Stop();
    }
}
