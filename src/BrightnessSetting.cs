/*
 * Menu control that sets brightness as a gamma value instead of cycling labels. BrightnessData
 * runs from 0 to 1 in steps of 1/14 and drives the ramp image fill. It is mapped to a gamma
 * between sMinGammaValue and sMaxGammaValue, and the reciprocal of that gamma is stored in
 * SettingsData.sCurrentSettings.GammaCorrection. Each step raises OnBrightnessChange with the
 * stored value, which OnEnable routes to ColorCorrectionValue.Instance when one exists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BrightnessSetting : AbstractSetting
{

    [System.Serializable]
    public class BrightnessChangeEvent : UnityEvent<float>
    {

    }

    public static readonly float sMaxGammaValue = 1.5f;
    public static readonly float sMinGammaValue = 0.5f;

    [SerializeField]
    public BrightnessChangeEvent OnBrightnessChange;

    public string ParameterName;

    public Image RampDisplay;
    public float BrightnessData;

    public Button ButtonUp;
    public Button ButtonDown;

    private float mGammaIncrement;

    void OnEnable()
    {
        if (ColorCorrectionValue.Instance != null)
        {
            OnBrightnessChange.AddListener(ColorCorrectionValue.Instance.BrightnessSettingChangeCallback);
        }

        // This lock is shorter than the base 0.2 seconds, so held input steps faster; 14
        // increments cover the full 0 to 1 range.
        mSelectionDelayTime = 0.1f;
        mGammaIncrement = 1f / 14f;
        // Rebuilds the slider position from the stored setting, which holds the reciprocal of the
        // lerped gamma.
        BrightnessData = CarrotHelper.faktorAusProzentualenAnteilen(sMinGammaValue, sMaxGammaValue, 1f / SettingsData.sCurrentSettings.GammaCorrection);
        SetRampFill(BrightnessData);
        CheckLimits();
    }

    void OnDisable()
    {
        // RemoveAllListeners drops only listeners added in code, such as the one from OnEnable, so
        // enabling again does not add a duplicate; listeners set in the inspector remain.
        OnBrightnessChange.RemoveAllListeners();
    }

    public override void NextSetting()
    {
        if (!mLock)
        {
            BrightnessData += mGammaIncrement;
            BrightnessData = Mathf.Clamp01(BrightnessData);
            SetRampFill(BrightnessData);
            // Example: BrightnessData 0.5 lerps to 1.0 and stores 1.0; at 1 it lerps to 1.5 and
            // stores about 0.667; at 0 it lerps to 0.5 and stores 2.
            SettingsData.sCurrentSettings.GammaCorrection = 1f / Mathf.Lerp(sMinGammaValue, sMaxGammaValue, BrightnessData);
            
            CheckLimits();
            OnBrightnessChange.Invoke(SettingsData.sCurrentSettings.GammaCorrection);
            // mCurrentSetting is never changed here, so OnSwitch repeats the same index on every
            // step.
            OnSwitch.Invoke(mCurrentSetting);
            StartCoroutine(SelectionDelay());
        }
    }

    public override void PreviousSetting()
    {
        if (!mLock)
        {
            BrightnessData -= mGammaIncrement;
            BrightnessData = Mathf.Clamp01(BrightnessData);
            SetRampFill(BrightnessData);
            SettingsData.sCurrentSettings.GammaCorrection = 1f / Mathf.Lerp(sMinGammaValue, sMaxGammaValue, BrightnessData);
            
            CheckLimits();
            OnBrightnessChange.Invoke(SettingsData.sCurrentSettings.GammaCorrection);
            OnSwitch.Invoke(mCurrentSetting);
            StartCoroutine(SelectionDelay());
        }
    }

    void CheckLimits()
    {
        // Exact comparisons work because Clamp01 returns exactly 0 or 1 at the ends. At an end
        // only the blocked button changes; the other keeps its state.
        if (BrightnessData == 0)
        {
            ButtonDown.interactable = false;
        }
        else if (BrightnessData == 1)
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
    /// Sets the slider value and fill only; it does not write GammaCorrection, raise events or
    /// update the buttons.
    /// </summary>
    public void SetBrightness(float brightness) {
        BrightnessData = brightness;
        SetRampFill(BrightnessData);
    }

    void SetRampFill(float _brightnessData) {
        // fillAmount takes BrightnessData directly, since both lie in 0 to 1.
        RampDisplay.fillAmount = BrightnessData;
    }
}
