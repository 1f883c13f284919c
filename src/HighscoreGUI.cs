using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using System.Collections;
using System;



public class HighscoreGUI : MonoBehaviour
{
    /** \add HighscoreGUI.HighscoreClosedDelegate OnHighScoreClosed (Callback when the user has closed the highscore gui */
    public delegate void HighscoreClosedDelegate();

    private bool initialized = false;
    private int lastRequestID = 0;

    public HighscoreClosedDelegate OnHighscoreClosed;

    private static readonly int DIFFICULTY_LEVELS = 3;
    private static readonly int MAP_LEVELS = 33;

    public GameObject loading;
    public GameObject loadingError;
    public Text LoadingPageText;
    public GameObject columnRank;
    public GameObject columnName;
    public GameObject columnScore;
    public GameObject Btn_ToggleSide; //button for switching between list mode and settings mode
    public Button Btn_ShowProfile; //button for showing the player profile from the leaderboards

    //Reference to the GameObject serving as a selecor for the leaderboard list
    public GameObject ListSelector;
    private int ListSelectorOnID = 0;

    private Text[] ranks;
    private Text[] names;
    private string[] usernames;
    private Text[] scores;
    private int entriesPerPage;
    private int entriesActuallyInList = 10;

    [HideInInspector]
    public bool coop = false;

    [HideInInspector]
    public int difficulty = -1;
    [HideInInspector]
    public int levelNumber = -1;
    private GameMode gameMode;

    private static readonly float SCROLL_COOLDOWN = 0.2f;

    private string[] gameModes = new string[3];
    private string[] difficultyLevels = new string[DIFFICULTY_LEVELS];
    private string[] coopModes = new string[2];
    private string[] viewModes = new string[3];

    private HighscoreRetrievalMode highscoreDisplayMode = HighscoreRetrievalMode.AroundUser;

    //scrolling pos, offset
    private int currentStart = -1;

    //cooldown anti spam
    private float scrollCooldown = -1;
    private bool canScrollRanksUp = true;
    private bool canScrollRanksDown = true;


    //BEGIN MENU SETTINGS



    bool IsInListMode = false;

    //button animations
    [Header("Highscore Settings Button Holder")]
    public HighscoreSettingsButton[] highscoreSettingsItems;

    [Header("Page Selector Arrows")]
    public Image PageSelectorPrevBtn;
    public Image PageSelectorNextBtn;

    #region Button Settings
    // FOLGENDE BUTTONS SIND ENTHALTEN
    // GAMEMODE     0
    // VIEW         1
    // (LOCAL/FRIENDS)
    // COOP         2
    // DIFFICULTY   3
    // MAPS         4
    // SORTING(PAGING) 5
    #endregion

    //menu item currently selected
    int selectionIndex = 0;

    //is an other gui in front of this one?
    bool otherGuiOnTop = false;

    /** \add HighscoreGUI.Init() (Initializes the settings and buttons if not done before)*/

