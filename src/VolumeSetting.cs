/*
 * Maps a 0–1 volume slider onto an exposed AudioMixer parameter in the -30 to -4 dB range, and
 * keeps a static list of live instances so GetVolumeSettingsDB can read any parameter's level by
 * name. OnEnable registers the instance and reads the mixer's current value back into VolumeData.
 * NextSetting and PreviousSetting step it by 1/15, write the mixer, update the fill image, play a
 * test sound and refresh the arrow buttons through CheckLimits. OnDestroy removes the instance
 * from the list.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Audio;
using UnityEngine.UI;

public class VolumeSetting : AbstractSetting
{
    // Global list of initalized volume settings. Used for global access.
    public static List<VolumeSetting> VolumeSettingsList;

    [Serializable]
    public class VolumeChangeEvent : UnityEvent<float>
    {
    }

    [SerializeField]
    public VolumeChangeEvent OnVolumeChange;

    public AudioMixerGroup MixerGroup;

    public static readonly float sMinDbValue = -30f;
    public static readonly float sMaxDbValue = -4f;

    /// <summary>
    /// -30 to -4 gives a span of 26 dB.
    /// </summary>
    public static readonly float sDbRange = sMaxDbValue - sMinDbValue;

    /// <summary>
    /// Get volume setting in decibel (use this to set mixer SnapShots)
    /// </summary>
    /// <param name="parameterName"> Name of the exposed volume parameter whos db-value to get </param>
    /// <returns> Volume setting as decibel value </returns>
    public static float GetVolumeSettingsDB(string parameterName)
    {
        if (VolumeSettingsList != null)
        {
            for (int i = 0; i < VolumeSettingsList.Count; i++)
            {
                if (VolumeSettingsList[i].ParameterName.Equals(parameterName))
                {
                    // Linear map of 0..1 onto -30..-4 dB: VolumeData 0.5 gives 0.5 × 26 - 30 = -17
                    // dB.
                    return (VolumeSettingsList[i].VolumeData * sDbRange) + sMinDbValue;
                }
            }
        }
        else
        {
            // With no list, this warning is logged and then the one below as well, before 0 is
            // returned.
            Debug.LogWarning("[VolumeSetting.cs] Trying to get volume parameter '" + parameterName +
                             "', but volume settings have never been initialized! (Returning 0db)");
        }

        Debug.LogWarning("[VolumeSetting.cs] Trying to get volume parameter '" + parameterName +
                         "', but no such parameter exists! (Returning 0db)");

        // 0 dB lies above sMaxDbValue, so a missing parameter reads louder than any slider
        // position.
        return 0f;
    }

    public string ParameterName;
    public Image RampDisplay;
    public float VolumeData;

    public AudioClip[] TestClips;
    public AudioSource[] TestSources;
    public Button ButtonUp;
    public Button ButtonDown;

    private float mVolumeIncrement;

    private void OnEnable()
    {
        // Instances register when enabled and are removed when destroyed, so the list can hold
        // disabled settings.
        if (VolumeSettingsList == null)
        {
            VolumeSettingsList = new List<VolumeSetting>();
        }
        if (!VolumeSettingsList.Contains(this))
        {
            VolumeSettingsList.Add(this);
        }

        mSelectionDelayTime = 0.1f;
        // Fifteen steps from silent to full.
        mVolumeIncrement = 1f / 15f;

        float tempVol;
        MixerGroup.audioMixer.GetFloat(ParameterName, out tempVol);

        // InverseLerp clamps, so a mixer value below -30 dB, such as the -100 written at zero,
        // reads back as 0, and one above -4 reads back as 1.
        VolumeData = Mathf.InverseLerp(sMinDbValue, sMaxDbValue, tempVol);

        Debug.Log(VolumeData);

        RampDisplay.fillAmount = CarrotHelper.SnapToNextIncrement01(VolumeData, mVolumeIncrement);

        CheckLimits();
    }

    private void OnDestroy()
    {
        if (VolumeSettingsList != null)
        {
            VolumeSettingsList.Remove(this);
        }
    }

    public override void NextSetting()
    {
        if (!mLock)
        {
            VolumeData += mVolumeIncrement;
            VolumeData = Mathf.Clamp01(VolumeData);
            OnVolumeChange.Invoke(VolumeData);
            // Same mapping as GetVolumeSettingsDB written another way: (V - 1) × 26 - 4 = V × 26 -
            // 30.
            float setVal = (VolumeData - 1f) * sDbRange + sMaxDbValue;
            if (setVal <= sMinDbValue)
            {
                // At VolumeData 0 the result is exactly -30, so -100 dB is written instead to
                // silence the group rather than leave it at the quiet end of the range.
                MixerGroup.audioMixer.SetFloat(ParameterName, -100f);
            }
            else
            {
                MixerGroup.audioMixer.SetFloat(ParameterName, setVal);
            }
            RampDisplay.fillAmount = CarrotHelper.SnapToNextIncrement01(VolumeData, mVolumeIncrement);
            StartCoroutine(SelectionDelay());

            TestSound();
            CheckLimits();
        }
    }

    public override void PreviousSetting()
    {
        if (!mLock)
        {
            VolumeData -= mVolumeIncrement;
            VolumeData = Mathf.Clamp01(VolumeData);
            OnVolumeChange.Invoke(VolumeData);
            float setVal = (VolumeData - 1f) * sDbRange + sMaxDbValue;
            if (setVal <= sMinDbValue)
            {
                MixerGroup.audioMixer.SetFloat(ParameterName, -100f);
            }
            else
            {
                MixerGroup.audioMixer.SetFloat(ParameterName, setVal);
            }
            RampDisplay.fillAmount = CarrotHelper.SnapToNextIncrement01(VolumeData, mVolumeIncrement);
            StartCoroutine(SelectionDelay());

            TestSound();
            CheckLimits();
        }
    }

    void CheckLimits()
    {
        // Exact comparisons work at the ends because Clamp01 returns exactly 0 or 1 there; at an
        // end only the matching button is disabled and the other keeps its previous state.
        if (VolumeData == 0f)
        {
            ButtonDown.interactable = false;
        }
        else if (VolumeData == 1f)
        {
            ButtonUp.interactable = false;
        }
        else
        {
            ButtonDown.interactable = true;
            ButtonUp.interactable = true;
        }
    }


    /// <summary>
    /// Sets the value and the raw fill without snapping to the step and without writing the mixer.
    /// </summary>
    public void SetVolume(float volume)
    {
        VolumeData = volume;

        RampDisplay.fillAmount = VolumeData;
    }

    private void TestSound()
    {
        // Plays a random clip on the first idle source; if every source is busy, nothing plays.
        // Without clips or sources, the generic horizontal menu sound plays instead.
        if (TestClips.Length > 0 && TestSources.Length > 0)
        {
            for (int i = 0; i < TestSources.Length; i++)
            {
                if (!TestSources[i].isPlaying)
                {
                    TestSources[i].clip = TestClips[UnityEngine.Random.Range(0, TestClips.Length)];
                    TestSources[i].Play();
                    break; // Only play through one source
                }
            }
        }
        else
        {
            if (MenuSoundPlayer.instance) { MenuSoundPlayer.instance.PlaySelectHorizontal(); }
        }
    }
}
