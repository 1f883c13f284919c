/*
 * Drives the profile selection menu. A selector moves over a fixed list of profile slots, Submit
 * opens a player panel where a second player can join and a new profile's difficulty can be
 * picked, and a confirm panel handles deletion. Update sends input to one of three modes, chosen
 * by which of PlayerPanel and DeletePanel is active. LoadProfiles fills slot labels and
 * deletability through a ProfileDataManager callback, and SelectProfile reads the highlighted
 * slot's state, which later steers ShowPlayerPanel, SubmitPlayerPanel and CancelPlayerPanel. The
 * shared mLock flag, set by coroutines, blocks input while a move or panel change is in progress.
 */
using DG.Tweening;
using Rewired;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerProfileGUI : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it holds the most recently awoken instance.
    /// </summary>
    public static PlayerProfileGUI instance;

    /// <summary>
    /// Slot states returned by ProfileDataManager.SelectProfile; NotYetLoaded blocks activation,
    /// and New and TutorialNotFinisched both start the game from level 0 on submit.
    /// </summary>
    public enum SavgameStates
    {
        New, TutorialNotFinisched, Old, NotYetLoaded
    }

    public SubMenu gamemodeSelectionMenu;
    private Animator mAnimator;
    public GameObject ProfilePanel;
    public GameObject PlayerPanel;
    public GameObject DeletePanel;
    public Text DeletePanelProfileLabel;
    public RectTransform Selection;
    public RectTransform[] Profiles;
    /// <summary>
    /// Runs parallel to Profiles and is true only after the LoadProfiles callback reports that the
    /// slot exists; it gates the delete action and the delete key image.
    /// </summary>
    bool[] Profiles_deleteable;
    public RectTransform[] DeleteButtons;
    public GameObject DeleteButtonImageDeactivated;
    public float SelectionAnimationTime = 0.1f;
    /// <summary>
    /// Seconds the selector keeps input locked after an up or down step; MoveSelectorToIndex passes
    /// zero instead.
    /// </summary>
    public float LockDelay;
    public GameObject PlayerTwoSlot;
    public GameObject[] KeyboardIcons;
    public GameObject[] GamepadIcons;
    public Text[] PlayerTextFields;
    public GameObject P2JoinText;
    public GameObject P2LeaveText;
    public GameObject P2ReadyText;
    public GameObject P2JoinLeaveInfo;
    public AbstractSetting DifficultySetting;
    public Text DifficultyText;

    public Text SelectedSaveGameName;
    public GameObject SelectedSaveGameNameBG;

    private SavgameStates mCurrentProfileState = SavgameStates.Old;

    /// <summary>
    /// Index into Profiles, kept within 0 to Profiles.Length - 1 by the clamps in the move methods.
    /// </summary>
    private int mCurrentProfile = 0;
    private bool mCurrentProfileIsCoop = false;
    /// <summary>
    /// True while a lock coroutine is waiting; Cancel, Submit, delete and selector moves are
    /// ignored while it is set.
    /// </summary>
    private bool mLock = false;
    private CanvasGroup ownCanvasGroup;
    /// <summary>
    /// Compared with the current key category every frame in Update, so delete buttons are toggled
    /// only when the device changes.
    /// </summary>
    private KeyTipManager.KeyCategory lastInputDevice;
    /// <summary>
    /// Set only by ShowPlayerPanelWithLastProfile, so that cancelling the player panel closes the
    /// whole menu instead of returning to the profile list.
    /// </summary>
    private bool mOpenedViaContinue = false;
    /// <summary>
    /// Multiplied into the menu axes; Start sets it to -1 for inverted axes, which swaps the
    /// meaning of up and down.
    /// </summary>
    private float mVerticalMenuAxisFactor = 1.0f;
    private float mHorizontalMenuAxisFactor = 1.0f;

    void Awake()
    {
        instance = this;
        ownCanvasGroup = GetComponent<CanvasGroup>();
        mAnimator = GetComponent<Animator>();
        // Starts all false, so no slot can be deleted until LoadProfiles' callback marks existing
        // ones.
        Profiles_deleteable = new bool[Profiles.Length];
    }

    void OnDestroy()
    { }

    void Start()
    {
         // Tells ProfileDataManager which slot is highlighted before any input, so the state and
         // delete key match slot 0 at first.
         SelectProfile();
        // Start runs once per component, so a later change of MenuAxes is not picked up by this
        // instance.
        if (SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.VInverted || SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.BothInverted)
        {
            mVerticalMenuAxisFactor = -1.0f;
        }

        if (SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.HInverted || SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.BothInverted)
        {
            mHorizontalMenuAxisFactor = -1.0f;
        }
    }

    void OnEnable()
    {
        // Resets the selector to the first slot on each enable; nothing moves if it is already on
        // slot 0 or input is locked.
        MoveSelectorToIndex(0);
        LoadProfiles();
        MenuSoundPlayer.instance.PlayDing();
        P2JoinLeaveInfo.GetComponent<CanvasGroup>().alpha = 0;
        // Pulses the join hint between invisible and visible once per second, forever; OnDisable
        // kills this tween.
        P2JoinLeaveInfo.GetComponent<CanvasGroup>().DOFade(1f, 1f).SetLoops(-1, LoopType.Yoyo);
    }

    void OnDisable()
    {
        // Deactivation stops running coroutines before they reach their own reset of mLock, so the
        // lock is cleared here.
        mLock = false;
        P2JoinLeaveInfo.GetComponent<CanvasGroup>().DOKill();
    }

    void OnConnectedStorageCreated()
    {
        // Reloads the slot labels only while this menu's GameObject is active.
        if (gameObject.activeSelf == true)
        {
            LoadProfiles();
        }
    }

    void Update()
    {
        // Read each frame with no edge detection; holding the stick repeats moves, throttled only
        // by mLock. With LockDelay 0.2, one step happens about every 0.2 s.
        var vertical = PressureInputManager.AnyPlayer.GetAxis("Move Vertical Menu") * mVerticalMenuAxisFactor;

        // select Profile
        if (!PlayerPanel.activeSelf && !DeletePanel.activeSelf)
        {
            if (PressureInputManager.AnyPlayer.GetButtonDown("Cancel") && !mLock)
            {
                CancelProfilePanel();
            }

            // Submit is tested even in a frame where Cancel has already closed this menu.
            if (PressureInputManager.AnyPlayer.GetButtonDown("Submit") && !mLock)
            {
                ActivateSelectedProfile();
            }
            else if (PressureInputManager.AnyPlayer.GetButtonDown("Secondary Menu") && !mLock && mCurrentProfile >= 0 && Profiles_deleteable[mCurrentProfile])
            {
                DeleteSelectedProfile();
            }
            else if (vertical < -0.7f)
            {
                MoveSelectorDown();
            }
            else if (vertical > 0.7f)
            {
                MoveSelectorUp();
            }
        }
        // add player and select difficulty
        else if (!DeletePanel.activeSelf)
        {
            if (PressureInputManager.AnyPlayer.GetButtonDown("Cancel") && !mLock)
            {
                CancelPlayerPanel();
            }

            if (PressureInputManager.AnyPlayer.GetButtonDownExceptSystemPlayer("Submit") && !mLock)
            {
                SubmitPlayerPanel();
                Debug.Log("out ouf submitplayerpanel");
            }
            else if (mCurrentProfileState == SavgameStates.New)
            {
                var horizontal = PressureInputManager.AnyPlayer.GetAxis("Move Horizontal Menu") * mHorizontalMenuAxisFactor;
                if (horizontal > 0.7f)
                {
                    DifficultySetting.NextSetting();
                }
                else if (horizontal < -0.7f)
                {
                    DifficultySetting.PreviousSetting();
                }
            }
        }
            // Delete profile yes or no
        else
        {
            if (PressureInputManager.AnyPlayer.GetButtonDown("Cancel") && !mLock)
            {
                // StartCoroutine runs UnlockInputDelayed up to its first yield at once, so mLock
                // is already true when the delete panel closes and the profile list ignores input
                // for that delay.
                StartCoroutine(UnlockInputDelayed(0.1f));
                DeleteSelectedProfileAborted();
            }
            if (PressureInputManager.AnyPlayer.GetButtonDown("Submit") && !mLock)
            {
                StartCoroutine(UnlockInputDelayed(0.5f));
                DeleteSelectedProfileConfirmed();
            }
        }

        // Update the shown profile delete button ui element according to input device, if it has changed
        if (GenericSingletonBehaviour<KeyTipManager>.Instance.GetCurrentKeyCategory(2) != lastInputDevice)
        {
            // Only the keyboard shows per-slot delete buttons; the change is applied to every
            // slot's button at once.
            lastInputDevice = GenericSingletonBehaviour<KeyTipManager>.Instance.GetCurrentKeyCategory(2);
            bool showDeleteUi = lastInputDevice == KeyTipManager.KeyCategory.Keyboard;

            foreach (RectTransform deleteButton in DeleteButtons)
            {
                deleteButton.gameObject.SetActive(showDeleteUi);
            }
        }
    }

    /// <summary>
    /// Holds mLock for lockDelay seconds of unscaled time, so a changed time scale does not stretch
    /// it. When calls overlap, the first one to finish clears the lock for all of them.
    /// </summary>
    IEnumerator UnlockInputDelayed(float lockDelay = 0.5f)
    {
        mLock = true;
        yield return new WaitForSecondsRealtime(lockDelay);
        mLock = false;
    }

    private void PlayChangeSelectionSound()
    {
        MenuSoundPlayer.instance.PlaySelect();
    }

    /// <summary>
    /// Moves one slot down and returns whether it moved. With 3 slots on index 2, the target 3
    /// clamps back to 2, so nothing happens and false is returned.
    /// </summary>
    public bool MoveSelectorDown()
    {
        if (!mLock)
        {
            int target = mCurrentProfile + 1;
            target = Mathf.Clamp(target, 0, Profiles.Length - 1);
            if (target != mCurrentProfile)
            {
                mAnimator.SetTrigger("MoveSelection");
                StartCoroutine(MoveSelectionToTarget(Profiles[target], LockDelay));

                // The index changes after the tween starts, but the coroutine has already set
                // mLock, so no second move can run before the delay ends.
                mCurrentProfile = target;
                SelectProfile();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Mirror of MoveSelectorDown; on slot 0 the target -1 clamps to 0 and false is returned.
    /// </summary>
    public bool MoveSelectorUp()
    {
        if (!mLock)
        {
            int target = mCurrentProfile - 1;
            target = Mathf.Clamp(target, 0, Profiles.Length - 1);
            if (target != mCurrentProfile)
            {
                mAnimator.SetTrigger("MoveSelection");
                StartCoroutine(MoveSelectionToTarget(Profiles[target], LockDelay));

                mCurrentProfile = target;
                SelectProfile();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Jumps directly to a slot with no lock delay. An out-of-range index is clamped, so 7 with 3
    /// slots selects slot 2.
    /// </summary>
    public void MoveSelectorToIndex(int index)
    {
        if (!mLock)
        {
            int target = index;
            target = Mathf.Clamp(target, 0, Profiles.Length - 1);
            if (target != mCurrentProfile)
            {
                mAnimator.SetTrigger("MoveSelection");
                StartCoroutine(MoveSelectionToTarget(Profiles[target], 0f));

                mCurrentProfile = target;
                SelectProfile();
            }
        }
    }

    /// <summary>
    /// Plays the select sound and tweens Selection to the target with an overshoot ease. mLock is
    /// held for lockDelay seconds of scaled time; with zero delay it is released within the same
    /// call.
    /// </summary>
    IEnumerator MoveSelectionToTarget(RectTransform target, float lockDelay = 0.0f)
    {
        PlayChangeSelectionSound();
        mLock = true;
        if (lockDelay > 0)
        {
            Selection.DOMove(target.position, SelectionAnimationTime).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(lockDelay);
        }
        else
        {
            Selection.DOMove(target.position, SelectionAnimationTime).SetEase(Ease.OutBack);
        }
        mLock = false;
        yield return null;
    }

    private void SelectProfile() // select right gui - element for chosen Profile
    {
        // Switches ProfileDataManager to this slot; the state and coop flag read here decide what
        // the player panel shows and how joining is saved.
        mCurrentProfileState = GenericSingletonBehaviour<ProfileDataManager>.Instance.SelectProfile(mCurrentProfile);
        mCurrentProfileIsCoop = GenericSingletonBehaviour<ProfileDataManager>.Instance.GetProfileCoopMode();
        if (Profiles_deleteable[mCurrentProfile])
        {
            AktivateDeleteKey();
        }
        else
        {
            DeaktivateDeleteKey();
        }
    }

    private void DeaktivateDeleteKey()
    {
        // A visible deactivated image means the delete action is unavailable for the highlighted
        // slot.
        DeleteButtonImageDeactivated.SetActive(true);
    }

    private void AktivateDeleteKey()
    {
        DeleteButtonImageDeactivated.SetActive(false);
    }

    /// <summary>
    /// Does nothing while the slot is still loading. A profile with every level completed shows a
    /// completion message with its score instead of opening the player panel.
    /// </summary>
    public void ActivateSelectedProfile()
    {
        if(mCurrentProfileState == SavgameStates.NotYetLoaded)
        {
            Debug.LogWarning("Profile can not be activated because it is not loaded yet");
            return;
        }
        if(GenericSingletonBehaviour<ProfileDataManager>.Instance.GetAllLevelsCompleted())
        {
            GenericSingletonBehaviour<LostControllerCanvas>.Instance.ShowCompletedMessage(() => { }, GenericSingletonBehaviour<ProfileDataManager>.Instance.GetCurrentScore());
        }
        else
        {
            ShowPlayerPanel();
        }
    }

    public void Hide()
    {
        // Kills any running fade first so a fade-in from ShowProfileSelection cannot keep the
        // group visible after deactivation.
        ownCanvasGroup.DOKill();
        ownCanvasGroup.DOFade(0f, 0.3f).OnComplete(() => { gameObject.SetActive(false);
        }
        );
    }

    public void ShowProfileSelection()
    {
        gameObject.SetActive(true);
        PlayerPanel.SetActive(false);
        ownCanvasGroup.DOFade(1f, 0.3f);
        ProfilePanel.SetActive(true);
    }

    /// <summary>
    /// Continue path: opens the player panel on the last played profile without showing the profile
    /// list.
    /// </summary>
    public void ShowPlayerPanelWithLastProfile()
    {
        mOpenedViaContinue = true;
        gameObject.SetActive(true);
        mCurrentProfile = GenericSingletonBehaviour<ProfileDataManager>.Instance.LastPlayedProfile;
        SelectProfile();
        ShowPlayerPanel();
    }

    public void ShowPlayerPanel()
    {
        // The 0.5 s lock keeps a quick second Submit from starting the game straight after the
        // panel opens.
        StartCoroutine(UnlockInputDelayed(0.5f));

        PressureInputManager.AssignLastActiveControllerToPlayerOne();

        // fixing order of execution so all joininfos are on show before a new player is dropping in and so a joininfo will not stay visible
        GenericSingletonBehaviour<ExecutionDelayer>.Instance.ExecuteInSeconds(0.05f, () => JoinInfo.ShowJoinText());

        MenuSoundPlayer.instance.PlayDing();
        // Both names refer to the same setting component when DifficultySetting's GameObject holds
        // one.
        AbstractSetting settingIndicators = DifficultySetting.GetComponent<AbstractSetting>();
        switch (mCurrentProfileState)
        {
            // A new slot gets data created here and shows the difficulty picker. If the panel is
            // cancelled, CancelPlayerPanel deletes this data again.
            case SavgameStates.New:
                SelectedSaveGameName.text = string.Empty;
                SelectedSaveGameNameBG.SetActive(false);
                DifficultySetting.gameObject.SetActive(true);
                GenericSingletonBehaviour<ProfileDataManager>.Instance.CreateProfileIfEmpty(mCurrentProfile);
                DifficultySetting.CurrentSetting = GenericSingletonBehaviour<ProfileDataManager>.Instance.GetProfileDifficulty();
                break;
            // Existing profiles show their slot label as the name and hide the picker, but the
            // stored difficulty is still loaded into it.
            case SavgameStates.TutorialNotFinisched:
                SelectedSaveGameName.text = Profiles[mCurrentProfile].GetComponentInChildren<Text>().text;
                SelectedSaveGameNameBG.SetActive(true);
                DifficultySetting.gameObject.SetActive(false);
                if (settingIndicators != null)
                {
                    settingIndicators.initializeLocalizedText();
                }
                DifficultySetting.CurrentSetting = GenericSingletonBehaviour<ProfileDataManager>.Instance.GetProfileDifficulty();
                break;
            case SavgameStates.Old:
                SelectedSaveGameName.text = Profiles[mCurrentProfile].GetComponentInChildren<Text>().text;
                SelectedSaveGameNameBG.SetActive(true);
                DifficultySetting.gameObject.SetActive(false);
                if (settingIndicators != null)
                {
                    settingIndicators.initializeLocalizedText();
                }
                DifficultySetting.CurrentSetting = GenericSingletonBehaviour<ProfileDataManager>.Instance.GetProfileDifficulty();
                break;
            // Returns before the panels switch, so the profile list stays on screen.
            case SavgameStates.NotYetLoaded:
                Debug.LogError("Selected Profile not Loaded loadSlotsAsync is still in progress!");
                return;

        }

        gameObject.SetActive(true);
        ProfilePanel.SetActive(false);
        PlayerPanel.SetActive(true);

        // Player one's icon follows the input type of player 0.
        UpdatePlayerInputIcon(0, PressureInputManager.GetPlayerInputType(0));

        PressureInputManager.InitJoinInfo();
    }

    public void UpdatePlayerInputIcon(int playerID, ControllerType type)
    {
        // Any type other than Keyboard shows the gamepad icon; playerID must index both icon
        // arrays.
        if (type == ControllerType.Keyboard)
        {
            KeyboardIcons[playerID].SetActive(true);
            GamepadIcons[playerID].SetActive(false);
        }
        else
        {
            KeyboardIcons[playerID].SetActive(false);
            GamepadIcons[playerID].SetActive(true);
        }
    }

    public void PlayerTwoJoinsGame(bool joining)
    {
        // Join and leave events are ignored while the menu is hidden.
        if (!gameObject.activeSelf)
        {
            return;
        }
        StartCoroutine(UnlockInputDelayed(0.25f));
        PlayerTwoSlot.SetActive(joining);
        // Coop mode is written only for a new profile or one not yet in coop, so an existing coop
        // profile stays coop when player two leaves. GameManager.Multiplayer follows joining in
        // every case.
        if (mCurrentProfileState == SavgameStates.New || !mCurrentProfileIsCoop)
        {
            GenericSingletonBehaviour<ProfileDataManager>.Instance.SetProfileCoopMode(joining);
        }
        GenericSingletonBehaviour<GameManager>.Instance.Multiplayer = joining;
        P2JoinText.SetActive(!joining);
        P2LeaveText.SetActive(joining);
        P2ReadyText.SetActive(joining);
    }

    public void CancelPlayerPanel()
    {
        MenuSoundPlayer.instance.PlayBack();
        ProfilePanel.SetActive(true);

        PlayerPanel.SetActive(false);
        // Player two is dropped so that a later visit to the panel starts with one player.
        PressureInputManager.PlayerTwoDropOut();
        if (mCurrentProfileState == SavgameStates.New)
        { // remove unfinished profile
            // Removes the profile data that ShowPlayerPanel created for a new slot, then reloads
            // from storage so the slot counts as empty again.
            GenericSingletonBehaviour<ProfileDataManager>.Instance.DeleteProfile(() => { });
            GenericSingletonBehaviour<ProfileDataManager>.Instance.LoadFromFileSystem();
            mCurrentProfileIsCoop = false;
            DeaktivateDeleteKey();
        }

        // When opened via continue, the whole menu closes and the game mode menu's cancel runs
        // instead of returning to the profile list.
        var tmp = mOpenedViaContinue;
        if (tmp)
        {
            mOpenedViaContinue = false;
            gameObject.SetActive(false);
            gamemodeSelectionMenu.CancelMenu();
        }
    }

    /// <summary>
    /// Returns to the game mode selection menu.
    /// </summary>
    public void CancelProfilePanel()
    {
        MenuSoundPlayer.instance.PlayBack();
        gameObject.SetActive(false);
        gamemodeSelectionMenu.gameObject.SetActive(true);
        gamemodeSelectionMenu.ShowMenu();
    }

    public void SubmitPlayerPanel()
    {
        MenuSoundPlayer.instance.PlayDing();
        // The profile is saved and recorded as last used before a scene loads, so the continue
        // path can find it.
        GenericSingletonBehaviour<ProfileDataManager>.Instance.SaveCurrentProfile();
        GenericSingletonBehaviour<ProfileDataManager>.Instance.SetLastProfileUsedGlobalToCurrent();

        // New and unfinished-tutorial profiles restart at level index 0 in the first level scene;
        // others go to the pre-level scene.
        if (mCurrentProfileState == SavgameStates.New || mCurrentProfileState == SavgameStates.TutorialNotFinisched)
        {
            GenericSingletonBehaviour<GameManager>.Instance.CurrentLevelIndex = 0;
            ScenePreloader.LoadScene("riverbed1");
        }
        else
        {
            ScenePreloader.LoadScene("preLevel", false);
        }
        Debug.Log("Before gamestarted signal");
        GenericSingletonBehaviour<GameManager>.Instance.TriggerSignal(GameManagerSignalsEnum.GameStarted);
    }

    public void DeleteSelectedProfileAborted()
    {
        MenuSoundPlayer.instance.PlayBack();
        ProfilePanel.SetActive(true);

        DeletePanel.SetActive(false);
    }

    public void DeleteSelectedProfileConfirmed()
    {
        // Before the asynchronous delete starts, every label shows the loading text and every slot
        // becomes non-deletable, so no second delete can start.
        ProfilePanel.SetActive(true);
        DeletePanel.SetActive(false);

        MenuSoundPlayer.instance.PlayDelete();

        for (int i = 0; i < Profiles.Length; i++)
        {
            Profiles[i].GetComponentInChildren<Text>().text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.LoadingScene_Loading);
            Profiles_deleteable[i] = false;
            DeleteButtons[i].gameObject.SetActive(false);

        }
        GenericSingletonBehaviour<ProfileDataManager>.Instance.DeleteProfile(() =>
        {
            // If the deleted slot was the last played one, the global last-used profile is reset
            // to -1.
            if(GenericSingletonBehaviour<ProfileDataManager>.Instance.LastPlayedProfile == mCurrentProfile)
            {
                GenericSingletonBehaviour<ProfileDataManager>.Instance.SetLastProfileUsedGlobal(-1);
            }
            GenericSingletonBehaviour<ProfileDataManager>.Instance.LoadFromFileSystem();
            LoadProfiles();
            // The emptied slot now counts as New, matching what LoadProfiles will report for it.
            mCurrentProfileState = SavgameStates.New;
            mCurrentProfileIsCoop = false;
            DeaktivateDeleteKey();
        });
    }



    public void DeleteSelectedProfile()
    {
        // Opens the confirmation only for deletable slots and copies the slot's label into the
        // prompt.
        if (Profiles_deleteable[mCurrentProfile])
        {
            ProfilePanel.SetActive(false);
            DeletePanel.SetActive(true);


            MenuSoundPlayer.instance.PlayDing();
            DeletePanelProfileLabel.text = (string)Profiles[mCurrentProfile].GetComponentInChildren<Text>().text;
        }
    }

    /// <summary>
    /// Resets every slot to the loading text and makes it non-deletable, then fills each slot when
    /// ProfileDataManager reports it. An existing slot gets its profile name and becomes deletable,
    /// with its button shown only for the keyboard; a missing slot gets the new-profile text.
    /// </summary>
    private void LoadProfiles()
    {
        for (int i = 0; i < Profiles.Length; i++)
        {
            Profiles[i].GetComponentInChildren<Text>().text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.LoadingScene_Loading);
            Profiles_deleteable[i] = false;
            DeleteButtons[i].gameObject.SetActive(false);
        }


        GenericSingletonBehaviour<ProfileDataManager>.Instance.NotifyMeOfSlotLoading(
          (int slotNumber, bool slotexists) =>
          {
              if (Profiles[slotNumber] != null)
              {
                  Text profileLabel = Profiles[slotNumber].GetComponentInChildren<Text>();

                  if (slotexists)
                  {
                      profileLabel.text = GenericSingletonBehaviour<ProfileDataManager>.Instance.GetProfileName(slotNumber);

                      // Show the delete button for the loaded entry
                      if (lastInputDevice == KeyTipManager.KeyCategory.Keyboard)
                      {
                          DeleteButtons[slotNumber].gameObject.SetActive(true);
                      }
                      Profiles_deleteable[slotNumber] = true;
                  }
                  else
                  {
                      profileLabel.text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.MainMenu_NewProfile);
                  }
              }
          }
        );
    }

    public void SetDifficulty(int difficultyIndex)
    {
        // Writes the index to the profile currently selected in ProfileDataManager; saving happens
        // later in SubmitPlayerPanel.
        GenericSingletonBehaviour<ProfileDataManager>.Instance.SetProfileDifficulty(difficultyIndex);
    }
}