    /// <summary>
    /// Initialization method for the highscore menu
    /// Prepare all UI elements
    /// </summary>
    public void Init() {

        // Init runs only once for each component instance. Both OnEnable and setLevelNumber call
        // it, so a second call does nothing.
        if(!initialized) {
            //find buttons (and update them while where are at it)
            for(int i = 0; i < highscoreSettingsItems.Length; i++) {
                //create canvasgroup if it doesnt exist yet
                if(highscoreSettingsItems[i].canvasgroup == null) {
                    // A CanvasGroup is added when none is assigned, because later code changes
                    // alpha and interactable on every item.
                    highscoreSettingsItems[i].canvasgroup = highscoreSettingsItems[i].item.AddComponent<CanvasGroup>();
                }
                highscoreSettingsItems[i].canvasgroup.alpha = 1;
                highscoreSettingsItems[i].canvasgroup.interactable = true;

                highscoreSettingsItems[i].selector.localScale = Vector3.zero;
            }

            ranks = columnRank.GetComponentsInChildren<Text>(true);
            names = columnName.GetComponentsInChildren<Text>(true);
            usernames = new string[names.Length];
            scores = columnScore.GetComponentsInChildren<Text>(true);

            // The page size comes from the number of rank Text children, including inactive ones.
            // The name and score columns are indexed with the same i, so all three columns must
            // have at least that many children.
            entriesPerPage = ranks.Length;

            difficultyLevels[0] = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.MainMenu_DifficultyEasy);
            difficultyLevels[1] = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.MainMenu_DifficultyNormal);
            difficultyLevels[2] = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.MainMenu_DifficultyHard);
            
            coopModes[0] = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.UIHighscore_No);
            coopModes[1] = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.UIHighscore_Yes);

            viewModes[0] = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.UIHighscore_ViewTop);
            viewModes[1] = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.UIHighscore_ViewPlayer);
            viewModes[2] = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.UIHighscore_ViewFriends);

            gameModes[0] = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.MainMenu_Campaign);
            gameModes[1] = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.MainMenu_Freeplay);
            gameModes[2] = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.MainMenu_EndlessMode);

            scrollCooldown = -1;
            coop = (PlayerSpawn.Mode == PlayerSpawn.PlayerMode.multi);

            //if someone creates the GUI but doesn't set the level beforehand set it to a valid value anyway
            if(levelNumber == -1) {
                // Stored choices of -1 mean unset. They are replaced with valid defaults before
                // they are used to index difficultyLevels or to build a query.
                levelNumber = 0;
            }

            if(difficulty == -1) {
                difficulty = 1;
            }

            if(GenericSingletonBehaviour<GameManager>.Instance.IsInGame) {
                gameMode = GenericSingletonBehaviour<GameManager>.Instance.CurrentMode;

                // In endless mode the level and difficulty are not taken from the running game, so
                // the chosen or default values stay.
                if(gameMode != GameMode.EndlessMode) {
                    //if we are in game => set to the correct difficulty and levelNumber
                    levelNumber = GenericSingletonBehaviour<GameManager>.Instance.CurrentLevelIndex;
                    difficulty = (int)LevelInfo.Instance.Difficulty;
                }

                //Changing coop or freeplay mode while in game doesnt make sense. Disables these buttons:
                coop = GenericSingletonBehaviour<GameManager>.Instance.Multiplayer;
                // In game, every setting except view and page is greyed out and made
                // non-interactable. scrollUp and scrollDown then skip these buttons.
                highscoreSettingsItems[(int)HighscoreButtonItem.BtnGamemode].canvasgroup.alpha = 0.5f;
                highscoreSettingsItems[(int)HighscoreButtonItem.BtnGamemode].canvasgroup.interactable = false;
                highscoreSettingsItems[(int)HighscoreButtonItem.BtnCoop].canvasgroup.alpha = 0.5f;
                highscoreSettingsItems[(int)HighscoreButtonItem.BtnCoop].canvasgroup.interactable = false;
                highscoreSettingsItems[(int)HighscoreButtonItem.BtnDifficulty].canvasgroup.alpha = 0.5f;
                highscoreSettingsItems[(int)HighscoreButtonItem.BtnDifficulty].canvasgroup.interactable = false;
                highscoreSettingsItems[(int)HighscoreButtonItem.BtnMap].canvasgroup.alpha = 0.5f;
                highscoreSettingsItems[(int)HighscoreButtonItem.BtnMap].canvasgroup.interactable = false;

                hideButtonsForMode(gameMode);
            } else {
                gameMode = GameMode.Campaign;
                hideButtonsForMode(gameMode);
            }

            // Starting on the last button means the first action is paging. Setting the cooldown
            // here also stops input from the button press that opened the menu from carrying over.
            selectionIndex = highscoreSettingsItems.Length - 1;
            scrollCooldown = SCROLL_COOLDOWN;

            updateSelection(false);

            // The labels are filled without requesting data. The request happens once, in
            // NetworkCheckCR, after the checks have passed.
            updateGamemode(false);
            updateDifficulty(false);
            updateCoop(false);
            updateLevel(false);
            updateViewmode(null);

            bool canShowUserprofiles = GenericSingletonBehaviour<Highscore>.Instance.CanShowUserProfiles();

            ListSelector.SetActive(false);
            if(canShowUserprofiles) {
                SetListMode(false);
            }
            Btn_ShowProfile.gameObject.SetActive(false);
            Btn_ToggleSide.SetActive(canShowUserprofiles);

            initialized = true;
        }
    }
    /** \add setLevelNumber(int newLevelNumber) (Sets the levelnumber for the highscoregui (kind of deprecated)) */
    public void setLevelNumber(int newLevelNumber) {
        // This may be called before Init. Init only sets levelNumber to 0 when it is still -1, so
        // the value given here is kept.
        levelNumber = newLevelNumber;

        if(gameObject.activeInHierarchy) {
            Init();

            //request again if we are in active hierarchy
            if(isActiveAndEnabled && GenericSingletonBehaviour<Highscore>.Instance.AgeRatingSuccessful) {
                requestHighscoreData();
            }
        }
    }

    void OnEnable() {
        Init();
        StartCoroutine(NetworkCheckCR());

    }

    private IEnumerator NetworkCheckCR() {
        // Waits one frame before the network check, so it runs after enabling has finished.
        yield return null;
        GenericSingletonBehaviour<Highscore>.Instance.CheckNetworkAvailability();

        // Polls once per frame until the Highscore service reports that its checks are done.
        while(!GenericSingletonBehaviour<Highscore>.Instance.AllChecksDone) {
            yield return null;
        }


        // A failed age rating is checked before the connection. Either failure blocks input
        // through otherGuiOnTop, and closing the message hides the highscore menu.
        if(!GenericSingletonBehaviour<Highscore>.Instance.AgeRatingSuccessful) {
            otherGuiOnTop = true;
            GenericSingletonBehaviour<LostControllerCanvas>.Instance.ShowAgeRatingFailedMessage(new UnityAction(hideHidescore));
        } else if(!GenericSingletonBehaviour<Highscore>.Instance.ConnectionSuccessful) {
            otherGuiOnTop = true;
            GenericSingletonBehaviour<LostControllerCanvas>.Instance.ShowConnectionFailedMessage(new UnityAction(hideHidescore));
        } else {
            requestHighscoreData();
        }
    }

    void OnDisable() {
        // Clears the input block so that when the menu is enabled again it does not stay frozen
        // behind a message that was dismissed.
        otherGuiOnTop = false;
    }

    /// <summary>
    /// Set the menu between:
    /// List mode: Change between displayed Highscores 
    /// Settings mode: Change parameters for the highscore query
    /// </summary>
    /// <param name="_listModeOn"></param>
    private void SetListMode(bool _listModeOn) {
        // Only switching into list mode is checked. Switching back to settings mode is always
        // allowed.
        bool listModeForbidden = _listModeOn;

        if(listModeForbidden) {
            // List mode exists only to open profiles, so it is refused when the platform cannot
            // show them.
            if(highscoreSettingsItems.Length == 0 || !GenericSingletonBehaviour<Highscore>.Instance.CanShowUserProfiles()) {
                return;
            }
        }

        // The list selector always starts again on the first row when the mode changes.
        ListSelectorOnID = 0;

        IsInListMode = _listModeOn;
        ListSelector.gameObject.SetActive(_listModeOn);
        Btn_ShowProfile.gameObject.SetActive(_listModeOn);

        // The cooldown is set again after a mode switch so the stick input that follows is not
        // handled in the same moment.
        scrollCooldown = SCROLL_COOLDOWN;

        if(_listModeOn == true) {
            //Disable all Highlight of the MENU items, if the menu changes to listmode

            for(int i = 0; i < highscoreSettingsItems.Length; i++) {
                highscoreSettingsItems[i].selector.DOKill();
                highscoreSettingsItems[i].selector.gameObject.SetActive(false);
            }
        }

        updateSelection(_listModeOn);
    }

    void Update() {
        // While a message or profile view is on top, all input is ignored, including Cancel.
        if(otherGuiOnTop) {
            return;
        }

        if(PressureInputManager.AnyPlayer.GetButtonDown("Cancel")) {
            if(MenuSoundPlayer.instance) {
                MenuSoundPlayer.instance.PlayBack();
            }
            hideHidescore();
        }
        if(PressureInputManager.AnyPlayer.GetButtonDown("Submit") && IsInListMode == true) {
            if(MenuSoundPlayer.instance) {
                MenuSoundPlayer.instance.PlayBack();
            }
            ShowPlayerProfile();
        }
        if(PressureInputManager.AnyPlayer.GetButtonDown("Left Trigger") && IsInListMode == false) {
            SetListMode(true);
        }
        if(PressureInputManager.AnyPlayer.GetButtonDown("Right Trigger") && IsInListMode == true) {
            SetListMode(false);
        }
        // One cooldown covers both axes. Time.unscaledDeltaTime keeps it counting down even when
        // the game is paused with timeScale 0.
        if(scrollCooldown > 0) {
            scrollCooldown -= Time.unscaledDeltaTime;
        } else { //move over the page
            if(PressureInputManager.AnyPlayer.GetAxis("Move Vertical Menu") > 0.3f) {
                if(MenuSoundPlayer.instance) {
                    MenuSoundPlayer.instance.PlaySelect();
                }
                scrollUp();
            }
            if(PressureInputManager.AnyPlayer.GetAxis("Move Vertical Menu") < -0.3f) {
                if(MenuSoundPlayer.instance) {
                    MenuSoundPlayer.instance.PlaySelect();
                }
                scrollDown();
            }
            if(IsInListMode == false) {
                if(PressureInputManager.AnyPlayer.GetAxis("Move Horizontal Menu") > 0.3f) {
                    if(MenuSoundPlayer.instance) {
                        MenuSoundPlayer.instance.PlaySelectHorizontal();
                    }
                    scrollRight();
                }
                if(PressureInputManager.AnyPlayer.GetAxis("Move Horizontal Menu") < -0.3f) {
                    if(MenuSoundPlayer.instance) {
                        MenuSoundPlayer.instance.PlaySelectHorizontal();
                    }
                    scrollLeft();
                }
            }
        }
    }

    /** \add setSelection(int newSelectionIndex) (Changes the seleciton of the clicked element) */
    public void setSelection(int newSelectionIndex) {
        if(PressureInputManager.MousePosChanged) {
            // A value of -1 is accepted and leaves no settings button highlighted. Keyboard or
            // controller input is not affected, because the change only applies when the mouse has
            // moved.
            if(newSelectionIndex >= -1 && newSelectionIndex < highscoreSettingsItems.Length) {
                selectionIndex = newSelectionIndex;
            }
            updateSelection(false);
        }
    }

    private void ShowPlayerProfile() {
        Debug.Log("Show Player Profile " + ListSelectorOnID);

        // Refuses rows outside the array and rows with no username, for example rows left empty
        // after a short batch.
        if(ListSelectorOnID < 0 || ListSelectorOnID >= usernames.Length || string.IsNullOrEmpty(usernames[ListSelectorOnID])) {
            Debug.LogWarning("Tried to show a not filled highscore entry! index: " + ListSelectorOnID);
            return;
        }

        if(!GenericSingletonBehaviour<Highscore>.Instance.CanShowUserProfiles()) {
            Debug.LogWarning("This platform doesn't support showing user profiles!");
            return;
        }

        // Input stays blocked until the profile callback clears the flag.
        otherGuiOnTop = true;

        // The callback clears the input block once the profile view closes.
        GenericSingletonBehaviour<Highscore>.Instance.ShowUserProfile(usernames[ListSelectorOnID], () => { otherGuiOnTop = false; });
    }

    /// <summary>
    /// Choose selection highlight position in both modes (pageting mode and list mode),
    /// highlights the selected element
    /// </summary>
    /// <param name="noAnim"></param>
    private void updateSelection(bool noAnim = false) {
        if(IsInListMode == true) {
            //Listmode changes the element the ListSelector is covering

            Vector2 targetposition = ranks[ListSelectorOnID].GetComponent<RectTransform>().localPosition;
            // Only the Y position follows the row. X is fixed so the selector stays in line with
            // the list.
            targetposition.x = -45;
            // Any running tween is stopped first so quick presses do not stack movements.
            ListSelector.transform.DOKill();
            if(noAnim == false) {
                ListSelector.GetComponent<RectTransform>().DOLocalMoveY(targetposition.y, 0.8f, true).SetEase(Ease.OutElastic, 0.1f);
            } else {
                ListSelector.GetComponent<RectTransform>().localPosition = targetposition;
            }
        } else {
            //Pagemode changes the Highlight width depending on its size. Looks like a PUMP of btn

            for(int i = 0; i < highscoreSettingsItems.Length; i++) {
                highscoreSettingsItems[i].selector.DOKill();
                if(i == selectionIndex) {
                    highscoreSettingsItems[i].selector.gameObject.SetActive(true);
                    // The button is set to a squashed scale and then eased back to 1, which gives
                    // a short pulse.
                    highscoreSettingsItems[selectionIndex].selector.localScale = new Vector3(0.9f, 1.1f, 1.0f);
                    highscoreSettingsItems[selectionIndex].selector.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
                } else {
                    highscoreSettingsItems[i].selector.gameObject.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// Method for changing the selected game mode
    /// </summary>
    /// <param name="requestNewData"></param>
    private void updateGamemode(bool requestNewData = true) {
        // This indexes gameModes by the enum value, so the enum order must match Campaign,
        // Freeplay, EndlessMode.
        highscoreSettingsItems[(int)HighscoreButtonItem.BtnGamemode].buttonText.text = gameModes[(int)gameMode];

        if(isActiveAndEnabled) {
            if(requestNewData && GenericSingletonBehaviour<Highscore>.Instance.AgeRatingSuccessful) {
                requestHighscoreData();
            }
        }
    }

    /// <summary>
    /// Change difficulty settings
    /// </summary>
    /// <param name="requestNewData"></param>
    private void updateDifficulty(bool requestNewData = true) {
        highscoreSettingsItems[(int)HighscoreButtonItem.BtnDifficulty].buttonText.text = difficultyLevels[difficulty];

        if(isActiveAndEnabled) {
            if(requestNewData && GenericSingletonBehaviour<Highscore>.Instance.AgeRatingSuccessful) {
                requestHighscoreData();
            }
        }
    }

    /// <summary>
    /// Change coop settings
    /// </summary>
    /// <param name="requestNewData"></param>
    private void updateCoop(bool requestNewData = true) {
        highscoreSettingsItems[(int)HighscoreButtonItem.BtnCoop].buttonText.text = coopModes[coop == false ? 0 : 1];

        if(isActiveAndEnabled) {
            if(requestNewData && GenericSingletonBehaviour<Highscore>.Instance.AgeRatingSuccessful) {
                requestHighscoreData();
            }
        }
    }

    /// <summary>
    /// Change View Mode (top, player global, friends)
    /// </summary>
    /// <param name="newMode"></param>
    private void updateViewmode(HighscoreRetrievalMode? newMode = null) {
        if(newMode != null) {
            highscoreDisplayMode = (HighscoreRetrievalMode)newMode;
        }

        // This indexes viewModes by the enum value, so the enum order must match Top, Player and
        // Friends.
        highscoreSettingsItems[(int)HighscoreButtonItem.BtnView].buttonText.text = viewModes[(int)highscoreDisplayMode];

    }

    /// <summary>
    /// Change level on which highscores are queried
    /// </summary>
    /// <param name="requestNewData"></param>
    private void updateLevel(bool requestNewData = true) {
        // The label shows levelNumber + 1, so internal level 0 is shown as map 1.
        highscoreSettingsItems[(int)HighscoreButtonItem.BtnMap].buttonText.text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.PreLevel_MapLevel) + " " + (levelNumber + 1);

        if(isActiveAndEnabled) {
            if(requestNewData && GenericSingletonBehaviour<Highscore>.Instance.AgeRatingSuccessful) {
                requestHighscoreData();
            }
        }
    }

   

    /// <summary>
    /// Update page selector representation:
    /// Color gradient on the left and right side of the btn text (in the middle of the highscore menu)
    /// Used for representing available pages either to the left or the right
    /// </summary>
    private void updatePageSelector() {
        if(canScrollRanksDown) {
            PageSelectorNextBtn.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        } else {
            PageSelectorNextBtn.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        }

        if(canScrollRanksUp) {
            PageSelectorPrevBtn.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        } else {
            PageSelectorPrevBtn.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        }
    }

    #region Button Reactions

    /// <summary>
    /// Toggle difficulty level
    /// Begins with 0
    /// Calls updateDifficulty() (Visual update)
    /// </summary>
    public void nextDifficulty() {
        // Difficulty wraps within 0..2, for example 2 goes to 0.
        difficulty = (difficulty + 1) % DIFFICULTY_LEVELS;
        updateDifficulty();
    }

    /// <summary>
    /// Toggle difficulty level (backwards)
    /// Sets to DIfficulty_Level-1
    /// Calls updateDifficulty() (Visual update)
    /// </summary>
    public void previousDifficulty() {
        difficulty = (difficulty - 1);
        if(difficulty < 0) {
            difficulty = DIFFICULTY_LEVELS - 1;
        }
        updateDifficulty();
    }

    /// <summary>
    /// Toggle coop mode
    /// Calls updateCoop() (Visual update)
    /// </summary>
    public void toggleCoop() {
        coop = !coop;

        updateCoop();
    }

    /// <summary>
    /// Set level for highscores
    /// </summary>
    public void previousLevel() {
        levelNumber--;
        if(levelNumber < 0) {
            // Going back from level 0 wraps to the last level, 32.
            levelNumber = MAP_LEVELS - 1;
        }
        updateLevel();
    }

    /// <summary>
    /// Set level for highscores
    /// </summary>
    public void nextLevel() {
        // Levels wrap within 0..32, for example 32 goes to 0.
        levelNumber = (levelNumber + 1) % MAP_LEVELS;
        updateLevel();
    }

    /// <summary>
    /// Change game mode settings
    /// </summary>
    public void nextGameMode() {
        // This wrap assumes EndlessMode is the last enum value and Campaign is the first.
        if(gameMode == GameMode.EndlessMode) {
            gameMode = GameMode.Campaign;
        } else {
            gameMode++;
        }

        hideButtonsForMode(gameMode);

        updateGamemode();
    }

    /// <summary>
    /// Change game mode settings
    /// </summary>
    public void prevGameMode() {
        if(gameMode == GameMode.Campaign) {
            gameMode = GameMode.EndlessMode;
        } else {
            gameMode--;
        }

        hideButtonsForMode(gameMode);

        updateGamemode();
    }

    private void hideButtonsForMode(GameMode mode) {
        // The map button is shown only in Freeplay, because only Freeplay queries are made per
        // level.
        switch(mode) {
            case GameMode.Campaign:
                //Enable Difficulty / Coop, disable Level
                highscoreSettingsItems[(int)HighscoreButtonItem.BtnDifficulty].item.SetActive(true);
                highscoreSettingsItems[(int)HighscoreButtonItem.BtnCoop].item.SetActive(true);
                highscoreSettingsItems[(int)HighscoreButtonItem.BtnMap].item.SetActive(false);
                break;
            case GameMode.EndlessMode:
                //Disable Difficulty / Level
                highscoreSettingsItems[(int)HighscoreButtonItem.BtnDifficulty].item.SetActive(false);
                highscoreSettingsItems[(int)HighscoreButtonItem.BtnCoop].item.SetActive(true);
                highscoreSettingsItems[(int)HighscoreButtonItem.BtnMap].item.SetActive(false);
                break;
            case GameMode.Freeplay:
                //enable all
                highscoreSettingsItems[(int)HighscoreButtonItem.BtnDifficulty].item.SetActive(true);
                highscoreSettingsItems[(int)HighscoreButtonItem.BtnCoop].item.SetActive(true);
                highscoreSettingsItems[(int)HighscoreButtonItem.BtnMap].item.SetActive(true);
                break;
        }
    }
    #endregion

    #region Button Mapping

    /// <summary>
    /// Hardware button input evaluation (right)
    /// </summary>
    public void scrollRight() {
        if(scrollCooldown <= 0) {
            switch(selectionIndex) {
                case 0:
                    //on gamemode
                    nextGameMode();
                    break;
                case 1:
                    //on view mode
                    switchHighscoreDisplayMode(1);
                    break;
                case 2:
                    //on coop
                    toggleCoop();
                    break;
                case 3:
                    //on difficulty
                    nextDifficulty();
                    break;
                case 4:
                    //on map
                    nextLevel();
                    break;
                // Index 5 is the page button. Moving right goes forward one page only when the
                // last reply showed that more entries exist.
                case 5:
                    if(canScrollRanksDown) {
                        // Rows are hidden before the offset moves, so the old page is not shown
                        // under the new page number while the request is pending.
                        DisplayScores(false);
                        currentStart += entriesPerPage;

                        //if in AroundUser Mode :  give more context at Top rank
                        if(highscoreDisplayMode == HighscoreRetrievalMode.AroundUser)
                            updateViewmode(HighscoreRetrievalMode.Global);

                        //request new highscore data
                        if(isActiveAndEnabled && GenericSingletonBehaviour<Highscore>.Instance.AgeRatingSuccessful) {
                            requestHighscoreData();
                        }
                    }

                    break;
            }
            scrollCooldown = SCROLL_COOLDOWN;
        }
    }

    /// <summary>
    /// Hardware button input evaluation (left)
    /// </summary>
    public void scrollLeft() {
        if(scrollCooldown <= 0) {
            switch(selectionIndex) {
                case 0:
                    //on gamemode
                    prevGameMode();
                    break;
                case 1:
                    //on view mode
                    switchHighscoreDisplayMode(-1);
                    break;
                case 2:
                    //on coop
                    toggleCoop();
                    break;
                case 3:
                    //on difficulty
                    previousDifficulty();
                    break;
                case 4:
                    //on map
                    previousLevel();
                    break;
                case 5:
                    if(canScrollRanksUp) {
                        DisplayScores(false);
                        // The Max keeps the offset from going below 0 when the current page starts
                        // at a rank lower than one page's length.
                        currentStart = Mathf.Max(0, currentStart - entriesPerPage);

                        //if in AroundUser Mode :  give more context at Top rank
                        if(highscoreDisplayMode == HighscoreRetrievalMode.AroundUser)
                            updateViewmode(HighscoreRetrievalMode.Global);

                        //request new highscore data
                        if(isActiveAndEnabled && GenericSingletonBehaviour<Highscore>.Instance.AgeRatingSuccessful) {
                            requestHighscoreData();
                        }
                    }

                    break;
            }
            scrollCooldown = SCROLL_COOLDOWN;
        }
    }

    /// <summary>
    /// Display score data
    /// </summary>
    /// <param name="pShow"></param>
    private void DisplayScores(bool pShow) {
        for(int i = 0; i < ranks.Length; i++) {
            ranks[i].enabled = pShow;
            names[i].enabled = pShow;
            scores[i].enabled = pShow;
        }
    }


    /// <summary>
    /// Hardware button input evaluation (vertical up)
    /// </summary>
    public void scrollUp() {
        bool jumpedToLower = false;

        if(scrollCooldown <= 0) {
            if(IsInListMode == false) {

                // Steps through at most one full loop of the buttons and skips any that are hidden
                // or not interactable. If none qualifies, the selection ends on the button it was
                // tried last.
                for(int i = 0; i < highscoreSettingsItems.Length; i++) { // try out all settingsbuttons, to find a free one
                    selectionIndex--;

                    if(selectionIndex < 0) {
                        selectionIndex = highscoreSettingsItems.Length - 1;
                    }

                    if(highscoreSettingsItems[selectionIndex].item.activeSelf == true && highscoreSettingsItems[selectionIndex].canvasgroup.interactable == true) {
                        break;
                    }



                }
            } else {
                if(ListSelectorOnID > 0) {
                    ListSelectorOnID--;
                } else {
                    jumpedToLower = true;
                    // Wrapping from the top row to the last filled row jumps straight there with
                    // no animation, so the selector does not sweep across the whole list.
                    ListSelectorOnID = Mathf.Max(0, entriesActuallyInList - 1);
                }
            }
            updateSelection(jumpedToLower);
            scrollCooldown = SCROLL_COOLDOWN;
        }
        
    }

    /// <summary>
    /// Hardware button input evaluation (vertical down)
    /// </summary>
    public void scrollDown() {
        bool jumpedToHigher = false;

        if(scrollCooldown <= 0) {
            if(IsInListMode == false) {
                for(int i = 0; i < highscoreSettingsItems.Length; i++) { // try out all settingsbuttons, to find a free one
                    selectionIndex++;

                    if(selectionIndex >= highscoreSettingsItems.Length) {
                        selectionIndex = 0;
                    }

                    if(highscoreSettingsItems[selectionIndex].item.activeSelf == true && highscoreSettingsItems[selectionIndex].canvasgroup.interactable == true) {
                        break;
                    }



                }
            } else {
                if(ListSelectorOnID < (entriesActuallyInList - 1)) {
                    ListSelectorOnID++;
                } else {
                    jumpedToHigher = true;
                    // Wrapping from the last filled row back to the first also skips the
                    // animation.
                    ListSelectorOnID = 0;
                }
            }
            updateSelection(jumpedToHigher);
            scrollCooldown = SCROLL_COOLDOWN;
        }
    }
    #endregion

    /** \add hideHidescore() (Setting HighscoreGUI inactive) */

    /// <summary>
    /// Hide Highscore
    /// </summary>
    public void hideHidescore() {

        // Listeners are told before the object is disabled, so they run while this menu is still
        // active.
        if(OnHighscoreClosed != null)
            OnHighscoreClosed.Invoke();

        gameObject.SetActive(false);
        if(MenuSoundPlayer.instance != null) {
            MenuSoundPlayer.instance.PlayBack();
        }
    }

    /// <summary>
    /// Update highscore gui and request new data based on 
    /// the new display mode
    /// </summary>
    /// <param name="offset"></param>
    public void switchHighscoreDisplayMode(int offset) {
        int m = (int)highscoreDisplayMode;
        m += offset;

        // View modes wrap in the range 0..2, to match the three labels in viewModes.
        if(m < 0)
            m = 2;

        if(m > 2)
            m = 0;

        highscoreDisplayMode = (HighscoreRetrievalMode)m;

        updateViewmode();
        // Changing the view always starts again at offset 0. AroundUser replaces this with its own
        // window in requestHighscoreData.
        currentStart = 0;
        if(isActiveAndEnabled && GenericSingletonBehaviour<Highscore>.Instance.AgeRatingSuccessful) {
            requestHighscoreData();
        }
    }

    /** \add requestHighscoreData() (Start a highscore query based on the settings represented by the GUI) */

    /// <summary>
    /// Request highscore data from the highscore service
    /// </summary>
    public void requestHighscoreData() {
        Debug.Log("RequestHighscore called");

        // Item 5 is the page button. Its number is hidden and a loading text is shown until
        // displayHighscoreData sets the number again.
        highscoreSettingsItems[5].buttonText.gameObject.SetActive(false);
        LoadingPageText.gameObject.SetActive(true);

        #region VALIDITY CHECK

        if(gameMode == GameMode.Freeplay && levelNumber == -1) {
            Debug.LogWarning("Cannot request highscore data for level number '-1'");
            return;
        }

        //init var
        int end = currentStart + entriesPerPage;

        //if AroundUser Mode :  display the entries around the user
        if(highscoreDisplayMode == HighscoreRetrievalMode.AroundUser) {
            // AroundUser uses a window centred on the player instead of the stored page offset.
            // With 10 rows this gives start -5 and end 5, then 6 after the extra entry is added.
            // currentStart is overwritten here and only fixed again once a reply arrives.
            currentStart = Mathf.FloorToInt(-(entriesPerPage / 2.0f));
            end = Mathf.FloorToInt(entriesPerPage / 2.0f);
        }

        // HIDE ERROR
        if(loadingError != null) {
            loadingError.SetActive(false);
        }

        // SHOW LOADING MESSAGE
        if(loading != null) {
            loading.SetActive(true);
        }

        // The query asks for one entry more than a page holds. With 10 rows and a start of 11 it
        // asks up to 22, and an 11th returned entry is what sets canScrollRanksDown.
        end += 1;//request one more entry than a page shows, to know whether there is a next page; it is cropped out again in highscoreReceived

        //generate id to get a new lastRequestID
        lastRequestID++; //Request ID equals lastRequestID, so we can later check on receiving if this is the current request
        // The ID is copied into a local so each callback keeps the value from when its request was
        // sent, not the field's value when the reply arrives.
        int tempLastRequestId = lastRequestID;

        // HIDE RANKS
        DisplayScores(false);
        Debug.Log("Requesting highscore data. requestID " + lastRequestID + " start " + currentStart + " end " + end + " difficulty: " + difficulty + " coop " + coop + " gamemode: " + gameMode + " highscoreDisplayMode: " + highscoreDisplayMode);

        #endregion

        #region GET DATA FROM DB

        switch(gameMode) {
            case GameMode.EndlessMode:
                GenericSingletonBehaviour<Highscore>.Instance.GetHighscoreEndlessMode(highscoreDisplayMode, coop, currentStart, end, delegate(HighscoreRetrievalData retrievalData) {
                    highscoreReceived(retrievalData, tempLastRequestId);
                });
                break;
            case GameMode.Freeplay:
                GenericSingletonBehaviour<Highscore>.Instance.GetLevelHighscore(highscoreDisplayMode, levelNumber, difficulty, coop, currentStart, end, delegate(HighscoreRetrievalData retrievalData) {
                    highscoreReceived(retrievalData, tempLastRequestId);
                });
                break;
            case GameMode.Campaign:
                GenericSingletonBehaviour<Highscore>.Instance.GetCampaignHighscore(highscoreDisplayMode, difficulty, coop, currentStart, end, delegate(HighscoreRetrievalData retrievalData) {
                    highscoreReceived(retrievalData, tempLastRequestId);
                });
                break;
        }
        #endregion
    }

    /// <summary>
    /// Evaluate highscore query results
    /// </summary>
    /// <param name="highscoreRetreivalData"></param>
    /// <param name="requestID"></param>
    private void highscoreReceived(HighscoreRetrievalData highscoreRetreivalData, int requestID)
    {
        Debug.Log("Received highscore data (requestID " + requestID + ")");

        // Each request captures its own ID, so a reply for an older request compares unequal here
        // and is dropped. Without this check a slow earlier reply could overwrite the page for the
        // settings the player picked later.
        if(requestID != lastRequestID) {
            Debug.Log("there seems to be a newer highscore retrieval request in the pipeline. ignoring this one...");
            return;
        }

        Debug.Log("highscoreReceived. Number of entries: " + highscoreRetreivalData.NumberOfEntriesInBatch);

        // handle no element case (loose connection, etc)
        if(highscoreRetreivalData.NumberOfEntriesInBatch == 0) {
            //we can't "scroll somewhere" we just have to wait for highscores to show up again (which hopefully will happen at some point):
            canScrollRanksDown = false;
            canScrollRanksUp = false;
            updatePageSelector();

            if(loadingError != null) {
                loadingError.SetActive(true);
            }

            displayHighscoreData(new HighscoreEntry[] { });
        }

        // if we are in aroundUser mode the page starts at the rank of the first received entry
        if(highscoreDisplayMode == HighscoreRetrievalMode.AroundUser && highscoreRetreivalData.Entries != null && highscoreRetreivalData.Entries.Length > 0) {
            // In AroundUser mode the page offset is reset to the rank of the first returned entry,
            // so later paging and the page number continue from real ranks instead of the negative
            // window.
            currentStart = highscoreRetreivalData.Entries[0].Rank;
        }

        // crop to entriesPerPage ranks
        HighscoreEntry[] entries = new HighscoreEntry[Mathf.Min(highscoreRetreivalData.NumberOfEntriesInBatch, entriesPerPage)];
        for(int i = 0; i < entries.Length; ++i) {
            entries[i] = highscoreRetreivalData.Entries[i];
        }

        // if there are more entries than this page can show, give the go ahead to scroll to the next page
        canScrollRanksDown = (highscoreRetreivalData.NumberOfEntriesInBatch > entriesPerPage);

        // only past the first rank can we scroll back up
        canScrollRanksUp = (currentStart > 1);

        // update the page selector arrows
        updatePageSelector();

        // HIDE THE LOADING SIGN
        if(loading != null) {
            loading.SetActive(false);
        }

        //display the available highscore data
        displayHighscoreData(entries);
    }

    /// <summary>
    /// Insert captured score data into UI
    /// </summary>
    /// <param name="entries"></param>
    private void displayHighscoreData(HighscoreEntry[] entries)
    {
        Debug.Log("Highscore display mode: " + highscoreDisplayMode + " number of entries " + entries.Length);
        // The list selector's wrap-around in scrollUp and scrollDown uses this count, so it can
        // only land on rows that were actually filled.
        entriesActuallyInList = entries.Length;

        if(ranks == null)
        {
            Debug.LogWarning("Highscore ranks == null! Can't display data.");
        }

        if(ranks == null)
        {
            return;
        }

        // calculate page number
        int pageNumber = Mathf.Max(1, Mathf.CeilToInt((currentStart - 1) / (float)entriesPerPage) + 1);

        //Update UI to correct page, remove loading indicator
        highscoreSettingsItems[5].buttonText.gameObject.SetActive(true);
        LoadingPageText.gameObject.SetActive(false);


        highscoreSettingsItems[5].buttonText.text = pageNumber.ToString();


        for (int i = 0; i < ranks.Length; i++)
        {
            // didn't receive enough entries, so hide the rest of them
            if(entries.Length > i) {
                ranks[i].enabled = true;
                names[i].enabled = true;
                scores[i].enabled = true;

                ranks[i].text = entries[i].Rank.ToString();

                // truncate player name to 22 characters
                names[i].text = entries[i].Name.Truncate(22, true);

                // usernames is kept in step with the row index, so ListSelectorOnID can pick the
                // profile to open.
                usernames[i] = entries[i].Username;

                scores[i].text = entries[i].Score;
            } else {
                ranks[i].enabled = false;
                names[i].enabled = false;
                // Hidden rows clear their username so ShowPlayerProfile turns down a row that is
                // still selected but now empty.
                usernames[i] = string.Empty;
                scores[i].enabled = false;
            }
        }
    }

    //BEGIN MENU SETTINGS DATA CONTAINER
    /// <summary>
    /// Generalized to any ui item
    /// used in the Highscore background grid
    /// </summary>
    [System.Serializable]
    public struct HighscoreSettingsButton
    {
        /// <summary>
        /// item is shown or hidden per game mode, and the vertical selection skips it while it is
        /// hidden.
        /// </summary>
        public GameObject item;  //Any graphical btn/indicator element, which should disappear, depending on the gamemode
        public Text buttonText; //The displayed text on the Btn element
        public RectTransform selector; //the element, which highlights the currently selected button
        public CanvasGroup canvasgroup; //setting transparency and interactability of a btn item
    }
}
