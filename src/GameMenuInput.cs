/*
 * Drives the in-game pause menu from player input: each frame Update reads player one's Start and
 * Cancel to open or close the menu through ToggleGameMenu, and Submit and the vertical menu axis
 * from either player to activate the selected entry or move the selection. Opening switches
 * controllers to menu actions, can freeze time, hides the shared HUD, lowers in-game effects
 * volume and turns on camera blur; closing reverses these and deactivates the menu objects one
 * frame later. Entries that restart, leave, open the shop or lower the difficulty go through
 * GetPlayerConfirmation_Coroutine, which shows a dialog and calls back after a yes or no. Other
 * scripts reach the component through the static instance set in Awake for the device-switch and
 * player-two leave prompts, the fail screen and score pop-ups, and opening the Steam overlay also
 * opens the menu.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Steamworks;
using UnityEngine.Audio;
using UnityEngine.UI;
using Rewired;
using UnityStandardAssets.ImageEffects;
using PlatformPC;

public class GameMenuInput : MonoBehaviour
{
    /// <summary>
    /// Rewired action names; FetchActionIDs turns them into ids for Update, while the confirmation
    /// coroutine queries buttons by these names directly.
    /// </summary>
    private const string mMoveVertMenuActionString = "Move Vertical Menu";
    private const string mSubmitActionString = "Submit";
    private const string mCancelActionString = "Cancel";
    private const string mStartActionString = "Start";

    /// <summary>
    /// Overwritten in every Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static GameMenuInput instance;
    public GameMenu gameMenu;
    public GameConsole ConsoleComponent;
    public GameObject gameMenuParent;

    public GameObject ConfirmationDialog;
    /// <summary>
    /// Looked up once in Start and may be null, so both uses check it first.
    /// </summary>
    private SlotMachineManager slotMachineManager;

    public Animator SwitchDevicePrompt;
    private bool mSwitchPromptOpen = false;
    public bool SwitchPromptOpen { get { return mSwitchPromptOpen; } }
    /// <summary>
    /// True from the moment the switch prompt closes until the two-second drop-in delay counted
    /// down in Update runs out.
    /// </summary>
    public bool SwitchPromptWasRecentlyOpen { get; private set; }
    /// <summary>
    /// Seconds left before WaitAndHidePrompt closes the switch prompt; zero or less means no
    /// countdown is running.
    /// </summary>
    private float mPromptWaitTime = 0;
    private Coroutine mPromptWait_CR = null;
    /// <summary>
    /// Unscaled seconds left before the join text returns after the switch prompt closes; a
    /// negative value means no delay is pending.
    /// </summary>
    private float mDropInWaitDelay = -1;

    public Animator PlayerTwoLeavePrompt;
    private bool mLeavePromptOpen = false;
    public bool LeavePromptOpen { get { return mLeavePromptOpen; } }

    public GameObject ScoreNumbersPrefab;

    public Text txt_confirmationWindowContent;
    /// <summary>
    /// -1 while the confirmation dialog waits for an answer, 0 for no, 1 for yes; written by
    /// SetConfirmation and read by GetPlayerConfirmation_Coroutine.
    /// </summary>
    private int confirmationState = -1;

    /// <summary>
    /// Horizontal plane cached for GetTargetPosition and rebuilt only when a different planeY is
    /// requested.
    /// </summary>
    private Plane mPlane;
    private BlurOptimized mCameraBlur;

    public GameObject DeathPanel;
    public GameObject Wasted_Text;
    [HideInInspector]
    public GameObject settingsPanel;

    /// <summary>
    /// Unscaled time before which menu navigation is ignored; unscaled because the open menu can
    /// set Time.timeScale to 0.
    /// </summary>
    private float MovementInputBlockedUntil = 0;
    public AudioMixer AudioMixer;
    public float IngamePauseVolume = -80.0f;

    /// <summary>
    /// Effects volume saved on opening the menu; LastInGameFxVolumeRead tells the closing path
    /// whether a saved value exists to restore.
    /// </summary>
    private float LastInGameFxVolume;
    private bool LastInGameFxVolumeRead = false;

    /// <summary>
    /// While true, HideSharedGameUI does nothing and ShowSharedGameUI acts only with
    /// overrideLockstate, so the HUD stays hidden across menu toggles.
    /// </summary>
    private bool lockSharedGameUI = false;

    /// <summary>
    /// Rewired action ids; -1 until FetchActionIDs runs in Start.
    /// </summary>
    private int mMoveVertMenuActionID = -1;
    private int mSubmitActionID = -1;
    private int mCancelActionID = -1;
    private int mStartActionID = -1;

    #region event
    public delegate void PauseMenueOpendDelegate();
    /// <summary>
    /// Raised when ToggleGameMenu opens the menu, after time, audio and blur have been changed.
    /// </summary>
    public PauseMenueOpendDelegate OnPauseMenueOpend;

    public delegate void PauseMenueClosedDelegate();
    /// <summary>
    /// Raised when ToggleGameMenu closes the menu, before the deferred deactivation in
    /// DisableGameMenu_CR has run.
    /// </summary>
    public PauseMenueClosedDelegate OnPauseMenueClosed;
    #endregion

    /// <summary>
    /// Set through SettingsMenuInputCreated; while its object is active, Update ignores Start and
    /// Cancel for toggling the pause menu.
    /// </summary>
    private SettingsMenuInput settingsMenu = null;

    /// <summary>
    /// Multiplier on the vertical menu axis: -1 when settings choose VInverted or BothInverted,
    /// otherwise 1; read only once, in Start.
    /// </summary>
    private float mVerticalMenuAxisFactor = 1;

    public void SettingsMenuInputCreated(SettingsMenuInput smi)
    {
        settingsMenu = smi;
    }

    private void FetchActionIDs()
    {
        mMoveVertMenuActionID = ReInput.mapping.GetActionId(mMoveVertMenuActionString);
        mSubmitActionID = ReInput.mapping.GetActionId(mSubmitActionString);
        mCancelActionID = ReInput.mapping.GetActionId(mCancelActionString);
        mStartActionID = ReInput.mapping.GetActionId(mStartActionString);
    }

    /// <summary>
    /// Kept in a field so the overlay registration made in Awake stays referenced for as long as
    /// this component exists.
    /// </summary>
    Callback<GameOverlayActivated_t> _gameOverlayActivatedCallback;

    /// <summary>
    /// Opening the overlay opens the menu with pausing; if the menu is already open nothing
    /// changes.
    /// </summary>
    void OnSteamOverlayActivated(GameOverlayActivated_t pCallback)
    {
        if (!GameMenu.Open)
            ToggleGameMenu(true);
    }

    /// <summary>
    /// Places a score pop-up at a world position and does nothing when no prefab is assigned;
    /// SetText receives combo before score.
    /// </summary>
    public void SpawnScoreNumbers(Vector3 position, float score, float combo)
    {
        if (ScoreNumbersPrefab == null)
            return;

        GameObject go = ScoreNumbersPrefab.Spawn(position);
        ScoreNumbers scoreNumbers = go.GetComponent<ScoreNumbers>();
        scoreNumbers.SetText(combo, score);
    }

    void Awake()
    {
        instance = this;
        _gameOverlayActivatedCallback = Callback<GameOverlayActivated_t>.Create(OnSteamOverlayActivated);
    }

    // Use this for initialization
    private void Start()
    {
        FetchActionIDs();

        mPlane = new Plane(Vector3.up, 0f);
        // GameMenu.Open is static, so it is reset here at scene start rather than carried over.
        GameMenu.Open = false;

        // May be null when the camera has no BlurOptimized; opening and closing check for that.
        mCameraBlur = FollowTargetCamera.instance.Cam.gameObject.GetComponent<BlurOptimized>();

        slotMachineManager = FindObjectOfType<SlotMachineManager>();

        if (SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.VInverted ||
            SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.BothInverted)
        {
            mVerticalMenuAxisFactor = -1;
        }
    }

    /// <summary>
    /// Restores the in-game effects volume from the saved volume settings.
    /// </summary>
    void OnDestroy()
    {
        if (AudioMixer != null)
        {
            AudioMixer.SetFloat("InGameFXVolume", VolumeSetting.GetVolumeSettingsDB("InGameFXVolume"));
            LastInGameFxVolumeRead = false;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // this shortcircuits the expression below
        bool settingsOpen = settingsMenu != null && settingsMenu.gameObject.activeSelf;
        // Set once a Start or Cancel press is taken as a menu toggle, even if nothing ends up
        // toggling, so the Submit check below skips that frame.
        bool menuToggleHandled = false;

        // Start opens a closed menu; Start or Cancel closes an open one unless the confirmation
        // dialog is up, whose coroutine handles those buttons instead. Nothing here reacts while
        // the settings menu is showing.
        if (settingsOpen == false && (
            (!GameMenu.Open && PressureInputManager.PlayerOne.GetButtonDown(mStartActionID)) ||
            (GameMenu.Open && !ConfirmationDialog.activeSelf && (PressureInputManager.PlayerOne.GetButtonDown(mCancelActionID) || PressureInputManager.PlayerOne.GetButtonDown(mStartActionID)))))
        {
            // While the slot machine UI runs the press is ignored, and Submit is still free to act
            // this frame.
            if (!SlotMachineManager.SlotMachinUIInProgress)
            {
                menuToggleHandled = true;

                if (!VideoPlayerInitializer.IsPlaying)
                {
                    // After the level has finished, the button can only close a menu that is open.
                    if (LevelInfo.Instance.LevelFinished)
                    {
                        if (gameMenu.gameObject.activeSelf)
                        {
                            ToggleGameMenu(false);
                        }
                    }
                    else if (!PlayerInformation.PlayerOneAlive && !PlayerInformation.PlayerTwoAlive)
                    {
                        // Both players are dead. ToggleGameMenu toggles regardless of its
                        // argument, so while either death animation still plays the button can
                        // only close an open menu, and once both have finished it can only open a
                        // closed one.
                        PlayerDeath deathPlayerOne = null;
                        PlayerDeath deathPlayerTwo = null;
                        if (PlayerInformation.playerOne != null)
                        {
                         deathPlayerOne = PlayerInformation.playerOne.GetComponent<PlayerDeath>();   
                        }

                        if (PlayerInformation.playerTwo != null)
                        {
                            deathPlayerTwo = PlayerInformation.playerTwo.GetComponent<PlayerDeath>();
                        }

                        if((deathPlayerOne != null && !deathPlayerOne.DeathAnimationFinished) || (deathPlayerTwo != null && !deathPlayerTwo.DeathAnimationFinished))
                        { 
                            if (gameMenu.gameObject.activeSelf)
                            {
                                ToggleGameMenu(true);
                            }
                        }
                        else if (!gameMenu.gameObject.activeSelf)
                        {
                            ToggleGameMenu(true);
                        }
                    }
                    else
                    {
                        // Normal play: the call toggles the menu, and on opening time is frozen
                        // only when the game has not ended.
                        ToggleGameMenu(!PlayerInformation.GameEnd);
                    }
                }
            }
        }

        if (!menuToggleHandled && (PressureInputManager.PlayerOne.GetButtonDown(mSubmitActionID) || (PressureInputManager.PlayerTwo != null && PressureInputManager.PlayerTwo.GetButtonDown(mSubmitActionID))))
        {
            // The dialog guard, as in the Start/Cancel branch above, keeps the Submit that answers a
            // confirmation dialog from also activating the selected menu point.
            if (GameMenu.Open && !ConfirmationDialog.activeSelf)
            {
                ActivateMenuPoint();
                gameMenu.setFocus(false);
                // Also holds off navigation for 0.2 seconds of unscaled time after an entry is
                // activated.
                MovementInputBlockedUntil = Time.unscaledTime + 0.2f;
            }
        }

        // Player two's axis is used only when player one's is within 0.01 of zero. A push beyond
        // 0.2 either way steps the selection, and while held it steps again every 0.2 seconds: a
        // stick held at -0.5 moves down at t=0, 0.2, 0.4 and so on. A move that returns false sets
        // no block, so it is tried again next frame.
        if (GameMenu.Open)
        {
            float yAxis = PressureInputManager.PlayerOne.GetAxis(mMoveVertMenuActionID) * mVerticalMenuAxisFactor;
            if (Mathf.Abs(yAxis) < 0.01f && PressureInputManager.PlayerTwo != null)
            {
                yAxis = PressureInputManager.PlayerTwo.GetAxis(mMoveVertMenuActionID) * mVerticalMenuAxisFactor;
            }

            if (MovementInputBlockedUntil < Time.unscaledTime)
            {
                if (yAxis < -0.2f)
                {
                    if (gameMenu.MoveSelectorDown())
                        MovementInputBlockedUntil = Time.unscaledTime + 0.2f;
                }
                else if (yAxis > 0.2f)
                {
                    if (gameMenu.MoveSelectorUp())
                        MovementInputBlockedUntil = Time.unscaledTime + 0.2f;
                }
            }
        }

        // Counts down the delay started by ShowSwitchPrompt(false) in unscaled time; at 60 fps the
        // 2 seconds last about 120 frames, after which the recently-open flag clears and the join
        // text returns.
        if (mDropInWaitDelay > 0)
        {
            mDropInWaitDelay -= Time.unscaledDeltaTime;
            if (mDropInWaitDelay <= 0)
            {
                SwitchPromptWasRecentlyOpen = false;

                JoinInfo.ShowJoinText();
            }
        }
    }

    /// <summary>
    /// Every controller is switched to menu actions while the prompt is open and back to in-game
    /// actions when it closes; the flag follows the requested state.
    /// </summary>
    public void ShowLeavePrompt(bool visible)
    {
        if (visible)
        {
            InputAdapter.SetActionSetForAllControllers(InputAdapterSteamController.ActionSets.MenuControls, true);
            PlayerTwoLeavePrompt.SetTrigger("open");
        }
        else
        {
            InputAdapter.SetActionSetForAllControllers(InputAdapterSteamController.ActionSets.InGameControls, true);
            PlayerTwoLeavePrompt.SetTrigger("close");
        }

        mLeavePromptOpen = visible;
    }

    /// <summary>
    /// Opening starts the two-second auto-hide countdown, or resets it to two seconds if one is
    /// already running. Closing stops that countdown and starts a separate two-second drop-in
    /// delay, while JoinInfo.Hide above keeps the join text hidden meanwhile.
    /// </summary>
    public void ShowSwitchPrompt(bool visible)
    {
        JoinInfo.Hide();
        mDropInWaitDelay = -1;

        if (visible)
        {
            SwitchDevicePrompt.SetTrigger("open");

            if(mPromptWaitTime <= 0)
                mPromptWait_CR = StartCoroutine(WaitAndHidePrompt());
            else
                mPromptWaitTime = 2;
        }
        else
        {
            SwitchDevicePrompt.SetTrigger("close");

            if (mPromptWait_CR != null)
                StopCoroutine(mPromptWait_CR);

            mPromptWaitTime = 0;

            mDropInWaitDelay = 2;
            SwitchPromptWasRecentlyOpen = true;
        }

        mSwitchPromptOpen = visible;
    }

    /// <summary>
    /// Counts mPromptWaitTime down in scaled time, so the countdown does not advance while
    /// Time.timeScale is 0.
    /// </summary>
    private IEnumerator WaitAndHidePrompt()
    {
        mPromptWaitTime = 2;
        while (mPromptWaitTime > 0)
        {
            mPromptWaitTime -= Time.deltaTime;
            yield return null;
        }

        // Cleared before ShowSwitchPrompt(false) so that call does not try to stop this coroutine
        // while it is still running.
        mPromptWait_CR = null;
        ShowSwitchPrompt(false);
    }

    /// <summary>
    /// Opens the menu when its object is inactive and closes it otherwise; pausing only decides
    /// whether opening freezes time. Does nothing while a loading screen is visible, and opening is
    /// refused while the complete screen or its highscore view is active, though rumble and screen
    /// shake are still stopped.
    /// </summary>
    public void ToggleGameMenu(bool pausing = true)
    {
        if (ScenePreloader.sLoadingScreenVisible)
            return;

        PressureInputManager.StopShakeController(0);
        PressureInputManager.StopShakeController(1);
        CameraShake.Instance.StopScreenshakeImmediately();

        if (gameMenu.gameObject.activeSelf == false)
        {
            if (!CompleteScreen.instance ||
                (CompleteScreen.instance.gameObject.activeSelf == false &&
                 CompleteScreen.instance.highscoreGui.gameObject.activeSelf == false))
            {
                InputAdapter.SetActionSetForAllControllers(InputAdapterSteamController.ActionSets.MenuControls);

                gameMenuParent.SetActive(true);
                gameMenu.gameObject.SetActive(true);
                GameMenu.Open = true;

                HideSharedGameUI();

                if (slotMachineManager)
                    slotMachineManager.HideAndPause(true);

                if (pausing)
                    Time.timeScale = 0;

                GameConsole.instance.ShowPlayerGameUI(false);
                MusicManager.instance.SwitchBetweenAlternativeMusic(true);

                // Saves the current effects volume so closing can put it back, then applies
                // IngamePauseVolume; master pitch is set to 1 while the menu is open.
                if (AudioMixer != null)
                {
                    AudioMixer.SetFloat("MasterPitch", 1f);
                    LastInGameFxVolumeRead = true;
                    AudioMixer.GetFloat("InGameFXVolume", out LastInGameFxVolume);
                    AudioMixer.SetFloat("InGameFXVolume", IngamePauseVolume);
                }

                if (mCameraBlur != null)
                    mCameraBlur.enabled = true;

                if (OnPauseMenueOpend != null)
                {
                    OnPauseMenueOpend();
                    gameMenu.setFocus(true);
                }

                if (DialogueSystem.Instance != null)
                    DialogueSystem.Instance.gameObject.SetActive(false);
            }
        }
        else
        {
            // GameMenu.Open and the menu objects stay active until DisableGameMenu_CR runs on the
            // next frame.
            InputAdapter.SetActionSetForAllControllers(InputAdapterSteamController.ActionSets.InGameControls, true);
            DisableGameMenu();


            // Time stays frozen while an endless-mode wave countdown is active; otherwise normal
            // speed returns at once.
            if (EndlessModeWaveCountdown.instance == null || !EndlessModeWaveCountdown.instance.countdownActive())
            {
                Time.timeScale = 1;
            }

            // After the level has finished, the player HUD and shared UI stay hidden.
            if (!LevelInfo.Instance.LevelFinished)
            {
                GameConsole.instance.ShowPlayerGameUI(true);
                ShowSharedGameUI();
            }

            if (slotMachineManager)
                slotMachineManager.HideAndPause(false);

            MusicManager.instance.SwitchBetweenAlternativeMusic(false);

            // Restores only a value saved on opening; OnDestroy instead reloads the volume from
            // the saved settings.
            if (AudioMixer != null && LastInGameFxVolumeRead)
            {
                AudioMixer.SetFloat("InGameFXVolume", LastInGameFxVolume); // set the InGameFXVolume back to value stored on execution of pause menu  
                LastInGameFxVolumeRead = false;
            }

            if (mCameraBlur != null)
                mCameraBlur.enabled = false;

            if (OnPauseMenueClosed != null)
            {
                OnPauseMenueClosed();
            }

            if (DialogueSystem.Instance != null)
                DialogueSystem.Instance.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Opens the menu after delay seconds of scaled time, unless it has been opened in the
    /// meantime.
    /// </summary>
    private IEnumerator OpenMenuDelayed(float delay = 0.2f)
    {
        yield return new WaitForSeconds(delay);
        if (gameMenu.gameObject.activeSelf == false)
        {
            ToggleGameMenu(true);
        }
    }

    /// <summary>
    /// Hides the progress bar, score UI and join text. With lockState true they stay hidden until
    /// ShowSharedGameUI is called with overrideLockstate, and further calls here do nothing.
    /// </summary>
    public void HideSharedGameUI(bool lockState = false)
    {
        if (lockSharedGameUI == false)
        {
            lockSharedGameUI = lockState;
            EnableProgressBaar(false);
            GameConsole.instance.ShowScoreUI(false);
            JoinInfo.Hide();
            KeyTipManager.SetCursorState(true, false);
        }
    }

    /// <summary>
    /// Reverses HideSharedGameUI unless it was locked, and an override clears the lock. The join
    /// text appears only in single-player mode, and the cursor is made visible only when neither
    /// the slot machine UI nor a loading screen is up.
    /// </summary>
    public void ShowSharedGameUI(bool overrideLockstate = false)
    {
        if (lockSharedGameUI == false || overrideLockstate)
        {
            lockSharedGameUI = false;
            EnableProgressBaar(true);
            GameConsole.instance.ShowScoreUI(true);

            if (PlayerSpawn.Mode == PlayerSpawn.PlayerMode.single)
            {
                JoinInfo.ShowJoinText();
            }

            bool desktopMode = true;
            int visible = (SlotMachineManager.SlotMachinUIInProgress || ScenePreloader.sLoadingScreenVisible) ? 0 : 1;
            KeyTipManager.SetCursorState(desktopMode, visible != 0);
        }
    }

    /// <summary>
    /// Has no effect in levels that do not use the progress bar.
    /// </summary>
    public void EnableProgressBaar(bool enabled)
    {
        if (LevelInfo.Instance.UseProgressBar)
        {
            if (enabled == true)
            {
                ProgressBarGUI.instance.EnableHud();
            }
            else
            {
                ProgressBarGUI.instance.DisableHud();
            }
        }
    }

    /// <summary>
    /// Casts a ray from the mouse position through the game camera onto the cached horizontal plane
    /// and returns the hit point, or Vector3.zero when the ray misses, for example when it runs
    /// parallel to the plane.
    /// </summary>
    public Vector3 GetTargetPosition(float planeY)
    {
        Ray ray = FollowTargetCamera.GameCamera.ScreenPointToRay(Input.mousePosition);
        float hitDist = 0f;

        if (mPlane.distance != planeY)
            mPlane = new Plane(Vector3.up, planeY);

        if (mPlane.Raycast(ray, out hitDist))
        {
            return ray.GetPoint(hitDist);
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Deactivation waits one frame; see DisableGameMenu_CR.
    /// </summary>
    public void DisableGameMenu()
    {
        StartCoroutine(DisableGameMenu_CR());
    }

    private IEnumerator DisableGameMenu_CR()
    {
        // Wait a single frame to let the game menu finish ongoing short circuit evaluation 
        yield return null;

        gameMenuParent.SetActive(false);
        gameMenu.gameObject.SetActive(false);
        GameMenu.Open = false;

        if (Bullettime.instancePlayerOne != null)
        {
            Bullettime.instancePlayerOne.UpdateTimescale(-1);
        }
        if (Bullettime.instancePlayerTwo != null)
        {
            Bullettime.instancePlayerTwo.UpdateTimescale(-1);
        }
    }

    private delegate void VoidFunc();

    /// <summary>
    /// Maps the selected entry's name to its action; a name not listed does nothing. Resume and
    /// Settings act at once, the others ask for confirmation first.
    /// </summary>
    private void ActivateMenuPoint()
    {
        switch (gameMenu.CurrentMenuPoint)
        {
            case "0_Resume":
                ResumeFunction();
                break;
            case "1_Shop":
                ShopConfirmFunction();
                break;
            case "2_ReduceDifficulty":
                ReduceDifficultyConfirmFunction();
                break;
            case "3_Restart_Level":
                RestartConfirmFunction();
                break;
            case "4_Settings":
                SettingsFunction();
                break;
            case "5_MainMenu":
                MainMenuConfirmFunction();
                break;
        }
    }

    public void HideFailState()
    {
        DeathPanel.SetActive(false);
    }

    /// <summary>
    /// Stops the powerup music and display, then shows the death panel and its text; HideFailState
    /// hides only the panel.
    /// </summary>
    public void ShowFailState()
    {
        PowerupGUI.DeactivateMusicAndUIDisplay();

        DeathPanel.SetActive(true);
        Wasted_Text.SetActive(true);
    }

    /// <summary>
    /// Closes the open menu, since ToggleGameMenu toggles, but only when the menu allows resuming.
    /// </summary>
    public void ResumeFunction()
    {
        if (gameMenu.resumeAvailable)
        {
            PlayMenueSoundDing();
            ToggleGameMenu(true);
        }
    }

    public void RestartLevelFunction()
    {
        PlayMenueSoundDing();
        ConsoleComponent.RelaodLevel();
    }

    /// <summary>
    /// Lowers the profile difficulty by one unless it is already 0, and disables the difficulty
    /// button when the new value is 0: 2 becomes 1 and the button stays, 1 becomes 0 and the button
    /// is disabled.
    /// </summary>
    public void ReduceDifficultyFunction()
    {
        int currentDifficuly = ProfileDataManager.Instance.GetProfileDifficulty();

        if(currentDifficuly > 0)
        {
            ProfileDataManager.Instance.SetProfileDifficulty(currentDifficuly - 1);
        }

        if(currentDifficuly - 1 == 0)
        {
            gameMenu.DisableButton(gameMenu.difficultyButton);
        }
    }

    /// <summary>
    /// Asks for confirmation only when the level difficulty is hard or normal; at any other setting
    /// nothing happens.
    /// </summary>
    public void ReduceDifficultyConfirmFunction()
    {
        if (gameMenu.difficultyAvailable)
        {
            if (LevelInfo.Instance.Difficulty == LevelInfo.DifficultySetting.hard)
            {
                StartCoroutine(GetPlayerConfirmation_Coroutine(ReduceDifficultyFunction, null, LocalizationManager.Instance.GetLocalizedString(StringIdentifier.UI_ConfirmDifficultyHardToNormal)));
            }
            else if (LevelInfo.Instance.Difficulty == LevelInfo.DifficultySetting.normal)
            {
                StartCoroutine(GetPlayerConfirmation_Coroutine(ReduceDifficultyFunction, null, LocalizationManager.Instance.GetLocalizedString(StringIdentifier.UI_ConfirmDifficultyNormalToEasy)));
            }
        }
    }

    public void RestartConfirmFunction()
    {
        StartCoroutine(GetPlayerConfirmation_Coroutine(RestartLevelFunction, null, LocalizationManager.Instance.GetLocalizedString(StringIdentifier.UI_ConfirmRestart)));
    }

    public void ShopConfirmFunction()
    {
        if (gameMenu.backToShopAvailable)
        {
            StartCoroutine(GetPlayerConfirmation_Coroutine(ShopFunction, null, LocalizationManager.Instance.GetLocalizedString(StringIdentifier.UI_ConfirmInfo)));
        }
    }

    /// <summary>
    /// In freeplay the bistro is set to open at its garage submenu; in every mode the pre-level
    /// scene then loads without the game loading screen.
    /// </summary>
    public void ShopFunction()
    {
        if (gameMenu.backToShopAvailable)
        {
            PlayMenueSoundDing();

            if (GameManager.Instance.CurrentMode == GameMode.Freeplay)
            {
                Bistro.StartBistroWithSubMenueIndex = Bistro.BistroSubMenues.Garage;
            }
            ScenePreloader.LoadScene("preLevel", isGameLoadingScreen: false);
        }
    }

    public void MainMenuConfirmFunction()
    {
        StartCoroutine(GetPlayerConfirmation_Coroutine(MainMenuFunction, null, LocalizationManager.Instance.GetLocalizedString(StringIdentifier.UI_ConfirmInfoBistro)));
    }

    public void MainMenuFunction()
    {        
        PlayMenueSoundDing();

        KeyTipManager.SetCursorState(true, false); // hide the cursor immediately, otherwise there could be a cursor shown on loading screen
        ScenePreloader.LoadScene("MainMenu", isGameLoadingScreen: false);
    }

    /// <summary>
    /// Hides the cursor first, as MainMenuFunction does, then quits through the console component.
    /// </summary>
    public void QuitFunction()
    {
        PlayMenueSoundDing();

        KeyTipManager.SetCursorState(true, false);
        ConsoleComponent.QuitGame();
    }

    /// <summary>
    /// Shows the dialog with confirmationText, keeping the old text when it is empty or no text
    /// field is set, then polls each frame: Cancel or Start from either player answers no, Submit
    /// answers yes, and SetConfirmation can answer from a button. If both arrive in one frame,
    /// Submit is checked second and wins. The matching callback, which may be null, runs before the
    /// dialog is hidden.
    /// </summary>
    private IEnumerator GetPlayerConfirmation_Coroutine(VoidFunc YesFunction, VoidFunc NoFunction, string confirmationText)
    {
        ConfirmationDialog.SetActive(true);
        Text textField = txt_confirmationWindowContent;
        if (textField != null && confirmationText != string.Empty)
        {
            textField.text = confirmationText;
        }
        confirmationState = -1;

        yield return null; /* This is needed to let the GameMenuInput Update refrain from processing the gui input. */

        while (confirmationState < 0)
        {
            if (PressureInputManager.PlayerOne.GetButtonDown(mCancelActionString) ||
                (PressureInputManager.PlayerTwo != null && PressureInputManager.PlayerTwo.GetButtonDown(mCancelActionString)) ||
                PressureInputManager.PlayerOne.GetButtonDown(mStartActionString) ||
                (PressureInputManager.PlayerTwo != null && PressureInputManager.PlayerTwo.GetButtonDown(mStartActionString)))
            {
                SetConfirmation(false);
                gameMenu.setFocus(true);
            }
            if (PressureInputManager.PlayerOne.GetButtonDown(mSubmitActionString) ||
                (PressureInputManager.PlayerTwo != null && PressureInputManager.PlayerTwo.GetButtonDown(mSubmitActionString)))
            {
                SetConfirmation(true);
                gameMenu.setFocus(true);
            }

            yield return null;
        }

        if (confirmationState == 0)
        {
            if (NoFunction != null)
                NoFunction();
        }
        else if (confirmationState == 1)
        {
            if (YesFunction != null)
                YesFunction();
        }

        confirmationState = -1;
        ConfirmationDialog.SetActive(false);
    }

    /* Button Events */
    public void SetConfirmation(bool yes)
    {
        // Any value other than -1 ends the waiting loop in GetPlayerConfirmation_Coroutine on its
        // next frame.
        confirmationState = (yes ? 1 : 0);
    }


    /*Settings Menu*/
    public void SettingsFunction()
    {
        PlayMenueSoundDing();

        // Shows the settings panel, hands it the game menu object as ActivateObject and destroys
        // any CanvasGroup on it. The game menu is hidden even without a panel, and GameMenu.Open
        // stays set.
        if (settingsPanel != null)
        {
            settingsPanel.SetActive(true);
            SubMenu subMenu = settingsPanel.GetComponent<SubMenu>();
            subMenu.ActivateObject = gameMenu.gameObject;

            CanvasGroup group = settingsPanel.GetComponent<CanvasGroup>();
            if (group != null)
                Destroy(group);
        }

        gameMenu.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns focus to the menu, which Submit handling in Update takes away.
    /// </summary>
    public void Unlock()
    {
        gameMenu.setFocus(true);
    }

    /// <summary>
    /// Silent when no MenuSoundPlayer exists.
    /// </summary>
    private void PlayMenueSoundDing()
    {
        if (MenuSoundPlayer.instance != null)
            MenuSoundPlayer.instance.PlayDing();
    }
}
