/*
 * Drives the settings menu. Each frame it reads controller input: triggers change pages, and
 * horizontal, submit and secondary input go to the current SettingsPanel. It mirrors the shared
 * SettingsData values into the setting widgets on start and on enable, and its public setters,
 * wired to UI events, write changes back into SettingsData.sCurrentSettings. Video values are
 * cached on enable, applied and saved by ApplyVideoSettings, and rolled back by OnCancel, which
 * reapplies them and then deactivates the menu. mCurrentMenuPoint tracks the shown page and
 * mCurrentMenuPointSelector tracks where the sprite sits; they can differ because MoveSelector
 * moves only the sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using Rewired;

public class SettingsMenuInput : MonoBehaviour {

    public RectTransform Selection;

    public RectTransform[] MenuPoints;

    public CanvasGroup[] MenuPanels;

    public float SelectionAnimationTime = 0.3F;

    public Animator SelectorAnimator;

    public ResolutionSetting ResolutionSet;
    public DisplaySetting DisplaySet;
    public AbstractSetting FullscreenSet;
    public AbstractSetting VSyncSet;
    public AbstractSetting TextureResSet;
    public AbstractSetting ShadowQualSet;
    public AbstractSetting PostFXSet;
    public AbstractSetting AntialiasSet;
    public AbstractSetting AnisoSet;
    public AbstractSetting CursorSet;
    public AbstractSetting ConfinedSet;
    public AbstractSetting DownUnderSet;
    public VolumeSetting MasterVolSet;
    public VolumeSetting MusicVolSet;
    public VolumeSetting EffectVolSet;

    public bool mHardLock;

    private int mCurrentMenuPoint;
    /// <summary>
    /// Kept separate from mCurrentMenuPoint so the sprite can be moved without changing panels, and
    /// so MoveSelector can skip moves to where it already is.
    /// </summary>
    private int mCurrentMenuPointSelector;
    private SettingsPanel mCurrentPanel;
    private Transform mSelectionTarget;

    /// <summary>
    /// Subtracted from MenuPoints.Length to get the highest reachable page index; with 1, the last
    /// point is reachable.
    /// </summary>
    private int mMenuPointLengthOffset = 1;
    /// <summary>
    /// Set to -1 in Start when the menu axes are inverted horizontally, which flips the sign of the
    /// horizontal axis in Update.
    /// </summary>
    private float mHorizontalMenuAxisFactor = 1F; 

    IEnumerator Start() {
        mHardLock = false;
        MenuPoints[MenuPoints.Length - 1].gameObject.SetActive(true);

        // The first panel shown is the one at mCurrentMenuPoint, which is 0 unless SetCurrentPanel
        // ran earlier.
        mCurrentPanel = MenuPanels[mCurrentMenuPoint].GetComponent<SettingsPanel>();
        RefreshAudioVideoSettingsGUI();

        mMenuPointLengthOffset = 1;

        //Delaying (believe it or not) is important to make sure that everything is initialized before you reset the selection.
        yield return null;
        // Placed directly without a tween, after the one-frame wait above.
        Selection.position = MenuPoints[mCurrentMenuPoint].position;

        if (GameMenuInput.instance != null) {
            GameMenuInput.instance.SettingsMenuInputCreated(this);
        }

        // Only HInverted and BothInverted flip the horizontal axis; other modes keep the factor at
        // 1.
        if (SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.HInverted || SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.BothInverted) {
            mHorizontalMenuAxisFactor = -1F;
        }
    }

    void OnEnable() {
        RefreshAudioVideoSettingsGUI();
        SettingsData.CachePreviousVideoSettings();
    }

    void Update() {
        if (!MainMenuInput.inputLocked) {
            //Switching pages
            if (PressureInputManager.AnyPlayer.GetButtonDown("Left Trigger")) {
                MoveSelectorLeft();
            }
            else if (PressureInputManager.AnyPlayer.GetButtonDown("Right Trigger")) {
                MoveSelectorRight();
            }

            //Adding/subtracting settings on select panels
            float hAxis = PressureInputManager.AnyPlayer.GetAxis("Move Horizontal Menu") * mHorizontalMenuAxisFactor;
            if (hAxis < -0.7F) {
                mCurrentPanel.SetCurrentSettingLeft();
            }
            else if (hAxis > 0.7F) {
                mCurrentPanel.SetCurrentSettingRight();
            }

            if (PressureInputManager.AnyPlayer.GetButtonDown("Secondary Menu")) {
                //Revert settings
                mCurrentPanel.TriggerSecondaryAction();
            }
            if (PressureInputManager.AnyPlayer.GetButtonDown("Submit")) {
                //Change setting!
                mCurrentPanel.ActivateCurrentSetting();
            }
        }
    }

    public void MoveSelectorRight() {
        // With 5 points and an offset of 1, the target is clamped to 0..4; pressing right on page
        // 4 gives 4, so ChangePage does nothing.
        int targetMenuPoint = Mathf.Clamp(mCurrentMenuPoint + 1, 0, MenuPoints.Length - mMenuPointLengthOffset);
        ChangePage(targetMenuPoint);
    }

    public void MoveSelectorLeft() {
        int targetMenuPoint = Mathf.Clamp(mCurrentMenuPoint - 1, 0, MenuPoints.Length - mMenuPointLengthOffset);
        ChangePage(targetMenuPoint);
    }

    public void ReturnSelectorToCurrentPage() {
        MoveSelector(mCurrentMenuPoint);
    }

    //Primary way to move between menu pages
    public void ChangePage(int targetIndex) {
        // Ignored while input is locked or when the target is already shown, so no sound or
        // animation replays.
        if (!MainMenuInput.inputLocked && targetIndex != mCurrentMenuPoint) {
            MoveSelector(targetIndex);
            mCurrentMenuPoint = targetIndex;
            ShowCurrentMenuPanel();
        }
    }

    //Moves the selection icon to the specified page; does not manipulate panels, only the sprite
    public void MoveSelector(int targetIndex) {
        // SetUpdate(true) makes the tween run on unscaled time, so it still animates while the
        // game is paused.
        if (targetIndex != mCurrentMenuPointSelector) {
            SelectorAnimator.SetTrigger("MoveSelection");
            Selection.DOMove(MenuPoints[targetIndex].position, 0.25F, false).SetEase(Ease.InOutExpo).SetUpdate(true);
            
            mCurrentMenuPointSelector = targetIndex;

            if (MenuSoundPlayer.instance) {
                MenuSoundPlayer.instance.PlaySelect();
            }
        }
    }

    //Enables the current panel and disables all other panels
    private void ShowCurrentMenuPanel() {
        // Deactivates every panel and then activates one, so exactly one stays active;
        // mCurrentPanel is fetched again so input goes to the new page.
        for (int i = 0; i < MenuPanels.Length; i++) {
            MenuPanels[i].gameObject.SetActive(false);
        }
        MenuPanels[mCurrentMenuPoint].gameObject.SetActive(true);
        mCurrentPanel = MenuPanels[mCurrentMenuPoint].GetComponent<SettingsPanel>();
    }

    //Sets Audio/Video GUI elements to reflect current settings (after initialization or a cancel action)
    private void RefreshAudioVideoSettingsGUI() {
        bool resolutionFound = false;
        // Splits each label on 'x' and compares both parts as strings with the stored width and
        // height; the first match is selected.
        for (int i = 0; i < ResolutionSet.Settings.Length; i++) {
            string[] newRes = ResolutionSet.Settings[i].Split('x');
            if (newRes[0] == SettingsData.sCurrentSettings.Resolution.width.ToString() && newRes[1] == SettingsData.sCurrentSettings.Resolution.height.ToString()) {
                resolutionFound = true;
                ResolutionSet.SetCurrentSetting(i);
                break;
            }
        }
        if (!resolutionFound) {
            // When no label matches, only the text is set and the selected index stays as it was.
            ResolutionSet.DisplayText(SettingsData.sCurrentSettings.Resolution.width + "x" + SettingsData.sCurrentSettings.Resolution.height);
        }

        // A display index past the known list is shown as text only.
        if (SettingsData.sCurrentSettings.Display < DisplaySet.Settings.Length) {
            DisplaySet.SetCurrentSetting(SettingsData.sCurrentSettings.Display);
        }
        else {
            DisplaySet.DisplayText("Display " + SettingsData.sCurrentSettings.Display);
        }

        // Booleans map to option 0 or 1; the confined flag is the reverse, so true maps to 0,
        // matching SetCursorConfined.
        FullscreenSet.SetCurrentSetting(SettingsData.sCurrentSettings.FullScreen ? 1 : 0);
        VSyncSet.SetCurrentSetting(SettingsData.sCurrentSettings.VSync ? 1 : 0);
        TextureResSet.SetCurrentSetting(SettingsData.sCurrentSettings.TextureResolution);
        ShadowQualSet.SetCurrentSetting(SettingsData.sCurrentSettings.ShadowQuality);
        PostFXSet.SetCurrentSetting(SettingsData.sCurrentSettings.PostFX ? 1 : 0);
        AntialiasSet.SetCurrentSetting(SettingsData.sCurrentSettings.AntiAliasing);
        AnisoSet.SetCurrentSetting(SettingsData.sCurrentSettings.AnisoFilter ? 1 : 0);
        CursorSet.SetCurrentSetting(SettingsData.sCurrentSettings.CursorMode);
        ConfinedSet.SetCurrentSetting(SettingsData.sCurrentSettings.CursorConfined ? 0 : 1);
        DownUnderSet.SetCurrentSetting(SettingsData.sCurrentSettings.DownUnder ? 1 : 0);

        MasterVolSet.SetVolume(SettingsData.sCurrentSettings.MasterVolume);
        MusicVolSet.SetVolume(SettingsData.sCurrentSettings.MusicVolume);
        EffectVolSet.SetVolume(SettingsData.sCurrentSettings.EffectsVolume);
    }

    //This is called when a user accepts changes to the video settings
    public void ApplyVideoSettings() {
        // OnSettingsApplied runs at once, before the coroutine's later frames apply the settings.
        StartCoroutine(ApplyVideoSettings_CR(true));
        mCurrentPanel.OnSettingsApplied();
    }

    private IEnumerator Cancel_CR() {
        // Reapplies the restored values without a resolution change and waits for that to finish
        // before notifying the panel and hiding the menu.
        SettingsData.DiscardVideoSettingChanges();
        yield return StartCoroutine(ApplyVideoSettings_CR(false));
        mCurrentPanel.OnSettingsApplied();

        gameObject.SetActive(false);
    }

    //Started by ApplyVideoSettings above
    private IEnumerator ApplyVideoSettings_CR(bool applyResolution) {
        // Compares against the stored monitor choice before the fullscreen branch below can
        // overwrite it.
        bool displayChanged = (SettingsData.sCurrentSettings.Display != PlayerPrefs.GetInt("UnitySelectMonitor"));

        //Workaround for bug when switching to fullscreen
        if (SettingsData.sCurrentSettings.FullScreen) {
            // When applying in fullscreen, saves the chosen monitor and drops to an 800x600
            // window, then waits a frame before applying the real settings.
            if (applyResolution) {
                PlayerPrefs.SetInt("UnitySelectMonitor", SettingsData.sCurrentSettings.Display);
                Screen.SetResolution(800, 600, false);
            }

            yield return null;
        }
        SettingsData.CachePreviousVideoSettings();
        SettingsData.ApplyVideoSettings();
        SettingsData.SaveVideoSettings(true);

        yield return null;

        //Because switching displays obviously changes the runtime list of available resolutions, it needs to be refreshed.
        if (displayChanged) {
            ResolutionSet.RefreshResolutionData();
            ResolutionSet.SetMaximumResolution();
            ResolutionSet.UpdateSettingData();
        }

        if (applyResolution) {
            // The final resolution is set only on the apply path; the cancel path leaves the
            // resolution as it is.
            Screen.SetResolution(SettingsData.sCurrentSettings.Resolution.width, SettingsData.sCurrentSettings.Resolution.height, SettingsData.sCurrentSettings.FullScreen);
        }
    }

    public void SetFullscreen(int fullScreen) {
        // Like the other option setters here, any index above 0 counts as enabled.
        SettingsData.sCurrentSettings.FullScreen = fullScreen > 0;
    }

    public void SetVsync(int vsync) {
        SettingsData.sCurrentSettings.VSync = vsync > 0;
    }

    public void SetAniso(int anisoSetting) {
        SettingsData.sCurrentSettings.AnisoFilter = anisoSetting > 0;
    }

    public void SetPostFX(int postFxEnabled) {
        SettingsData.sCurrentSettings.PostFX = postFxEnabled > 0;
    }

    public void SetAnitAliasing(int aaSetting) {
        SettingsData.sCurrentSettings.AntiAliasing = aaSetting;
    }

    public void SetShadowQuality(int shadowQuality) {
        SettingsData.sCurrentSettings.ShadowQuality = shadowQuality;
    }

    public void SetTextureResolution(int textureResolution) {
        SettingsData.sCurrentSettings.TextureResolution = textureResolution;
    }

    public void SetMasterAudioVolume(float master) {
        SettingsData.sCurrentSettings.MasterVolume = master;
    }

    public void SetMusicAudioVolume(float music) {
        SettingsData.sCurrentSettings.MusicVolume = music;
    }

    public void SetEffectsAudioVolume(float effects) {
        SettingsData.sCurrentSettings.EffectsVolume = effects;
    }

    /// <summary>
    /// Saves the UI settings along with the audio settings.
    /// </summary>
    public void SaveAudioSettings() {
        SettingsData.SaveAudioSettings(true);
        SettingsData.SaveUISettings(true);
    }

    public void SetCursorSettings(int cursorMode) {
        SettingsData.sCurrentSettings.CursorMode = cursorMode;
        // Cursor changes take effect at once through KeyTipManager, while the video settings wait
        // for ApplyVideoSettings.
        KeyTipManager.RefreshCursorState();
    }

    public void SetCursorConfined(int cursorConfined) {
        // Index 0 means confined, the reverse of the other boolean setters.
        SettingsData.sCurrentSettings.CursorConfined = cursorConfined==0;
        KeyTipManager.RefreshCursorState();
    }

    public void SetDownUnderSettings(int downunderMode) {
        // Only exactly 1 enables this, unlike the setters that treat any positive index as
        // enabled.
        SettingsData.sCurrentSettings.DownUnder = downunderMode == 1;
    }

    public void SetCurrentPanel(SettingsPanel panel) {
        // Resets the page index to 0 without moving the sprite or changing panels.
        mCurrentPanel = panel;
        mCurrentMenuPoint = 0;
    }

    public void OnCancel() {
        // Stops any apply still running so it cannot interleave with the cancel. The unlock and
        // back sound happen at once, while Cancel_CR spans several frames.
        StopAllCoroutines();
        StartCoroutine(Cancel_CR());

        if (GameMenuInput.instance != null) {
            GameMenuInput.instance.Unlock();
        }
        if (MenuSoundPlayer.instance != null) {
            MenuSoundPlayer.instance.PlayBack();
        }
    }
}
