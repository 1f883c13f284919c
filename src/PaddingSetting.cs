/*
 * Lets the player step the UI padding value up or down by 5 within 0 to 50. Each step writes the
 * value to the shared SettingsData.sCurrentSettings.UIPadding, pushes it to the scene's UIPadding
 * component, and refreshes the number display and the arrow buttons. On enable it finds that
 * component and applies the stored value. The indicator image shows only while this setting is
 * selected and is hidden on disable. NextSetting and PreviousSetting share a short realtime lock
 * through the inherited mLock, so held input changes the value at most once per 0.13 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PaddingSetting : AbstractSetting {
    [SerializeField] public PaddingChangeEvent OnPaddingChange;

    private UIPadding mPaddingIndicator;
    private Image mPaddingIndicatorImage;

    /// <summary>
    /// x is the minimum and y the maximum padding; both the clamping in the step methods and the
    /// button states in CheckLimits read it.
    /// </summary>
    private Vector2 _limits = new Vector2(0f, 50f);

    public Button ButtonUp, ButtonDown;
    public Text SettingDisplayText;

    void OnEnable () {
        // Assumes a UIPadding exists in the scene; its Image is cached so OnDisable and
        // ShowPaddingIndicator can toggle it without searching again.
        mPaddingIndicator=GameObject.FindObjectOfType<UIPadding>();
        mPaddingIndicatorImage = mPaddingIndicator.gameObject.GetComponent<Image>();
        mPaddingIndicator.SetPadding(SettingsData.sCurrentSettings.UIPadding);
        CheckLimits();
    }
    void OnDisable () {
        mPaddingIndicatorImage.enabled = false;
    }

    public void ShowPaddingIndicator (bool visible) {
        mPaddingIndicatorImage.enabled =visible;
    }

    public override void Select(bool selected) {
        ShowPaddingIndicator(selected);
    }

    [Serializable]
    public class PaddingChangeEvent : UnityEvent<float> {

    }

    public override void NextSetting() {
        // mLock is set by TemporaryLock, so any call arriving within the lock window is dropped
        // rather than queued.
        if (!mLock) {
            StartCoroutine(TemporaryLock());
            // Adds 5 and then clamps, e.g. 48 becomes 53 and is clamped to 50; further presses at
            // 50 leave it at 50.
            SettingsData.sCurrentSettings.UIPadding=Mathf.Clamp(SettingsData.sCurrentSettings.UIPadding +5,_limits.x, _limits.y);
            mPaddingIndicator.SetPadding(SettingsData.sCurrentSettings.UIPadding);
            if (MenuSoundPlayer.instance) {
                MenuSoundPlayer.instance.PlaySelectHorizontal();
            }
            CheckLimits();
            // OnSwitch is the inherited change event; 0 is passed because the new value is already
            // in SettingsData.
            OnSwitch.Invoke(0);
        }
    }

    public override void PreviousSetting() {
        if (!mLock) {
            StartCoroutine(TemporaryLock());
            SettingsData.sCurrentSettings.UIPadding=Mathf.Clamp(SettingsData.sCurrentSettings.UIPadding -5,_limits.x, _limits.y);
            mPaddingIndicator.SetPadding(SettingsData.sCurrentSettings.UIPadding);
            if (MenuSoundPlayer.instance) {
                MenuSoundPlayer.instance.PlaySelectHorizontal();
            }
            CheckLimits();
            OnSwitch.Invoke(0);
        }
    }

    /// <summary>
    /// Up is disabled only at or above the maximum and Down only at or below the minimum; anywhere
    /// between, both stay enabled.
    /// </summary>
    private void CheckLimits () {
        SettingDisplayText.text = SettingsData.sCurrentSettings.UIPadding.ToString();

        if (SettingsData.sCurrentSettings.UIPadding <= _limits.x) {
            ButtonUp.interactable = true;
            ButtonDown.interactable = false;
        }
        else if (SettingsData.sCurrentSettings.UIPadding >= _limits.y) {
            ButtonUp.interactable = false;
            ButtonDown.interactable = true;
        }
        else {
            ButtonUp.interactable = true;
            ButtonDown.interactable = true;
        }
    }

    /// <summary>
    /// Waits in realtime, so the lock still expires when Time.timeScale is 0 in a paused menu.
    /// </summary>
    private IEnumerator TemporaryLock() {
        mLock = true;
        yield return new WaitForSecondsRealtime(0.13F);
        mLock = false;
    }
}
