/*
 * Runs the end-of-level results screen. Enabling the object switches controllers to menu controls,
 * stops shakes and guns, hides the HUD and fades out level audio; then PresentScore_cr fills and
 * animates the main stat rows, the per-player comparison rows and finally the menu buttons.
 * Endless runs and normal levels use separate row layouts, and endless runs ask the highscore
 * service for the player's rank, whose asynchronous reply patches the rows already drawn through
 * updatePlayerRankDisplay. Update drives a two-source scheduled music player and routes menu
 * input, and every leave or highscore action stays inert until buttonsEnabled is set at the end of
 * the presentation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.Analytics;
using System.Collections;
using DG.Tweening;
using Rewired;
using System;

public class CompleteScreen : MonoBehaviour {

    /// <summary>
    /// Placeholder shown in rank cells until a rank is known. updatePlayerRankDisplay finds it by
    /// text replacement, so a cell reading "- (1234)" becomes "7 (1234)" for rank 7; the trailing
    /// space is part of what gets matched.
    /// </summary>
    private const string NO_RANK_STRING = "- ";
    private const float popupAnimationDuration = 0.5f;
    private const float popupAnimationOvershoot = 4f;

    /// <summary>
    /// Kinds of value a main row can show. Each value's integer is used as an index into
    /// StatDescriptionIds, so the enum and that array must keep the same order.
    /// </summary>
    private enum DisplayStat
    {
        Time,
        Score,
        Enemies,
        Gold,
        Distance,
        BarnsDistance,
        Rank,
        RankScore
    }

    /// <summary>
    /// Localized label ids, one per DisplayStat in enum order, looked up as
    /// StatDescriptionIds[(int)slot].
    /// </summary>
    private StringIdentifier[] StatDescriptionIds = 
    {
        StringIdentifier.UICompleteScreen_Time,
        StringIdentifier.UICompleteScreen_Score,
        StringIdentifier.UICompleteScreen_Enemies,
        StringIdentifier.UICompleteScreen_Coins,
        StringIdentifier.UICompleteScreen_Distance,
        StringIdentifier.UICompleteScreen_BarnsDistance,
        StringIdentifier.UICompleteScreen_Rank,
        StringIdentifier.UICompleteScreen_RankScore
    };

    /// <summary>
    /// Static handle to the most recently awakened screen, assigned in Awake.
    /// </summary>
    public static CompleteScreen instance;

    public GameObject completescreenPlate;
    public GameObject highscorePlatePrefab;
    /// <summary>
    /// Runtime copy of highscorePlatePrefab, created in Awake as a child of this object. Whenever
    /// it is active in the hierarchy, Update ignores all menu input so the highscore view owns the
    /// controls.
    /// </summary>
    private GameObject highscorePlate;
    public GameObject levelCompleteText;
    public GameObject titleBackground;

    /// <summary>
    /// PrimaryDescriptions, PrimaryValues, StatSlot or StatSlotEndlessMode, and StarArrays are
    /// parallel arrays read with the same row index i, which runs up to PrimaryDescriptions.Length,
    /// so the others must be at least that long.
    /// </summary>
    [SerializeField]
    private Text[] PrimaryDescriptions;
    [SerializeField]
    private Text[] PrimaryValues;
    [SerializeField]
    private DisplayStat[] StatSlot;
    /// <summary>
    /// Row layout used instead of StatSlot when an EndlessModeManager instance exists.
    /// </summary>
    [SerializeField]
    private DisplayStat[] StatSlotEndlessMode;
    [SerializeField]
    private CompleteStarArray[] StarArrays;

    
    /// <summary>
    /// Per-player comparison texts. The second-player texts are hidden in single-player mode, and
    /// each P1 text's parent holds the whole row, whose children are scaled in together.
    /// </summary>
    [SerializeField]
    public Text AccuracyP1;
    [SerializeField]
    public Text AccuracyP2;

    [SerializeField]
    public Text DamageDealtP1;
    [SerializeField]
    public Text DamageDealtP2;

    [SerializeField]
    public Text DamageTakenP1;
    [SerializeField]
    public Text DamageTakenP2;

    [SerializeField]
    public Text PressureUsedP1;
    [SerializeField]
    public Text PressureUsedP2;

    [SerializeField]
    public Text FlyingTimeP1;
    [SerializeField]
    public Text FlyingTimeP2;

    /// <summary>
    /// Hidden together with the second-player texts in single-player mode.
    /// </summary>
    [SerializeField]
    public GameObject Gal;

    /// <summary>
    /// Pauses in seconds between presentation steps; all of them are skipped once skipAnimations is
    /// set. The first-block and button pauses wait in scaled time, the second-block pauses in real
    /// time.
    /// </summary>
    public float PAUSE_BETWEEN_LINES1 = 0.6f;
    public float PAUSE_BEFORE_LINES2 = 0.6f; 
    public float PAUSE_BETWEEN_LINES2 = 0.2f;
    public float PAUSE_BEFORE_BUTTONS = 0.1f;
    public float PAUSE_BETWEEN_BUTTONS = 0.15f;

    [HideInInspector]
    public HighscoreGUI highscoreGui;
    /// <summary>
    /// -1 means no rank has arrived yet. PresentScore_cr reads it on each row, so a rank that
    /// arrives before a row is drawn is written straight in rather than patched later.
    /// </summary>
    private int highscoreRank = -1;
    /// <summary>
    /// Starts true so rank rows show the placeholder until a highscore reply decides whether the
    /// rank is worth showing.
    /// </summary>
    private bool displayRank = true;


    /// <summary>
    /// Both delegates are stored by getPlayerRank: the first is handed the rank result, the second
    /// is passed to the highscore service and forwards to OnHighscoreReceived.
    /// </summary>
    private UnityEngine.Events.UnityAction<int, bool> getPlayerRankCallback;
    private UnityEngine.Events.UnityAction<HighscoreRetrievalData> HighscoreReceivedEventPlayerRank;
    private bool isEndlessMode;

    public RectTransform[] buttons;
    /// <summary>
    /// Stays false until PresentScore_cr finishes. showHighscore and both leave coroutines check
    /// it, so input before then only skips animations.
    /// </summary>
    private bool buttonsEnabled = false;
    
    /// <summary>
    /// Lets OnEnable redo the UI and audio shutdown on every enable but fill and animate the stats
    /// only once.
    /// </summary>
    private bool firstTimeEnabled = true;
    /// <summary>
    /// Set by the first button press in Update; every later pause in PresentScore_cr is then
    /// skipped, though rows still scale in.
    /// </summary>
    private bool skipAnimations = false;

    public AudioClip[] MusicIntro;
    public AudioClip[] MusicLoop;
    public AudioMixer levelSoundMixer;
    public AudioSource audioLines;
    public AudioSource audioButtons;

    /// <summary>
    /// Exactly two sources taken from this object; clips alternate between them so the next clip
    /// can be scheduled on the idle source while the other plays.
    /// </summary>
    private AudioSource[] musicAudioSources;
    /// <summary>
    /// Index, 0 or 1, of the source that is currently sounding; the idle one is always
    /// (currentAudioSource + 1) % 2.
    /// </summary>
    private int currentAudioSource = 0;
    /// <summary>
    /// -1 means music has not started; PresentScore_cr checks this so playback starts only once
    /// even if the coroutine runs again.
    /// </summary>
    private int playbackIntroIndex = -1;
    private int playbackLoopIndex = -1;
    /// <summary>
    /// DSP-clock time at which the next clip is scheduled with PlayScheduled, giving a gapless
    /// join.
    /// </summary>
    private double nextEventTimePlay = 0;
    /// <summary>
    /// Unscaled game time at which updateMusic advances to the next clip; a negative value disables
    /// updateMusic.
    /// </summary>
    private float nextEventTime = -1f;

    /// <summary>
    /// Mixer value saved before the fade so OnDestroy can put it back; the flag records that a
    /// saved value exists.
    /// </summary>
    private float LastInGameFxVolume;
    private bool LastInGameFxVolumeRead = false;    
    private Coroutine mFadeCR;

    public GameObject ButtonPlate;

    private CanvasGroup CanvasFader;

    /// <summary>
    /// Builds the highscore plate and hides the screen so OnEnable can fade it in. Subscribing
    /// showCompletescreen to OnHighscoreClosed is what brings the result plates back after the
    /// highscore view closes.
    /// </summary>
    private void Awake()
    {
        instance = this;
        highscorePlate = Instantiate(highscorePlatePrefab, transform.position, Quaternion.identity);
        highscorePlate.transform.parent = transform;
        // Copies the result plate's scale so both plates match on the canvas.
        highscorePlate.transform.localScale = completescreenPlate.transform.localScale;
        highscoreGui = highscorePlate.GetComponent<HighscoreGUI>();
        highscoreGui.OnHighscoreClosed += showCompletescreen;
        CanvasFader = GetComponent<CanvasGroup>();
        // Starts fully transparent; OnEnable fades the canvas group to 1 over 0.7 seconds.
        CanvasFader.alpha = 0;
    }

    /// <summary>
    /// Restores the in-game effects volume saved by FadeoutLevelSounds, but only if a value was
    /// read, so a screen that never faded leaves the mixer untouched.
    /// </summary>
    void OnDestroy()
    {
        if (levelSoundMixer != null && LastInGameFxVolumeRead)
        {
            levelSoundMixer.SetFloat("InGameFXVolume", LastInGameFxVolume);
            if (mFadeCR != null)
            {
                StopCoroutine(mFadeCR);
            }
        }
    }

    /// <summary>
    /// Lerps the InGameFXVolume mixer parameter from its current value to -80 over about one second
    /// of unscaled time, so it still runs when the game is paused. The start value is stored first
    /// for OnDestroy.
    /// </summary>
    private IEnumerator FadeoutLevelSounds()
    {
        LastInGameFxVolumeRead = true;

        float startMain;
        levelSoundMixer.GetFloat("InGameFXVolume", out startMain);
        LastInGameFxVolume = startMain;

        float endMain = -80f;

        float t = 0;
        while (t < 1)
        {
            float mainVolume = Mathf.Lerp(startMain, endMain, t);

            levelSoundMixer.SetFloat("InGameFXVolume", mainVolume);

            t += Time.unscaledDeltaTime;
            yield return null;
        }

        // The loop stops with t just under 1, so the end value is set explicitly.
        levelSoundMixer.SetFloat("InGameFXVolume", -80f);
    }
    
    /// <summary>
    /// Advances the two-source playlist once the current clip's end time passes: stop the finished
    /// source, mark the source now playing, then schedule the following clip on the other one.
    /// Example with two intros and one loop: after intro0, source 1 plays intro1 and loop0 is
    /// scheduled on source 0. After intro1, the loop index is reset to 0, source 0 becomes current
    /// and loop0 is scheduled again on source 1. From then on the two sources take turns playing
    /// loop0.
    /// </summary>
    private void updateMusic()
    {
        if (nextEventTime >= 0)
        {          
            if (Time.unscaledTime >= nextEventTime)
            {
                // The finished source is stopped before the index moves on; the next clip was
                // already scheduled on the other source.
                musicAudioSources[currentAudioSource].Stop();

                if (playbackIntroIndex > -1 && playbackIntroIndex < MusicIntro.Length)
                {
                    ++playbackIntroIndex;
                    if (playbackIntroIndex < MusicIntro.Length)
                    {
                        // The source now playing is found by comparing clips, since the clip was
                        // placed on the idle source when it was scheduled.
                        if (musicAudioSources[0].clip == MusicIntro[playbackIntroIndex])
                        {
                            currentAudioSource = 0;
                        }
                        else
                        {
                            currentAudioSource = 1;
                        }
                        nextEventTime = Time.unscaledTime + MusicIntro[playbackIntroIndex].length;
                        nextEventTimePlay = AudioSettings.dspTime + MusicIntro[playbackIntroIndex].length;

                        // Schedules either the next intro clip or, after the last intro, the first
                        // loop clip on the idle source at the DSP end time.
                        if (playbackIntroIndex + 1 < MusicIntro.Length)
                        {
                            musicAudioSources[(currentAudioSource + 1) % 2].clip = MusicIntro[playbackIntroIndex + 1];
                            musicAudioSources[(currentAudioSource + 1) % 2].PlayScheduled(nextEventTimePlay);
                        }
                        else if (MusicLoop.Length > 0)
                        {
                            musicAudioSources[(currentAudioSource + 1) % 2].clip = MusicLoop[0];
                            musicAudioSources[(currentAudioSource + 1) % 2].PlayScheduled(nextEventTimePlay);
                        }
                    }
                    else
                    {
                        // Once the intros run out, the loop index is set to its last value so the
                        // loop block below increments it and then resets it to 0.
                        playbackLoopIndex = MusicLoop.Length - 1;
                    }
                }

                if (playbackLoopIndex > -1 && playbackLoopIndex < MusicLoop.Length)
                {
                    ++playbackLoopIndex;
                    // While the intro index sits past the intro list, the loop index is reset to 0
                    // on each advance.
                    if (playbackIntroIndex >= MusicIntro.Length)
                    {
                        playbackLoopIndex = 0;
                    }

                    // Source 0 is chosen only if it holds this loop clip and was not the source
                    // just stopped; otherwise source 1 is chosen, which makes a single loop clip
                    // alternate between the two sources.
                    if (musicAudioSources[0].clip == MusicLoop[playbackLoopIndex] && currentAudioSource != 0)
                    {
                        currentAudioSource = 0;
                    }
                    else
                    {
                        currentAudioSource = 1;
                    }

                    nextEventTime = Time.unscaledTime + MusicLoop[playbackLoopIndex].length;
                    nextEventTimePlay = AudioSettings.dspTime + MusicLoop[playbackLoopIndex].length;

                    if (playbackLoopIndex + 1 < MusicLoop.Length)
                    {
                        musicAudioSources[(currentAudioSource + 1) % 2].clip = MusicLoop[playbackLoopIndex + 1];
                    }
                    else
                    {
                        // With no later loop clip, the same clip is queued again so the loop
                        // continues.
                        musicAudioSources[(currentAudioSource + 1) % 2].clip = MusicLoop[playbackLoopIndex];
                    }
                    musicAudioSources[(currentAudioSource + 1) % 2].PlayScheduled(nextEventTimePlay);
                }
                else if (playbackLoopIndex > -1)
                {
                    // A loop index past the list ends the schedule.
                    nextEventTime = -1;
                }

            }
        }
    }

    /// <summary>
    /// Starts screen music only if this object has exactly two AudioSources. Source 0 starts
    /// immediately, source 1 is scheduled at the DSP time when the first clip ends, and
    /// nextEventTime is set so updateMusic takes over from there. With no intro and no loop clips
    /// nothing plays and nextEventTime stays -1.
    /// </summary>
    void startMusicPlayback()
    {
        musicAudioSources = GetComponents<AudioSource>();
        if (musicAudioSources == null || musicAudioSources.Length != 2)
        {
            Debug.LogWarning("No complete screen music available because audio soruces are missing");
            return;
        }
        if (MusicIntro != null && MusicIntro.Length > 0)
        {
            musicAudioSources[0].clip = MusicIntro[0];
            nextEventTime = Time.unscaledTime + MusicIntro[0].length;
            nextEventTimePlay = AudioSettings.dspTime + MusicIntro[0].length;
            playbackIntroIndex = 0;
            currentAudioSource = 0;

            // With one intro clip, the first loop clip is queued behind it instead.
            if (MusicIntro.Length > 1) {
                musicAudioSources[1].clip = MusicIntro[1];
                musicAudioSources[1].PlayScheduled(nextEventTimePlay);
            }
            else if (MusicLoop.Length > 0)
            {
                musicAudioSources[1].clip = MusicLoop[0];
                musicAudioSources[1].PlayScheduled(nextEventTimePlay);
            }

            musicAudioSources[0].Play();
        }
        else if (MusicLoop != null && MusicLoop.Length > 0)
        {
            // Loop-only start: the intro index is set to 0 so the intro block in updateMusic is
            // skipped when the intro list is empty.
            musicAudioSources[0].clip = MusicLoop[0];
            nextEventTime = Time.unscaledTime + MusicLoop[0].length;
            nextEventTimePlay = AudioSettings.dspTime + MusicLoop[0].length;
            playbackIntroIndex = 0;
            playbackLoopIndex = 0;
            currentAudioSource = 0;

            if (MusicLoop.Length > 1) {
                musicAudioSources[1].clip = MusicLoop[1];
            }
            else
            {
                // A single loop clip is queued on the second source so it repeats back to back.
                musicAudioSources[1].clip = MusicLoop[0];
            }

            musicAudioSources[0].Play();
            musicAudioSources[1].PlayScheduled(nextEventTimePlay);
        }
    }

    /// <summary>
    /// Runs on every enable: switches input to menus, fades level music and effects, stops
    /// controller rumble, screen shake and both players' guns, wires the three buttons and hides
    /// HUD pieces. Everything after the firstTimeEnabled check runs only on the first enable and
    /// ends by starting the fade-in and the score presentation.
    /// </summary>
    private void OnEnable()
    {
        // Controllers are moved to the menu action set before any button handling on this screen.
        PlatformPC.InputAdapter.SetActionSetForAllControllers(PlatformPC.InputAdapterSteamController.ActionSets.MenuControls);
        if (MusicManager.instance != null) {
            MusicManager.instance.StartCoroutine(MusicManager.instance.FadeoutLevelMusic());
        }

        // The handle is kept so OnDestroy can stop the fade.
        mFadeCR = StartCoroutine(FadeoutLevelSounds());

        PressureInputManager.StopShakeController(0);
        PressureInputManager.StopShakeController(1);

        if (CameraShake.Instance != null)
            CameraShake.Instance.StopScreenshakeImmediately();

        if (PlayerInformation.playerOne != null)
        {
            IAbstractGun gun = PlayerInformation.playerOne.GetComponentInChildren<IAbstractGun>(true);
            if (gun != null)
                gun.SetShootingState(false);
        }
        if (PlayerInformation.playerTwo != null)
        {
            IAbstractGun gun = PlayerInformation.playerTwo.GetComponentInChildren<IAbstractGun>(true);
            if (gun != null)
                gun.SetShootingState(false);
        }

        KeyTipManager.SetCursorState(true, false);
        // Endless mode is detected purely by whether an EndlessModeManager instance exists; this
        // flag picks the row layout, button order and input mapping everywhere else.
        isEndlessMode = GenericSingletonBehaviour<EndlessModeManager>.hasInstance;

        if (isEndlessMode)
        {
            titleBackground.SetActive(false);
            // Buttons are wired only when exactly three exist. Endless order is highscore,
            // continue endless, play again; normal order is highscore, play again, continue. In
            // both cases button 1 shows the Cancel key tip, matching the Cancel handling in
            // Update.
            if (buttons.Length == 3)
            {
                buttons[0].GetComponentInChildren<Button>().onClick.AddListener(() =>
                {
                    showHighscore();
                });
                buttons[1].GetComponentInChildren<Button>().onClick.AddListener(() =>
                {
                    LeaveScreenContinue();
                });
                buttons[2].GetComponentInChildren<Button>().onClick.AddListener(() =>
                {
                    LeaveScreenPlayAgain();
                });
                
                buttons[0].GetComponentInChildren<Text>(true).text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.UIHighscore_Title);
                buttons[1].GetComponentInChildren<Text>(true).text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.UICompleteScreen_ContinueEndlessMode);
                buttons[2].GetComponentInChildren<Text>(true).text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.UICompleteScreen_PlayAgain);

                buttons[1].GetComponentInChildren<KeyTip>(true).KeyId = "Cancel";
            }

        }
        else if (buttons.Length == 3)
        {
            buttons[0].GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                showHighscore();
            });
            buttons[1].GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                LeaveScreenPlayAgain();
            });
            buttons[2].GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                LeaveScreenContinue();
            });
            
            buttons[0].GetComponentInChildren<Text>(true).text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.UIHighscore_Title);
            buttons[1].GetComponentInChildren<Text>(true).text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.UICompleteScreen_PlayAgain);
            buttons[2].GetComponentInChildren<Text>(true).text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StringIdentifier.UICompleteScreen_Continue);

            buttons[1].GetComponentInChildren<KeyTip>(true).KeyId = "Cancel";
        }

        if (GameMenu.Open)
        {
            GameMenuInput.instance.ToggleGameMenu(false);
        }

        GameConsole.instance.ShowScoreUI(false);
        ProgressBarGUI.instance.DisableHud();

        if (JoinInfo.Instance) {
            JoinInfo.Instance.gameObject.SetActive(false);
        }

        if (PlayerInfoGUI.playerOne != null)
        {
            PlayerInfoGUI.playerOne.gameObject.SetActive(false);
        }
        if (PlayerInfoGUI.playerTwo != null)
        {
            PlayerInfoGUI.playerTwo.gameObject.SetActive(false);
        }
        PowerupGUI.DeactivateMusicAndUIDisplay();

        // Later enables stop here, so stats are not refilled and the presentation does not
        // restart.
        if (!firstTimeEnabled) {
            return;
        }
        firstTimeEnabled = false;

        if(isEndlessMode)
        {
            // Endless runs have their end time stamped here so the time row in PresentScore_cr has
            // a value.
            LevelInfo.Instance.EndTime = Time.time;
        }

        
        // Second-player rows are hidden in single-player mode; PresentScore_cr also fills them
        // only in multi mode.
        if (PlayerSpawn.Mode == PlayerSpawn.PlayerMode.single)
        {
            AccuracyP2.gameObject.SetActive(false);
            
            DamageDealtP2.gameObject.SetActive(false);
            
            DamageTakenP2.gameObject.SetActive(false);
            
            PressureUsedP2.gameObject.SetActive(false);
            
            FlyingTimeP2.gameObject.SetActive(false);

            Gal.gameObject.SetActive(false);
        }

        // disable enemies line on these levels
        if (LevelInfo.Instance.WorldMapLevelIndex == 10 || LevelInfo.Instance.WorldMapLevelIndex == 21 || LevelInfo.Instance.WorldMapLevelIndex == 32)
        {
            // Hides the whole row, the label's parent, for any slot showing enemies, using the
            // normal-mode StatSlot layout.
            for (int i = 0; i < PrimaryDescriptions.Length; i++)
            {
                if (StatSlot[i] == DisplayStat.Enemies)
                {
                    PrimaryDescriptions[i].transform.parent.gameObject.SetActive(false);
                }
            }
        }

        // The fade and the presentation start together, so rows begin animating while the canvas
        // is still fading in.
        CanvasFader.DOFade(1, .7f);
        StartCoroutine(PresentScore_cr());
    }

    /// <summary>
    /// Advances the music every frame, then handles input only while the highscore plate is hidden.
    /// The leave coroutines do nothing until buttonsEnabled is set, so early presses only set
    /// skipAnimations.
    /// </summary>
    private void Update()
    {
        updateMusic();

        // Any button press during the presentation turns on skipping for all remaining pauses.
        if(!skipAnimations && !highscorePlate.activeInHierarchy && PressureInputManager.AnyPlayer.GetAnyButtonDown())
        {
            skipAnimations = true;
        }
        // Submit plays again in endless mode and continues otherwise; Cancel below does the
        // reverse, matching the button layouts set in OnEnable.
        if (!highscorePlate.activeInHierarchy && PressureInputManager.AnyPlayer.GetButtonDown("Submit"))
        {
            if (isEndlessMode) {
                StopCoroutine(LeaveScreenPlayAgain_CR());
                StartCoroutine(LeaveScreenPlayAgain_CR());
            } else {
                StopCoroutine(LeaveScreenContinue_CR());
                StartCoroutine(LeaveScreenContinue_CR());
            }
        }
        if (!highscorePlate.activeInHierarchy && PressureInputManager.AnyPlayer.GetButtonDown("Cancel"))
        {
            if(!isEndlessMode)
            {
                StopCoroutine(LeaveScreenPlayAgain_CR());
                StartCoroutine(LeaveScreenPlayAgain_CR());
            }
            else
            {
                StopCoroutine(LeaveScreenContinue_CR());
                StartCoroutine(LeaveScreenContinue_CR());
            }
        }
        // Primary Menu opens the highscore plate, which showHighscore also gates on
        // buttonsEnabled.
        if (!highscorePlate.activeInHierarchy && PressureInputManager.AnyPlayer.GetButtonDown("Primary Menu"))
        {
            showHighscore();
        }
    }

    /// <summary>
    /// Callback for getPlayerRank that updates rows already drawn. When the rank should be shown,
    /// it replaces the placeholder in each Rank or RankScore cell with the rank; otherwise it
    /// relabels the row as Score and shows the level score. Both fields are stored first so rows
    /// drawn later by PresentScore_cr use the same result.
    /// </summary>
    private void updatePlayerRankDisplay(int rank, bool displayRank) 
    {
        this.displayRank = displayRank;
        this.highscoreRank = rank;      
        
        for(int i = 0; i < PrimaryDescriptions.Length; i++) {
            if (isEndlessMode) {
                switch (StatSlotEndlessMode[i])
                {
                    case DisplayStat.Rank:
                    case DisplayStat.RankScore:
                        if (displayRank)
                        {
                            string text = PrimaryValues[i].text;
                            // Example: a RankScore cell "- (1234)" with rank 7 becomes "7 (1234)".
                            // If the cell was drawn after the rank arrived, it holds no
                            // placeholder and is left as is.
                            text = text.Replace(NO_RANK_STRING, rank + " ");
                            PrimaryValues[i].text = text;
                        }
                        else
                        {
                            // Falls back to the plain score row, the same substitution
                            // PresentScore_cr makes when displayRank is false.
                            PrimaryDescriptions[i].text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StatDescriptionIds[(int)DisplayStat.Score]);
                            PrimaryValues[i].text = PlayerInformation.LevelScore.ToString();
                        }
                        break;
                }
            }
            else
            {
                switch (StatSlot[i])
                {
                    case DisplayStat.Rank:
                    case DisplayStat.RankScore:
                        if (displayRank)
                        {
                            string text = PrimaryValues[i].text;
                            text = text.Replace(NO_RANK_STRING, rank + " ");
                            PrimaryValues[i].text = text;
                        }
                        else
                        {
                            PrimaryDescriptions[i].text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StatDescriptionIds[(int)DisplayStat.Score]);
                            PrimaryValues[i].text = PlayerInformation.LevelScore.ToString();
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Asks the highscore service for one entry around the current user, using the level number,
    /// difficulty and co-op flag held by highscoreGui, or the endless board in endless mode. The
    /// reply goes to OnHighscoreReceived, which passes the rank to callback.
    /// </summary>
    public void getPlayerRank(UnityEngine.Events.UnityAction<int, bool> callback) 
    {
        this.HighscoreReceivedEventPlayerRank = new UnityEngine.Events.UnityAction<HighscoreRetrievalData>(this.OnHighscoreReceived);
        this.getPlayerRankCallback = callback;

        // highscoreGui is initialised first because its level, difficulty and co-op values are the
        // query parameters.
        highscoreGui.Init();
        
        if (GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.EndlessMode)
            GenericSingletonBehaviour<Highscore>.Instance.GetHighscoreEndlessMode(HighscoreRetrievalMode.AroundUser, highscoreGui.coop, 0, 1, HighscoreReceivedEventPlayerRank);
        else
            GenericSingletonBehaviour<Highscore>.Instance.GetLevelHighscore(HighscoreRetrievalMode.AroundUser, highscoreGui.levelNumber, highscoreGui.difficulty, highscoreGui.coop, 0, 1, HighscoreReceivedEventPlayerRank);
    }

    /// <summary>
    /// Handles the single-entry reply. With no entries the callback is never called, so rank cells
    /// keep the placeholder.
    /// </summary>
    void OnHighscoreReceived(HighscoreRetrievalData highscoreRetreivalData)
    {
        if (highscoreRetreivalData.NumberOfEntriesInBatch > 0)
        {
            int score;
            // An unparsable stored score counts as 0.
            if (!int.TryParse(highscoreRetreivalData.Entries[0].Score, out score))
                score = 0;

            // The rank is shown only if this run scored above zero and at least matches the
            // returned entry's score. Example: stored "1500" with a level score of 1800 shows the
            // rank; a level score of 1200 replaces the row with plain score.
            bool displayRank = PlayerInformation.LevelScore > 0 && PlayerInformation.LevelScore >= score;
            this.getPlayerRankCallback(highscoreRetreivalData.Entries[0].Rank, displayRank);
        }
    }

    
    /// <summary>
    /// Presents the results in three stages: main rows, one per slot, each scaled in with a sound
    /// and a pause; then five per-player comparison rows; then the buttons. After a final
    /// half-second it enables the buttons and stops every coroutine on this behaviour.
    /// </summary>
    private IEnumerator PresentScore_cr()
    {
        if (!skipAnimations) {
            yield return new WaitForSeconds(0.5f);
        }

        // Music starts only once, on the first run of this coroutine.
        if (playbackIntroIndex == -1)
        {
            startMusicPlayback();
        }

        int intScore = PlayerInformation.LevelScore;
        // Elapsed level time in whole seconds, truncated; the time strings below turn 125 into
        // "2:05".
        int intTime = (int)(LevelInfo.Instance.EndTime - LevelInfo.Instance.StartTime);
        int intEnemies = PlayerInformation.TotalKillCount;
        int intGold = Mathf.RoundToInt(LevelInfo.Instance.GoldCollectedCount);

        string rankString;

        if (isEndlessMode)
        {
            // The rank request goes out first so its reply can land while rows are still being
            // drawn.
            getPlayerRank(updatePlayerRankDisplay);

            int barnsPassed = GenericSingletonBehaviour<EndlessModeManager>.Instance.mCurrentLevel;
            int distanceTravelled = (int)GenericSingletonBehaviour<EndlessModeManager>.Instance.DistanceTravelledUntilBarn;

            // Adds the world distance from 0 to the highest progress value onto the distance
            // counted up to the last barn, and only when that progress is positive.
            if (PlayerInformation.HighestProgress > 0)
                distanceTravelled += (int)Sectormap.instance.getWorldCoordinateDistanceBetweenPoints(0f, PlayerInformation.HighestProgress);
            
            string time = ((int)(intTime / 60)).ToString("0") + ":" + (intTime % 60).ToString("00");
            string score = intScore.ToString();
            string gold = intGold.ToString();
            string enemies = intEnemies.ToString();

            for (int i = 0; i < PrimaryDescriptions.Length; i++)
            {
                // Recomputed on each row so a rank that arrived during earlier pauses is written
                // straight in.
                rankString = highscoreRank != -1 ? highscoreRank.ToString() : NO_RANK_STRING;
                // Endless rows have no star ratings.
                StarArrays[i].gameObject.SetActive(false);
                PrimaryDescriptions[i].text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StatDescriptionIds[(int)StatSlotEndlessMode[i]]);
                switch (StatSlotEndlessMode[i])
                {
                    case DisplayStat.Enemies:
                        PrimaryValues[i].text = enemies;
                        break;
                    case DisplayStat.Gold:
                        PrimaryValues[i].text = gold;
                        break;
                    case DisplayStat.Score:
                        PrimaryValues[i].text = score;
                        break;
                    case DisplayStat.Time:
                        PrimaryValues[i].text = time;
                        break;
                    case DisplayStat.Distance:
                        PrimaryValues[i].text = distanceTravelled.ToString();
                        break;
                    case DisplayStat.BarnsDistance:
                        // Shows barns passed followed by the distance in parentheses, for example
                        // "3 (1250)".
                        PrimaryValues[i].text = barnsPassed + " (" + distanceTravelled + ")";
                        break;
                    case DisplayStat.Rank:
                        PrimaryValues[i].text = rankString;
                        break;
                    case DisplayStat.RankScore:
                        PrimaryValues[i].text = rankString + "(" + score + ")";
                        break;
                }
                // When the rank is not to be shown, Rank and RankScore rows become a plain Score
                // row.
                if (!displayRank)
                {
                    switch (StatSlotEndlessMode[i])
                    {
                        case DisplayStat.Rank:
                        case DisplayStat.RankScore:
                            PrimaryDescriptions[i].text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StatDescriptionIds[(int)DisplayStat.Score]);
                            PrimaryValues[i].text = PlayerInformation.LevelScore.ToString();
                            break;
                    }
                }

                // Each row starts at zero height and is scaled to 1 with an overshooting ease on
                // unscaled time, so it animates even while the game is paused.
                PrimaryValues[i].transform.parent.localScale = new Vector2(0.8f, 0);
                PrimaryValues[i].transform.parent.DOScale(1, 0.5f).SetEase(Ease.OutBack, 4).SetUpdate(true);
                if (!skipAnimations) {
                    playAudioVaryPitch(audioLines);
                    yield return new WaitForSeconds(PAUSE_BETWEEN_LINES1);
                }
            }

            // Reports the endless result to Unity Analytics; score is sent as the formatted
            // string.
            Analytics.CustomEvent("complete-endless", new System.Collections.Generic.Dictionary<string, object>
            {
                { "barnsPassed", barnsPassed },
                { "distanceTravelled", distanceTravelled },
                { "time", intTime },
                { "enemies", intEnemies },
                { "gold", intGold },
                { "score", score }
            });
        }
        else
        {
            int distanceTravelled = (int)LevelInfo.Instance.DistanceTravelled;

            string time = ((int)(intTime / 60)).ToString("0") + ":" + (intTime % 60).ToString("00");
            string score = intScore.ToString();
            // Normal levels show collected versus total, for example "12/20" for gold and "34/40"
            // for enemies.
            string gold = intGold.ToString() + "/" + ((int)LevelInfo.Instance.LevelGoldTotal).ToString();
            string enemies = intEnemies.ToString() + "/" + LevelInfo.Instance.EnemyCountFromSpawns.ToString();

            for (int i = 0; i < PrimaryDescriptions.Length; i++)
            {
                rankString = highscoreRank != -1 ? highscoreRank.ToString() : NO_RANK_STRING;
                PrimaryDescriptions[i].text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StatDescriptionIds[(int)StatSlot[i]]);

                // Stars are shown by default and hidden below for distance and plain rank rows;
                // rows without a star case keep a star count of 0.
                StarArrays[i].gameObject.SetActive(true);
                int stars = 0;
                switch (StatSlot[i])
                {
                    case DisplayStat.Enemies:
                        PrimaryValues[i].text = enemies;
                        stars = LevelInfo.Instance.GetEnemyStars(intEnemies);
                        break;
                    case DisplayStat.Gold:
                        PrimaryValues[i].text = gold;
                        stars = LevelInfo.Instance.GetCoinStars(intGold);
                        break;
                    case DisplayStat.Score:
                        PrimaryValues[i].text = score;
                        stars = LevelInfo.Instance.GetScoreStars(intScore);
                        break;
                    case DisplayStat.Time:
                        PrimaryValues[i].text = time;
                        stars = LevelInfo.Instance.GetTimeStars(intTime);
                        break;
                    case DisplayStat.Distance:
                    case DisplayStat.BarnsDistance:
                        PrimaryValues[i].text = distanceTravelled.ToString();
                        StarArrays[i].gameObject.SetActive(false);
                        break;
                    case DisplayStat.Rank:
                        PrimaryValues[i].text = rankString;
                        StarArrays[i].gameObject.SetActive(false);
                        break;
                    case DisplayStat.RankScore:
                        PrimaryValues[i].text = rankString + "(" + score + ")";
                        stars = LevelInfo.Instance.GetScoreStars(intScore);
                        break;
                }
                if (!displayRank)
                {
                    switch(StatSlot[i])
                    {
                        case DisplayStat.Rank:
                        case DisplayStat.RankScore:
                            PrimaryDescriptions[i].text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(StatDescriptionIds[(int)DisplayStat.Score]);
                            PrimaryValues[i].text = PlayerInformation.LevelScore.ToString();
                            break;
                    }
                }

                PrimaryValues[i].transform.parent.localScale = new Vector2(0.8f, 0);
                PrimaryValues[i].transform.parent.DOScale(1, 0.5f).SetEase(Ease.OutBack, 4).SetUpdate(true);

                if (!skipAnimations) {
                    playAudioVaryPitch(audioLines);
                    yield return new WaitForSeconds(PAUSE_BETWEEN_LINES1);
                }

                // Stars are started after the row's pause, so they appear once the row has
                // settled; this call is not gated on skipAnimations.
                StartCoroutine(StarArrays[i].ShowStars_cr(stars));
            }
            
            PlayerShopData shopdata = GenericSingletonBehaviour<ProfileDataManager>.Instance.GetShopData(0);

            // The event name depends on whether the current game mode differs from GameMode's
            // default value.
            Analytics.CustomEvent (GenericSingletonBehaviour<GameManager>.Instance.CurrentMode != default(GameMode) ? "complete-freeplay" : "complete" , new System.Collections.Generic.Dictionary<string, object>
            {
                { "time", intTime },
                { "enemies", intEnemies },
                { "gold", intGold },
                { "score", score },
                { "coop", GenericSingletonBehaviour<GameManager>.Instance.Multiplayer },
                { "level", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name }
            });
        }

        if (!skipAnimations) {
            yield return new WaitForSeconds(PAUSE_BEFORE_LINES2);
        }

        // Accuracy is computed from player one's bullets fired and bullets that hit.
        int bulletsShot = LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerOne, false);
        int bulletsHit = LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerOne, true);
        int accuracyP1 = 0;
        int accuracyP2 = 0;
        if (bulletsShot > 0)
        {
            // Integer percentage, truncated: 37 hits from 120 shots gives 3700 / 120 = 30, shown
            // as "30 % (37/120)". With no shots the cell shows "-" and the value stays 0 for the
            // comparison.
            accuracyP1 = (bulletsHit * 100) / bulletsShot;
            AccuracyP1.text = accuracyP1 + " % (" + bulletsHit + "/" + bulletsShot + ")";
        }
        else
        {
            AccuracyP1.text = "-";
        }
        
        if (PlayerSpawn.Mode == PlayerSpawn.PlayerMode.multi)
        {
            bulletsShot = LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerTwo, false);
            bulletsHit = LevelInfo.Instance.GetBulletCount(Damageable.DamageType.playerTwo, true);
            accuracyP2 = 0;
            if (bulletsShot > 0)
            {
                accuracyP2 = (bulletsHit * 100) / bulletsShot;
                AccuracyP2.text = accuracyP2 + " % (" + bulletsHit + "/" + bulletsShot + ")";
            }
            else
            {
                AccuracyP2.text = "-";
            }
            // In multiplayer the higher value is bolded; a tie bolds neither. The same rule is
            // used for damage dealt, damage taken, pressure used and flying time.
            if(accuracyP2 > accuracyP1)
            {
                AccuracyP2.fontStyle = FontStyle.Bold;
            }
            else if(accuracyP1 > accuracyP2)
            {
                AccuracyP1.fontStyle = FontStyle.Bold;
            }
        }


        // Scales in every child of the row's parent, the label and both player cells, so hidden P2
        // cells stay hidden but still get the tween.
        for (int i = 0; i < AccuracyP1.transform.parent.childCount; i++)
        {
            AccuracyP1.transform.parent.GetChild(i).DOScale(1, 0.5f).SetEase(Ease.OutBack, 4).SetUpdate(true);
        }
        if (!skipAnimations) {
            playAudioVaryPitch(audioLines);
            yield return new WaitForSecondsRealtime(PAUSE_BETWEEN_LINES2);
        }
        


        
        // Damage and pressure values are truncated to whole numbers for display, while the bold
        // comparison uses the unrounded values.
        DamageDealtP1.text = ((int)LevelInfo.Instance.DamageDealtP1).ToString();
        if (PlayerSpawn.Mode == PlayerSpawn.PlayerMode.multi)
        {
            DamageDealtP2.text = ((int)LevelInfo.Instance.DamageDealtP2).ToString();
            if(LevelInfo.Instance.DamageDealtP2 > LevelInfo.Instance.DamageDealtP1)
            {
                DamageDealtP2.fontStyle = FontStyle.Bold;
            }
            else if(LevelInfo.Instance.DamageDealtP1 > LevelInfo.Instance.DamageDealtP2)
            {
                DamageDealtP1.fontStyle = FontStyle.Bold;
            }
        }
        for (int i = 0; i < DamageDealtP1.transform.parent.childCount; i++)
        {
            DamageDealtP1.transform.parent.GetChild(i).DOScale(1, 0.5f).SetEase(Ease.OutBack, 4).SetUpdate(true);
        }
        if (!skipAnimations) {
            playAudioVaryPitch(audioLines);
            yield return new WaitForSecondsRealtime(PAUSE_BETWEEN_LINES2);
        }


        DamageTakenP1.text = ((int)LevelInfo.Instance.DamageTakenP1).ToString();
        if (PlayerSpawn.Mode == PlayerSpawn.PlayerMode.multi)
        {
            DamageTakenP2.text = ((int)LevelInfo.Instance.DamageTakenP2).ToString();
            if (LevelInfo.Instance.DamageTakenP2 > LevelInfo.Instance.DamageTakenP1)
            {
                DamageTakenP2.fontStyle = FontStyle.Bold;
            }
            else if (LevelInfo.Instance.DamageTakenP1 > LevelInfo.Instance.DamageTakenP2)
            {
                DamageTakenP1.fontStyle = FontStyle.Bold;
            }
        }
        for (int i = 0; i < DamageTakenP1.transform.parent.childCount; i++)
        {
            DamageTakenP1.transform.parent.GetChild(i).DOScale(1, 0.5f).SetEase(Ease.OutBack, 4).SetUpdate(true);
        }
        if (!skipAnimations) {
            playAudioVaryPitch(audioLines);
            yield return new WaitForSecondsRealtime(PAUSE_BETWEEN_LINES2);
        }


        PressureUsedP1.text = ((int)LevelInfo.Instance.PressureUsedP1).ToString();
        if (PlayerSpawn.Mode == PlayerSpawn.PlayerMode.multi)
        {
            PressureUsedP2.text = ((int)LevelInfo.Instance.PressureUsedP2).ToString();
            if (LevelInfo.Instance.PressureUsedP2 > LevelInfo.Instance.PressureUsedP1)
            {
                PressureUsedP2.fontStyle = FontStyle.Bold;
            }
            else if (LevelInfo.Instance.PressureUsedP1 > LevelInfo.Instance.PressureUsedP2)
            {
                PressureUsedP1.fontStyle = FontStyle.Bold;
            }
        }
        for (int i = 0; i < PressureUsedP1.transform.parent.childCount; i++)
        {
            PressureUsedP1.transform.parent.GetChild(i).DOScale(1, 0.5f).SetEase(Ease.OutBack, 4).SetUpdate(true);
        }
        if (!skipAnimations) {
            playAudioVaryPitch(audioLines);
            yield return new WaitForSecondsRealtime(PAUSE_BETWEEN_LINES2);
        }


        // Flying time keeps two decimals, for example 12.5 shows as "12.50".
        FlyingTimeP1.text = LevelInfo.Instance.AirtimeP1.ToString("F2");
        if (PlayerSpawn.Mode == PlayerSpawn.PlayerMode.multi)
        {
            FlyingTimeP2.text = LevelInfo.Instance.AirtimeP2.ToString("F2");
            if (LevelInfo.Instance.AirtimeP2 > LevelInfo.Instance.AirtimeP1)
            {
                FlyingTimeP2.fontStyle = FontStyle.Bold;
            }
            else if (LevelInfo.Instance.AirtimeP1 > LevelInfo.Instance.AirtimeP2)
            {
                FlyingTimeP1.fontStyle = FontStyle.Bold;
            }
        }
        for (int i = 0; i < FlyingTimeP1.transform.parent.childCount; i++)
        {
            FlyingTimeP1.transform.parent.GetChild(i).DOScale(1, 0.5f).SetEase(Ease.OutBack, 4).SetUpdate(true);
        }
        if (!skipAnimations) {
            playAudioVaryPitch(audioLines);
            yield return new WaitForSecondsRealtime(PAUSE_BETWEEN_LINES2);
        }


        if (!skipAnimations) {
            yield return new WaitForSeconds(PAUSE_BEFORE_BUTTONS);
        }

        // Buttons appear one by one, each with a pause and a sound unless skipping.
        if (buttons != null)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                if (!skipAnimations)
                {
                    yield return new WaitForSeconds(PAUSE_BETWEEN_BUTTONS);
                    playAudioVaryPitch(audioButtons);
                }
                buttons[i].DOScale(1, 0.5f).SetEase(Ease.OutBack, 2.5f).SetUpdate(true);
            }
        }
        // This final wait runs even when skipping, so the last button tween has time to finish
        // before input is accepted.
        yield return new WaitForSeconds(0.5f);
        buttonsEnabled = true;

        // Stops every coroutine started on this behaviour, including this one, a fade still in
        // progress and any star animations still running.
        StopAllCoroutines();
    }

    /// <summary>
    /// Plays the given source if one is assigned; its pitch is set from Random.Range(1F, 1F) on
    /// every call.
    /// </summary>
    private void playAudioVaryPitch(AudioSource audioSource)
    {
        if (audioSource != null)
        {
            audioSource.pitch = UnityEngine.Random.Range(1F, 1F);
            audioSource.Play();
        }
    }

    /// <summary>
    /// Button entry point for leaving forward; the coroutine does nothing until buttonsEnabled is
    /// set.
    /// </summary>
    public void LeaveScreenContinue()
    {
        StartCoroutine(LeaveScreenContinue_CR());
    }

    /// <summary>
    /// Plays the menu sound, waits half a real-time second so it can be heard, then loads the next
    /// scene: the main menu in endless mode, otherwise the pre-level scene.
    /// </summary>
    private IEnumerator LeaveScreenContinue_CR()
    {
        if (buttonsEnabled)
        {
            if (MenuSoundPlayer.instance != null)
            {
                MenuSoundPlayer.instance.PlayDing();
            }
            yield return new WaitForSecondsRealtime(0.5f);
            // In Freeplay the bistro is told to open on its map sub-menu when it next starts.
            if (GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.Freeplay)
            {
             
                Bistro.StartBistroWithSubMenueIndex = Bistro.BistroSubMenues.Map;
            }
            if (isEndlessMode) {
                ScenePreloader.LoadScene("MainMenu");
            } else {
                ScenePreloader.LoadScene("preLevel"); 
            }

        }
        yield return null;
    }

    public void LeaveScreenPlayAgain()
    {
        StartCoroutine(LeaveScreenPlayAgain_CR());
    }

    /// <summary>
    /// Plays the menu sound, waits half a real-time second, then reloads the active scene to replay
    /// the level; it does nothing before buttonsEnabled is set.
    /// </summary>
    private IEnumerator LeaveScreenPlayAgain_CR()
    {
        if (buttonsEnabled)
        {
            if (MenuSoundPlayer.instance != null)
            {
                MenuSoundPlayer.instance.PlayDing();
            }
            yield return new WaitForSecondsRealtime(0.5f);
            ScenePreloader.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
        yield return null;
    }
    
    /// <summary>
    /// Swaps the result and button plates for the highscore plate. While that plate is active,
    /// Update ignores input until HighscoreGUI raises OnHighscoreClosed, which calls
    /// showCompletescreen.
    /// </summary>
    public void showHighscore()
    {
        if (buttonsEnabled)
        {
            if (MenuSoundPlayer.instance != null)
            {
                MenuSoundPlayer.instance.PlayDing();
            }
            ButtonPlate.SetActive(false);
            completescreenPlate.SetActive(false);
            highscorePlate.SetActive(true);
            levelCompleteText.SetActive(false);
        }
    }

    /// <summary>
    /// Restores the result view; it is called through the OnHighscoreClosed subscription made in
    /// Awake and does not check buttonsEnabled.
    /// </summary>
    public void showCompletescreen()
    {
        completescreenPlate.SetActive(true);
        ButtonPlate.SetActive(true);
        highscorePlate.SetActive(false);
        levelCompleteText.SetActive(true);
    }
}
