/*
 * Drives a horizontally scrolling level-select map. Start picks a starting level from progress
 * data, then menu input or direct calls move the selection across LevelPoints, scrolling this
 * RectTransform so the chosen point lines up with the starting offset. All moves share
 * CurrentLevel and mInputLocked, which blocks further moves until a scroll tween or a short
 * coroutine ends. After each move the selection highlight, arrow, stats texts and the highscore
 * GUI's level are refreshed, and a panel slides in or out depending on gold and rank. PlayLevel
 * either loads the level scene in campaign mode or hands off to the bistro with shop money built
 * from earlier levels.
 */
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class WorldMapGUI : MonoBehaviour
{
    public GameObject highscorePlatePrefab;
    /// <summary>
    /// Created in Awake; while it is active in the hierarchy, Update ignores all map input.
    /// </summary>
    private GameObject highscorePlate;
    private HighscoreGUI highscoreGui;
    public GameObject highscoreButton;
    public GameObject playButton;
    public GameObject exitButton;
    public GameObject prevLvlButton;
    public GameObject nextLvlButton;

    /// <summary>
    /// True while a scroll tween or the InputLock coroutine runs; NextLevel, PreviousLevel and
    /// GoToLevel return early while it is set, which limits a held stick to one step per tween or
    /// lock.
    /// </summary>
    private bool mInputLocked;
    /// <summary>
    /// Index into LevelPoints, LevelInfoData.LevelInfos and progress data; the clamps keep it in
    /// 0..32.
    /// </summary>
    public int CurrentLevel;

    public GameObject[] LevelPoints;
    public RectTransform CurrentLevelArrow;

    public RectTransform LevelLockedPanel;

    /// <summary>
    /// Either 1 or -1, multiplied into the horizontal menu axis; Start sets it to -1 when the
    /// settings invert the horizontal menu axis.
    /// </summary>
    private float mHorizontalMenuAxisFactor = 1f;
    private RectTransform mRt;
    /// <summary>
    /// The container's anchored x when Awake runs. The scroll target is this minus the selected
    /// point's x, so a point at x 600 with an offset of 100 scrolls the container to -500.
    /// </summary>
    private float mInitialXOffset;

    public Text AreaLabel;
    public Text LevelNumber;
    public Text LevelName;
    public Text BestEnemyKills;
    public Text BestGoldCollected;
    public Text BestTime;
    public Text BestScore;

    public Bistro BistroObject;

    public LevelInfoDatabase LevelInfoData;

    private AudioSource levelDotSelectionSound;

    public AudioClip[] levelDotSelectionSoundClips;

    public GameObject LevelInfoPanel;

    public GameObject FreeplayNotUnlocked_Panel;

    private void Awake()
    {
        // Cached before any tween moves the container, so every later scroll is measured from the
        // same origin.
        mRt = GetComponent<RectTransform>();
        mInitialXOffset = mRt.anchoredPosition.x;

        // The plate is parented to the grandparent, outside the scrolling container, so it does
        // not move with the map; local position and scale are then reset to centre it at unit
        // size.
        highscorePlate = Instantiate(highscorePlatePrefab, transform.position, Quaternion.identity);
        highscorePlate.transform.SetParent(transform.parent.parent, true);
        highscorePlate.transform.localPosition = Vector3.zero;
        highscorePlate.transform.localScale = Vector3.one;
        highscoreGui = highscorePlate.GetComponent<HighscoreGUI>();
        // Closing the highscore view restores the buttons and panels that showHighscore hid.
        highscoreGui.OnHighscoreClosed += hideHighscore;
    }

    private void Start()
    {
        // Freeplay starts at the bistro's last played level, and any other mode starts at the
        // campaign's current level; both are clamped to the LevelPoints range.
        if (GameManager.Instance.CurrentMode == GameMode.Freeplay)
        {
            CurrentLevel = Mathf.Clamp(Bistro.freeplayLastPlayedLevel, 0, LevelPoints.Length - 1);
        }
        else
        {
            CurrentLevel = Mathf.Clamp(ProgressData.GetCurrentLevel(), 0, LevelPoints.Length - 1);
        }

        // Level states are set before the first selection. With prevIsZero, GoToLevel compares
        // against level 0, so a start at level 5 scrolls there from the first point, and a start
        // at 0 only refreshes the selection.
        UpdateGuiFromData();
        GoToLevel(CurrentLevel, true);

        highscoreGui.setLevelNumber(CurrentLevel);
        // Refreshes the texts again after 0.01 s. Invoke finds the method by its name string, so
        // renaming UpdateLevelTexts breaks this call.
        Invoke("UpdateLevelTexts", 0.01f);

        // The source is fetched after the first GoToLevel, so that call finds it null and plays no
        // selection sound.
        levelDotSelectionSound = GetComponent<AudioSource>();
        SetArrowToCurrentLevel(CurrentLevel);
        LevelPoints[CurrentLevel].GetComponent<LevelPoint>().SetSelected(true);

        // Campaign shows the panel when best gold is below the level's max and the rank is not
        // current; freeplay shows it when the global best gold is below max; other modes hide it.
        // NextLevel, PreviousLevel and GoToLevel repeat this condition.
        if ((GameManager.Instance.CurrentMode == GameMode.Campaign
            && (ProgressData.GetLevelData(CurrentLevel).BestGold < LevelInfoData.LevelInfos[CurrentLevel].MaxGold
                && ProgressData.GetLevelRank(CurrentLevel) != LevelCompleteRank.current))
         || (GameManager.Instance.CurrentMode == GameMode.Freeplay
            && (ProgressData.GetGlobalLevelData(CurrentLevel).BestGold < LevelInfoData.LevelInfos[CurrentLevel].MaxGold)))
        {
            popupLevelLockedPanel();
        }
        else
        {
            hideLevelLockedPanel();
        }

        if (SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.HInverted || SettingsData.sCurrentSettings.MenuAxes == SettingsData.AxisMode.BothInverted)
        {
            mHorizontalMenuAxisFactor = -1f;
        }
    }

    private void OnEnable()
    {
        mInputLocked = false;
    }

    private void Update()
    {
        // A 0.2 dead zone on the axis. Holding it calls a step every frame, but mInputLocked
        // admits one step per 0.25 s tween or 0.2 s lock.
        if (!highscorePlate.activeInHierarchy)
        {
            float axisH = PressureInputManager.AnyPlayer.GetAxis("Move Horizontal Menu") * mHorizontalMenuAxisFactor;

            if (axisH < -0.2f)
            {
                PreviousLevel();
            }

            if (axisH > 0.2f)
            {
                NextLevel();
            }
        }

        // Submit is also ignored while the bistro's exit prompt is showing.
        if (!highscorePlate.activeInHierarchy && !BistroObject.ExitPrompt.activeInHierarchy && PressureInputManager.AnyPlayer.GetButtonDown("Submit"))
        {
            if (MenuSoundPlayer.instance)
            {
                MenuSoundPlayer.instance.PlayDing();
            }
            PlayLevel();
        }

        if (!highscorePlate.activeInHierarchy && PressureInputManager.AnyPlayer.GetButtonDown("Cancel"))
        {
            if (MenuSoundPlayer.instance)
            {
                MenuSoundPlayer.instance.PlayBack();
            }
            Exit();
        }

        if (!highscorePlate.activeInHierarchy && PressureInputManager.AnyPlayer.GetButtonDown("Primary Menu"))
        {
            if (MenuSoundPlayer.instance)
            {
                MenuSoundPlayer.instance.PlayDing();
            }
            showHighscore();
        }

        // Clamps the index to 0..32 every frame, whatever last changed it.
        CurrentLevel = Mathf.Clamp(CurrentLevel, 0, 32);
    }

    /// <summary>
    /// Steps one level right, but only onto a level whose rank is not locked; otherwise
    /// CurrentLevel goes back to its previous value.
    /// </summary>
    public void NextLevel()
    {
        if (mInputLocked)
        {
            return;
        }

        int prevLevel = CurrentLevel;
        CurrentLevel++;

        // At 32 the clamp leaves the index unchanged, so the change check below fails and nothing
        // moves.
        CurrentLevel = Mathf.Clamp(CurrentLevel, 0, 32);

        LevelCompleteRank compRank;
        if (GameManager.Instance.CurrentMode == GameMode.Campaign)
        {
            compRank = ProgressData.GetLevelRank(CurrentLevel);
        }
        else
        {
            compRank = ProgressData.GetGlobalLevelRank(CurrentLevel);
        }

        if (CurrentLevel != prevLevel && compRank != LevelCompleteRank.locked)
        {
            // Targets 2..31 scroll the container. Targets 1 and 32 keep the map still and use the
            // 0.2 s coroutine lock instead, so moving 0→1 does not scroll.
            if (CurrentLevel > 1 && CurrentLevel < 32)
            {
                float RectAnchoredX = LevelPoints[CurrentLevel].GetComponent<RectTransform>().anchoredPosition.x;
                mInputLocked = true;
                mRt.DOAnchorPosX(mInitialXOffset - RectAnchoredX, 0.25f).SetEase(Ease.InOutSine).OnComplete(() => mInputLocked = false);
            }
            else
            {
                StartCoroutine(InputLock());
            }

            playRandomLevelDotSelectionSound();
            LevelPoints[prevLevel].GetComponent<LevelPoint>().SetSelected(false);
            LevelPoints[CurrentLevel].GetComponent<LevelPoint>().SetSelected(true);
            SetArrowToCurrentLevel(CurrentLevel);
            UpdateLevelTexts();
            Debug.Log("bestgold: " + ProgressData.GetLevelData(CurrentLevel).BestGold
                + " of " + LevelInfoData.LevelInfos[CurrentLevel].MaxGold);

            if ((GameManager.Instance.CurrentMode == GameMode.Campaign
                    && (ProgressData.GetLevelData(CurrentLevel).BestGold < LevelInfoData.LevelInfos[CurrentLevel].MaxGold
                        && ProgressData.GetLevelRank(CurrentLevel) != LevelCompleteRank.current))
                || (GameManager.Instance.CurrentMode == GameMode.Freeplay
                    && (ProgressData.GetGlobalLevelData(CurrentLevel).BestGold < LevelInfoData.LevelInfos[CurrentLevel].MaxGold)))
            {
                popupLevelLockedPanel();
            }
            else
            {
                hideLevelLockedPanel();
            }
        }
        else
        {
            CurrentLevel = prevLevel;
        }
        // Runs even when the move was refused, which resets the highscore GUI to the unchanged
        // level.
        highscoreGui.setLevelNumber(CurrentLevel);
    }

    /// <summary>
    /// Steps one level left. Unlike NextLevel, no rank is checked for the target.
    /// </summary>
    public void PreviousLevel()
    {
        if (mInputLocked)
        {
            return;
        }

        int prevLevel = CurrentLevel;
        CurrentLevel--;

        CurrentLevel = Mathf.Clamp(CurrentLevel, 0, 32);

        if (CurrentLevel != prevLevel)
        {
            // Targets 1..30 scroll. Target 0 and target 31 (reached from 32) keep the map still
            // behind the 0.2 s lock.
            if (CurrentLevel > 0 && CurrentLevel < 31)
            {
                float RectAnchoredX = LevelPoints[CurrentLevel].GetComponent<RectTransform>().anchoredPosition.x;
                mInputLocked = true;
                mRt.DOAnchorPosX(mInitialXOffset - RectAnchoredX, 0.25f).SetEase(Ease.InOutSine).OnComplete(() => mInputLocked = false);
            }
            else
            {
                StartCoroutine(InputLock());
            }

            playRandomLevelDotSelectionSound();

            LevelPoints[prevLevel].GetComponent<LevelPoint>().SetSelected(false);
            LevelPoints[CurrentLevel].GetComponent<LevelPoint>().SetSelected(true);
            SetArrowToCurrentLevel(CurrentLevel);
            UpdateLevelTexts();
            highscoreGui.setLevelNumber(CurrentLevel);
            Debug.Log("bestgold: " + ProgressData.GetLevelData(CurrentLevel).BestGold
                + " of " + LevelInfoData.LevelInfos[CurrentLevel].MaxGold);

            if ((GameManager.Instance.CurrentMode == GameMode.Campaign
                    && (ProgressData.GetLevelData(CurrentLevel).BestGold < LevelInfoData.LevelInfos[CurrentLevel].MaxGold
                        && ProgressData.GetLevelRank(CurrentLevel) != LevelCompleteRank.current))
                || (GameManager.Instance.CurrentMode == GameMode.Freeplay
                    && (ProgressData.GetGlobalLevelData(CurrentLevel).BestGold < LevelInfoData.LevelInfos[CurrentLevel].MaxGold)))
            {
                popupLevelLockedPanel();
            }
            else
            {
                hideLevelLockedPanel();
            }
        }
    }

    /// <summary>
    /// Jumps straight to any level; -1 is read as 0. With prevIsZero, level 0 is treated as the
    /// previous selection whatever CurrentLevel held.
    /// </summary>
    public void GoToLevel(int targetLevel, bool prevIsZero = false)
    {
        if (targetLevel == -1)
        {
            targetLevel = 0;
        }

        if (mInputLocked)
        {
            return;
        }

        int prevLevel = CurrentLevel;
        if (prevIsZero)
        {
            prevLevel = 0;
        }

        CurrentLevel = targetLevel;

        CurrentLevel = Mathf.Clamp(CurrentLevel, 0, 32);

        if (prevLevel != CurrentLevel)
        {
            // Campaign checks its own rank, and every other mode checks the global rank; a locked
            // target reverts CurrentLevel below.
            if ((GameManager.Instance.CurrentMode == GameMode.Campaign && ProgressData.GetLevelRank(CurrentLevel) != LevelCompleteRank.locked)
                || (GameManager.Instance.CurrentMode != GameMode.Campaign && ProgressData.GetGlobalLevelRank(CurrentLevel) != LevelCompleteRank.locked))
            {
                // The end points borrow a neighbour's x for the scroll: level 0 uses point 1,
                // level 32 uses point 31, so the map never scrolls to centre either end.
                int XAnchoredNewLevel = CurrentLevel;

                if (XAnchoredNewLevel == 0)
                {
                    XAnchoredNewLevel = CurrentLevel + 1;
                }
                if (XAnchoredNewLevel == 32)
                {
                    XAnchoredNewLevel = CurrentLevel - 1;
                }

                float RectAnchoredX = LevelPoints[XAnchoredNewLevel].GetComponent<RectTransform>().anchoredPosition.x;
                // The scroll, and with it the sound, is skipped when the previous level already
                // equals the scroll target or the move is between an end point and its neighbour,
                // e.g. 0→1 or 32→31.
                if (prevLevel != XAnchoredNewLevel
                    && !(CurrentLevel == 0 && prevLevel == 1)
                    && !(CurrentLevel == 32 && prevLevel == 31)
                    && !(CurrentLevel == 1 && prevLevel == 0)
                    && !(CurrentLevel == 31 && prevLevel == 32))
                {
                    mInputLocked = true;
                    mRt.DOAnchorPosX(mInitialXOffset - RectAnchoredX, 0.25f).SetEase(Ease.InOutSine).OnComplete(() => mInputLocked = false);
                    playRandomLevelDotSelectionSound();
                }

                Debug.Log("bestgold: " + ProgressData.GetLevelData(CurrentLevel).BestGold + " of " + LevelInfoData.LevelInfos[CurrentLevel].MaxGold);
                if ((GameManager.Instance.CurrentMode == GameMode.Campaign
                        && (ProgressData.GetLevelData(CurrentLevel).BestGold < LevelInfoData.LevelInfos[CurrentLevel].MaxGold
                            && ProgressData.GetLevelRank(CurrentLevel) != LevelCompleteRank.current))
                    || (GameManager.Instance.CurrentMode == GameMode.Freeplay
                        && (ProgressData.GetGlobalLevelData(CurrentLevel).BestGold < LevelInfoData.LevelInfos[CurrentLevel].MaxGold)))
                {
                    popupLevelLockedPanel();
                }
                else
                {
                    hideLevelLockedPanel();
                }
            }
            else
            {
                CurrentLevel = prevLevel;
            }
        }

        // Runs whether or not the selection changed, so the highlight, arrow, texts and highscore
        // level always match CurrentLevel afterwards.
        LevelPoints[prevLevel].GetComponent<LevelPoint>().SetSelected(false);
        LevelPoints[CurrentLevel].GetComponent<LevelPoint>().SetSelected(true);
        SetArrowToCurrentLevel(CurrentLevel);
        UpdateLevelTexts();
        highscoreGui.setLevelNumber(CurrentLevel);
    }

    /// <summary>
    /// Picks a random clip when any are assigned, otherwise replays whatever clip the source has;
    /// nothing plays without a source.
    /// </summary>
    private void playRandomLevelDotSelectionSound()
    {
        if (levelDotSelectionSound != null)
        {
            if (levelDotSelectionSoundClips != null && levelDotSelectionSoundClips.Length > 0)
            {
                levelDotSelectionSound.clip = levelDotSelectionSoundClips[Random.Range(0, levelDotSelectionSoundClips.Length)];
            }
            levelDotSelectionSound.Play();
        }
    }

    /// <summary>
    /// Holds the input lock for 0.2 s for moves that start no scroll tween, which would otherwise
    /// clear the lock on completion.
    /// </summary>
    private System.Collections.IEnumerator InputLock()
    {
        mInputLocked = true;
        yield return new WaitForSeconds(0.2f);
        mInputLocked = false;
    }

    private void UpdateLevelTexts()
    {
        LevelPoint lvlPnt = LevelPoints[CurrentLevel].GetComponent<LevelPoint>();

        // Points 10, 21 and 32 are boss levels. Each other level is numbered within its area:
        // 0..9, 11..20 and 22..31 each map to 1..10, so 15 becomes 15 − 11 + 1 = 5.
        bool bossLevel = (CurrentLevel == 10 || CurrentLevel == 21 || CurrentLevel == 32);
        if (bossLevel)
        {
            LevelNumber.text = LocalizationManager.Instance.GetLocalizedString(StringIdentifier.PreLevel_MapBossLevel);
        }
        else
        {
            int additionToNrOfLvl = CurrentLevel;
            if (CurrentLevel > 21)
            {
                additionToNrOfLvl = CurrentLevel - 22;
            }
            else if (CurrentLevel > 10)
            {
                additionToNrOfLvl = CurrentLevel - 11;
            }
            LevelNumber.text = LocalizationManager.Instance.GetLocalizedString(StringIdentifier.PreLevel_MapLevel) + " " + (additionToNrOfLvl + 1);
        }

        LevelName.text = lvlPnt.LevelName;
        AreaLabel.text = lvlPnt.AreaName;

        LevelItemData mDataItems;
        if (GameManager.Instance.CurrentMode == GameMode.Campaign)
        {
            mDataItems = ProgressData.GetLevelData(CurrentLevel);
        }
        else
        {
            mDataItems = ProgressData.GetGlobalLevelData(CurrentLevel);
        }

        // A boss level shows 1 kill when its rank is bronze, silver or gold and 0 otherwise,
        // instead of the kill count from progress data.
        if (bossLevel)
        {
            LevelCompleteRank currentRank;
            if (GameManager.Instance.CurrentMode == GameMode.Campaign)
            {
                currentRank = ProgressData.GetLevelData(CurrentLevel).CompleteRank;
            }
            else
            {
                currentRank = ProgressData.GetGlobalLevelData(CurrentLevel).CompleteRank;
            }

            if (currentRank == LevelCompleteRank.bronze || currentRank == LevelCompleteRank.silver || currentRank == LevelCompleteRank.gold)
            {
                BestEnemyKills.text = "1";
            }
            else
            {
                BestEnemyKills.text = "0";
            }
        }
        else
        {
            BestEnemyKills.text = mDataItems.BestEnemiesKilled + "/"
            + LevelInfoData.LevelInfos[CurrentLevel].MaxEnemies.ToString();
        }

        BestGoldCollected.text = mDataItems.BestGold + "/"
            + LevelInfoData.LevelInfos[CurrentLevel].MaxGold.ToString();

        // BestTime is read as whole seconds: 125 gives 2 minutes and 5 seconds, shown as 2:05.
        int seconds = mDataItems.BestTime % 60;
        int minutes = mDataItems.BestTime / 60;
        BestTime.text = minutes + ":" + string.Format("{0:00}", seconds);

        // The n0 format adds group separators for the current culture and drops decimals.
        BestScore.text = string.Format("{0:n0}", mDataItems.BestScore);
    }

    public void PlayLevel()
    {
        GameManager.Instance.CurrentLevelIndex = CurrentLevel;

        if (GameManager.Instance.CurrentMode == GameMode.Campaign)
        {
            // Any campaign rank other than current marks the run as a replay.
            GameManager.Instance.IsReplayingCampaignLevel = !(ProgressData.GetLevelData(CurrentLevel).CompleteRank == LevelCompleteRank.current);
            ScenePreloader.LoadScene(GetSelectedLevelName(), true);
        }
        else
        {
            BistroObject.InputLock(false);
            // Environment by index, as the bistro sets it: 0-10 uses 0, 11-21 uses 1, and 22 and above use 2.
            if (CurrentLevel <= 10)
            {
                BistroObject.SetEnvironment(0);
            }
            else if (CurrentLevel <= 21)
            {
                BistroObject.SetEnvironment(1);
            }
            else
            {
                BistroObject.SetEnvironment(2);
            }

            // Shop money is the sum of global best gold over every level before the selected one;
            // level 3 sums levels 0, 1 and 2, and level 0 starts with 0.
            int TotalMoney = 0;
            for (int i = 0; i < CurrentLevel; ++i)
            {
                TotalMoney += ProgressData.GetGlobalLevelData(i).BestGold;
            }

            // Both inventories are reset and given the same amount; the profile flag chooses
            // whether the ObscureInt's ObscureValue or the plain total is passed to MutateMoney.
            if (GenericSingletonBehaviour<ProfileDataManager>.Instance.GetObfuscatedFlag())
            {
                ObscureInt obscuredMoney = new ObscureInt(TotalMoney);
                ShopData.ResetInventory(0);
                ShopData.Inventories(0).MutateMoney(obscuredMoney.ObscureValue);
                ShopData.ResetInventory(1);
                ShopData.Inventories(1).MutateMoney(obscuredMoney.ObscureValue);
            }
            else
            {
                ShopData.ResetInventory(0);
                ShopData.Inventories(0).MutateMoney(TotalMoney);
                ShopData.ResetInventory(1);
                ShopData.Inventories(1).MutateMoney(TotalMoney);
            }

            BistroObject.ActivateGarage(true);
            // Hides the whole map hierarchy once the bistro garage takes over.
            transform.root.gameObject.SetActive(false);
        }
    }

    public void StartSelectedLevel()
    {
        ScenePreloader.LoadScene(GetSelectedLevelName(), true);
    }

    /// <summary>
    /// Campaign hides the map and leaves input locked until OnEnable clears the lock on the next
    /// opening. Other modes show the bistro exit prompt, which also blocks Submit in Update.
    /// </summary>
    public void Exit()
    {
        if (GameManager.Instance.CurrentMode == GameMode.Campaign)
        {
            StopAllCoroutines();
            mInputLocked = true;
            BistroObject.InputLock(false);
            transform.root.gameObject.SetActive(false);
        }
        else
        {
            BistroObject.ExitPrompt.SetActive(true);
        }
    }

    public void SetArrowToCurrentLevel(int levelIndex)
    {
        if (GameManager.Instance.CurrentMode == GameMode.Campaign || GameManager.Instance.CurrentMode == GameMode.Freeplay)
        {
            CurrentLevelArrow.gameObject.SetActive(true);
            RectTransform newBoxRt = LevelPoints[levelIndex].GetComponent<RectTransform>();
            // Places the arrow 50 units below the selected point; in any mode other than Campaign
            // or Freeplay the arrow is hidden.
            CurrentLevelArrow.anchoredPosition = newBoxRt.anchoredPosition + new Vector2(0, -50);
        }
        else
        {
            CurrentLevelArrow.gameObject.SetActive(false);
        }
    }

    public void UpdateGuiFromData()
    {
        // Walks a fixed 33 points, indices 0..32, so LevelPoints needs at least 33 entries.
        for (int i = 0; i < 33; i++)
        {
            LevelPoint lvlPnt = LevelPoints[i].GetComponent<LevelPoint>();

            LevelCompleteRank compRank;
            if (GameManager.Instance.CurrentMode == GameMode.Campaign)
            {
                compRank = ProgressData.GetLevelRank(i);
            }
            else
            {
                compRank = ProgressData.GetGlobalLevelRank(i);
            }

            lvlPnt.SetLevelState(compRank);
        }
    }

    public string GetSelectedLevelName()
    {
        return LevelPoints[CurrentLevel].GetComponent<LevelPoint>().TargetSceneName;
    }

    /// <summary>
    /// Hides every map control while the highscore plate is open; Update also ignores input until
    /// hideHighscore runs.
    /// </summary>
    public void showHighscore()
    {
        highscorePlate.SetActive(true);
        highscoreButton.SetActive(false);
        playButton.SetActive(false);
        exitButton.SetActive(false);
        prevLvlButton.SetActive(false);
        nextLvlButton.SetActive(false);
        LevelInfoPanel.SetActive(false);
        FreeplayNotUnlocked_Panel.SetActive(false);
    }

    public void hideHighscore()
    {
        highscorePlate.SetActive(false);
        highscoreButton.SetActive(true);
        playButton.SetActive(true);
        exitButton.SetActive(true);
        prevLvlButton.SetActive(true);
        nextLvlButton.SetActive(true);
        LevelInfoPanel.SetActive(true);
        FreeplayNotUnlocked_Panel.SetActive(true);
    }

    /// <summary>
    /// Slides the panel in to x 81 over 0.8 s and always sets the same localized text.
    /// </summary>
    private void popupLevelLockedPanel()
    {
        if (LevelLockedPanel != null)
        {
            // The slide-in restarts only when the panel is inactive or slid off to the left (x below
            // zero). Otherwise repeated calls during navigation leave the current slide alone.
            if (!LevelLockedPanel.gameObject.activeInHierarchy || LevelLockedPanel.anchoredPosition.x < 0)
            {
                LevelLockedPanel.gameObject.SetActive(true);
                LevelLockedPanel.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetLocalizedString(StringIdentifier.PreLevel_ReplayLevelFreeplay);
                LevelLockedPanel.DOAnchorPosX(81, 0.8f).SetEase(Ease.OutBack);
            }
        }
    }

    /// <summary>
    /// Slides the panel off to x -500 but keeps it active; the negative x is what lets
    /// popupLevelLockedPanel bring it back in.
    /// </summary>
    private void hideLevelLockedPanel()
    {
        if (LevelLockedPanel != null)
        {
            LevelLockedPanel.DOAnchorPosX(-500, 0.8f).SetEase(Ease.OutBack);
        }
    }
}
