// "MainMenu": the main menu with its selector, the mode selection, the profile slots, the free-play / endless
// player selection, the settings and highscore panel spawners, the credits and the quit prompt.
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class MainMenuScene
{
    /// <summary>
    /// Parallel to sMenuPointTexts: entry i names the menu point that shows text i, so both must
    /// keep the same length and order.
    /// </summary>
    public static readonly string[] MenuPointNames = { "01_Continue", "02_NewGame", "03_Settings", "04_Credits", "05_Highscores", "06_Exit" };
    private static readonly StringIdentifier[] sMenuPointTexts =
    {
        StringIdentifier.MainMenu_Continue, StringIdentifier.MainMenu_NewGame, StringIdentifier.Options_Options,
        StringIdentifier.Credits_Credits, StringIdentifier.MainMenu_Highscore, StringIdentifier.MainMenu_Quit
    };

    public static void Build()
    {
        // Rewired's input module makes UI navigation come from Rewired players rather than from
        // Unity's own input.
        GameObject events = UiKit.Root("EventSystem", typeof(EventSystem), typeof(RewiredStandaloneInputModule));
        GameObject camera = UiKit.Root("Main Camera", typeof(Camera));
        // The tag lets Camera.main find this camera.
        camera.tag = "MainCamera";

        // Makes the input manager when the menu is the first scene; the loading screen's scene is loaded when needed.
        GameObject boot = UiKit.Root("RewiredBootstrapper");
        RewiredBootstrapper bootstrapper = boot.AddComponent<RewiredBootstrapper>();
        bootstrapper.RewiredInputManagerPrefab = ManagerPrefabs.MakeRewiredInputManager();
        bootstrapper.BuildDate = ManagerPrefabs.BuildDate();
        bootstrapper.PreloadPreloaderScene = false;

        GameObject sounds = MakeMenuSounds();
        GameObject music = MakeMusic();

        GameObject canvas = UiKit.Root("MainMenuCanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasMonitor));
        Transform t = canvas.transform;
        MainMenuInput input = canvas.AddComponent<MainMenuInput>();
        input.Active = true;
        // Labels are made empty; their LocalizedText supplies the text for its id.
        input.TitleText = Localized(UiKit.Label("Title", t, ""), StringIdentifier.MainMenu_Title).GetComponent<LocalizedText>();

        // The menu column and its selector.
        GameObject panel = UiKit.Rect("MainMenuPanel", t, typeof(CanvasGroup), typeof(AudioSource), typeof(Animator));
        input.MainMenuPanel = panel.GetComponent<CanvasGroup>();
        MainMenu menu = panel.AddComponent<MainMenu>();
        input.mainMenu = menu;
        menu.Selection = UiKit.Picture("Selection", panel.transform).rectTransform;
        menu.MenuPoints = new RectTransform[MenuPointNames.Length];
        for (int i = 0; i < MenuPointNames.Length; i++)
        {
            Text point = Localized(UiKit.Label(MenuPointNames[i], panel.transform, ""), sMenuPointTexts[i]).GetComponent<Text>();
            // Points sit 60 apart with the second at 141: 201, 141, 81, 21, -39 and -99 for i from
            // 0 to 5.
            point.rectTransform.anchoredPosition = new Vector2(0, 141 - 60 * (i - 1));
            menu.MenuPoints[i] = point.rectTransform;
        }
        Image logo = UiKit.Picture("LogoSmall", t);
        logo.gameObject.AddComponent<MainMenu_LogoSmall>().CanvasToMonitor = canvas.GetComponent<CanvasMonitor>();
        MainMenuGFX gfx = panel.AddComponent<MainMenuGFX>();
        gfx.myAnim = panel.GetComponent<Animator>();
        gfx.LogoSmall = logo.gameObject;

        // Mode selection, profile slots and the free-play / endless player selection.
        SubMenu modes = MakeModeSelection(t, input);
        input.GamemodeSelectionUI = modes;
        PlayerProfileGUI profiles = MakeProfiles(t, modes);
        FreeplayEndlessPlayerSelection players = MakePlayerSelection(t, modes, profiles);
        GameModeSelection modeSelection = modes.GetComponent<GameModeSelection>();
        modeSelection.CampaignUI = profiles;
        modeSelection.FreeplayEndlessUI = players;

        // Settings and highscores are spawned from their prefabs.
        SettingsPanelSpawner settings = UiKit.Rect("SettingsPanelSpawner", t).AddComponent<SettingsPanelSpawner>();
        settings.SettingsPanelPrefab_PC = MenuPrefabs.MakeSettingsPanel().GetComponent<RectTransform>();
        settings.MainMenuObject = input;
        settings.StartPanelInactive = true;
        HighscorePanelSpawner highscores = UiKit.Rect("HighscorePanelSpawner", t).AddComponent<HighscorePanelSpawner>();
        highscores.HighscorePrefab = HighscorePrefabs.MakeHighscorePanel().GetComponent<RectTransform>();
        highscores.MainMenuObject = input;

        // Player two's join / leave prompt of the player panels.
        GameObject joinInfo = UiKit.Rect("JoinInfo", t);
        JoinInfo join = joinInfo.AddComponent<JoinInfo>();
        join.JoinText = PromptText("JoinText", joinInfo.transform, StringIdentifier.UI_PressToJoinKeyboardOrGamepad);
        join.LeaveText = PromptText("LeaveText", joinInfo.transform, StringIdentifier.MainMenu_PressToLeave);
        join.ConnectControllerText = PromptText("ConnectControllerText", joinInfo.transform, StringIdentifier.UI_PressToJoinGamepad);

        input.CreditsUI = MakeCredits(t, input);
        GameObject yes;
        input.QuitPrompt = MakeQuitPrompt(t, input, out yes);
        // The quit prompt's Yes button is what the EventSystem selects first.
        events.GetComponent<EventSystem>().firstSelectedGameObject = yes;

        // Switched on only after every field above is set; Unity runs Awake and OnEnable when an
        // object becomes active.
        events.SetActive(true);
        camera.SetActive(true);
        boot.SetActive(true);
        sounds.SetActive(true);
        music.SetActive(true);
        canvas.SetActive(true);
    }

    /// <summary>
    /// Returns the component it was given, so further calls can be chained on it.
    /// </summary>
    private static T Localized<T>(T text, StringIdentifier id) where T : Component
    {
        text.gameObject.AddComponent<LocalizedText>().stringIDEnum = id;
        return text;
    }

    /// <summary>
    /// A localized TextMeshPro prompt under parent, left inactive.
    /// </summary>
    private static LocalizedText PromptText(string name, Transform parent, StringIdentifier id)
    {
        GameObject go = Localized(UiKit.Rect(name, parent).AddComponent<TMPro.TextMeshProUGUI>(), id).gameObject;
        go.SetActive(false);
        return go.GetComponent<LocalizedText>();
    }

    private static GameObject MakeMenuSounds()
    {
        GameObject root = UiKit.Root("MenuSoundPlayer");
        MenuSoundPlayer sounds = root.AddComponent<MenuSoundPlayer>();
        // Each sound gets its own child source on the FX group with a 0.2 s blank clip, silent
        // until played.
        AudioSource Source(string name)
        {
            AudioSource source = new GameObject(name).AddComponent<AudioSource>();
            source.transform.SetParent(root.transform, false);
            source.playOnAwake = false;
            source.outputAudioMixerGroup = UiKit.Group("FX");
            source.clip = UiKit.BlankClip(name, 0.2f);
            return source;
        }
        sounds.BackSoundSource = Source("Back");
        sounds.DeleteSoundSource = Source("Delete");
        sounds.SelectionVertAudioSource = Source("SelectVertical");
        sounds.SelectionHorAudioSource = Source("SelectHorizontal");
        sounds.DingAudioSource = Source("Ding");
        sounds.ChangeSelectionVertSounds = new[] { UiKit.BlankClip("select_v", 0.2f) };
        sounds.ChangeSelectionHorSounds = new[] { UiKit.BlankClip("select_h", 0.2f) };
        return root;
    }

    private static GameObject MakeMusic()
    {
        GameObject root = UiKit.Root("MusicManager");
        // Two music sources sit on the root itself, both on the Music group.
        for (int i = 0; i < 2; i++)
        {
            AudioSource source = root.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.outputAudioMixerGroup = UiKit.Group("Music");
        }
        MusicManager music = root.AddComponent<MusicManager>();
        music.Intro = UiKit.BlankClip("menu_intro", 4f);
        music.Loops = new[] { UiKit.BlankClip("menu_loop", 8f) };
        GameObject alternative = new GameObject("CreditsMusic");
        alternative.transform.SetParent(root.transform, false);
        music.AlternativeMusic = alternative.AddComponent<AudioSource>();
        music.AlternativeMusic.playOnAwake = false;
        music.AlternativeMusic.clip = UiKit.BlankClip("credits_music", 60f);
        return root;
    }

    private static SubMenu MakeModeSelection(Transform parent, MainMenuInput input)
    {
        GameObject root = UiKit.Rect("GameModeSelection", parent, typeof(Animator));
        // The sub-menus all start hidden, as do the credits and the quit prompt below.
        root.SetActive(false);
        SubMenu sub = root.AddComponent<SubMenu>();
        sub.MainMenuObject = input;
        ProgrammableButtonsGroup group = root.AddComponent<ProgrammableButtonsGroup>();
        group.SelectionMarker = UiKit.Picture("SelectionMarker", root.transform).rectTransform;
        GameModeSelection modes = root.AddComponent<GameModeSelection>();
        ProgrammableButton Mode(string name, StringIdentifier id)
        {
            return Localized(UiKit.Label(name, root.transform, ""), id).gameObject.AddComponent<ProgrammableButton>();
        }
        modes.CampaignButton = Mode("Campaign", StringIdentifier.MainMenu_Campaign);
        modes.FreeplayButton = Mode("Freeplay", StringIdentifier.MainMenu_Freeplay);
        modes.EndlessModeButton = Mode("EndlessMode", StringIdentifier.MainMenu_EndlessMode);
        modes.BackButton = UiKit.Button("BackButton", root.transform);
        modes.StartButton = UiKit.Button("StartButton", root.transform);
        return sub;
    }

    private static AbstractSetting MakeDifficulty(Transform parent)
    {
        GameObject row = UiKit.Rect("DifficultySetting", parent);
        AbstractSetting difficulty = row.AddComponent<AbstractSetting>();
        difficulty.Display = UiKit.Label("Value", row.transform, "");
        // Settings and SettingIds are parallel: index i names a difficulty and its localized text.
        difficulty.Settings = new[] { "Easy", "Normal", "Hard" };
        difficulty.SettingIds = new[] { StringIdentifier.MainMenu_DifficultyEasy, StringIdentifier.MainMenu_DifficultyNormal, StringIdentifier.MainMenu_DifficultyHard };
        return difficulty;
    }

    // Player one's and two's device icons, name fields and the player-two join prompts.
    private static void MakePlayerSlots(Transform parent, out GameObject[] keyboard, out GameObject[] gamepad, out Text[] names,
        out GameObject join, out GameObject leave, out GameObject ready, out GameObject info)
    {
        // Index 0 is player one and index 1 player two, in all three arrays.
        keyboard = new GameObject[2];
        gamepad = new GameObject[2];
        names = new Text[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject slot = UiKit.Rect("Player" + (i + 1), parent);
            keyboard[i] = UiKit.Picture("KeyboardIcon", slot.transform).gameObject;
            gamepad[i] = UiKit.Picture("GamepadIcon", slot.transform).gameObject;
            names[i] = UiKit.Label("Name", slot.transform, "Player " + (i + 1));
        }
        // The join and leave texts sit under info, so its CanvasGroup fades both together.
        info = UiKit.Rect("P2JoinLeaveInfo", parent, typeof(CanvasGroup));
        join = Localized(UiKit.Label("P2JoinText", info.transform, ""), StringIdentifier.UI_PressToJoinKeyboardOrGamepad).gameObject;
        leave = Localized(UiKit.Label("P2LeaveText", info.transform, ""), StringIdentifier.MainMenu_PressToLeave).gameObject;
        leave.SetActive(false);
        // Ready sits under parent, outside info, so fading info's CanvasGroup leaves it visible;
        // leave and ready start hidden, join starts shown.
        ready = Localized(UiKit.Label("P2ReadyText", parent, ""), StringIdentifier.MainMenu_PlayerTwoReady).gameObject;
        ready.SetActive(false);
    }

    private static PlayerProfileGUI MakeProfiles(Transform parent, SubMenu modes)
    {
        GameObject root = UiKit.Rect("PlayerProfileGUI", parent, typeof(CanvasGroup), typeof(Animator));
        root.SetActive(false);
        PlayerProfileGUI gui = root.AddComponent<PlayerProfileGUI>();
        gui.gamemodeSelectionMenu = modes;
        gui.Selection = UiKit.Picture("Selection", root.transform).rectTransform;
        // Input waits for the selector's move, so one push on the stick moves one slot.
        gui.LockDelay = gui.SelectionAnimationTime;

        gui.ProfilePanel = UiKit.Rect("ProfilePanel", root.transform);
        gui.Profiles = new RectTransform[5];
        gui.DeleteButtons = new RectTransform[5];
        for (int i = 0; i < 5; i++)
        {
            // The slots stay beside ProfilePanel, which the delete prompt and the player panel hide before they read a slot's label.
            GameObject slot = UiKit.Rect("Profile" + i, root.transform);
            // Five slots 80 apart going down: Profile0 at 0, Profile4 at -320. Profiles and
            // DeleteButtons share the slot index.
            slot.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -80 * i);
            UiKit.Label("Label", slot.transform, "");
            gui.Profiles[i] = slot.GetComponent<RectTransform>();
            gui.DeleteButtons[i] = UiKit.Button("DeleteButton", slot.transform).GetComponent<RectTransform>();
        }
        gui.DeleteButtonImageDeactivated = UiKit.Picture("DeleteKeyDeactivated", gui.ProfilePanel.transform).gameObject;

        gui.PlayerPanel = UiKit.Rect("PlayerPanel", root.transform);
        gui.PlayerPanel.SetActive(false);
        Transform p = gui.PlayerPanel.transform;
        gui.SelectedSaveGameNameBG = UiKit.Picture("SelectedSaveGameNameBG", p).gameObject;
        gui.SelectedSaveGameName = UiKit.Label("SelectedSaveGameName", gui.SelectedSaveGameNameBG.transform, "");
        MakePlayerSlots(p, out gui.KeyboardIcons, out gui.GamepadIcons, out gui.PlayerTextFields,
            out gui.P2JoinText, out gui.P2LeaveText, out gui.P2ReadyText, out gui.P2JoinLeaveInfo);
        // The parent of player two's keyboard icon is the "Player2" slot made by MakePlayerSlots;
        // it starts hidden.
        gui.PlayerTwoSlot = gui.KeyboardIcons[1].transform.parent.gameObject;
        gui.PlayerTwoSlot.SetActive(false);
        gui.DifficultySetting = MakeDifficulty(p);
        gui.DifficultySetting.OnSwitch.AddListener(gui.SetDifficulty);
        gui.DifficultyText = gui.DifficultySetting.Display;
        GameObject joinInfo = UiKit.Rect("MenueJoinInfo", p);
        joinInfo.SetActive(false);
        MenueJoinInfo menueJoin = joinInfo.AddComponent<MenueJoinInfo>();
        menueJoin.JoinText = PromptText("JoinText", joinInfo.transform, StringIdentifier.UI_PressToJoinKeyboardOrGamepad);
        menueJoin.LeaveText = PromptText("LeaveText", joinInfo.transform, StringIdentifier.MainMenu_PressToLeave);
        // Active again before the method returns, so it shows whenever PlayerPanel does; its two
        // prompts stay hidden.
        joinInfo.SetActive(true);

        gui.DeletePanel = UiKit.Rect("DeletePanel", root.transform);
        gui.DeletePanel.SetActive(false);
        Localized(UiKit.Label("Question", gui.DeletePanel.transform, ""), StringIdentifier.MainMenu_ConfirmDeleteProfile);
        gui.DeletePanelProfileLabel = UiKit.Label("ProfileLabel", gui.DeletePanel.transform, "");
        return gui;
    }

    private static FreeplayEndlessPlayerSelection MakePlayerSelection(Transform parent, SubMenu modes, PlayerProfileGUI profiles)
    {
        GameObject root = UiKit.Rect("FreeplayEndlessPlayerSelection", parent);
        root.SetActive(false);
        FreeplayEndlessPlayerSelection selection = root.AddComponent<FreeplayEndlessPlayerSelection>();
        selection.gamemodeSelectionMenu = modes;
        MakePlayerSlots(root.transform, out selection.KeyboardIcons, out selection.GamepadIcons, out selection.PlayerTextFields,
            out selection.P2JoinText, out selection.P2LeaveText, out selection.P2ReadyText, out selection.P2JoinLeaveInfo);
        selection.DifficultySetting = MakeDifficulty(root.transform);
        // The chosen difficulty goes to the free-play profile, as on the profile slots.
        selection.DifficultySetting.OnSwitch.AddListener(profiles.SetDifficulty);
        // Up steps to the next setting, Down to the previous one.
        selection.DifficultySettingUp = UiKit.Button("DifficultyUp", selection.DifficultySetting.transform);
        selection.DifficultySettingUp.onClick.AddListener(selection.DifficultySetting.NextSetting);
        selection.DifficultySettingDown = UiKit.Button("DifficultyDown", selection.DifficultySetting.transform);
        selection.DifficultySettingDown.onClick.AddListener(selection.DifficultySetting.PreviousSetting);
        selection.ModeIcon = UiKit.Picture("ModeIcon", root.transform);
        // ModeIcon1 is the free-play icon, ModeIcon2 the endless one.
        selection.ModeIcon1 = UiKit.BlankSprite("mode_freeplay");
        selection.ModeIcon2 = UiKit.BlankSprite("mode_endless");
        return selection;
    }

    private static SubMenu MakeCredits(Transform parent, MainMenuInput input)
    {
        GameObject root = UiKit.Rect("CreditsUI", parent);
        root.SetActive(false);
        SubMenu sub = root.AddComponent<SubMenu>();
        sub.MainMenuObject = input;
        CreditRoll roll = MakeCreditRoll(root.transform);
        roll.Sequence = root.AddComponent<AudioSource>();
        return sub;
    }

    /// <summary>
    /// The rolling credits text: scrolls its height plus a screen in ScrollDuration, then closes its parent's SubMenu.
    /// </summary>
    public static CreditRoll MakeCreditRoll(Transform parent)
    {
        GameObject content = UiKit.Rect("CreditRoll", parent);
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 3000);
        Localized(UiKit.Label("ThanksForPlaying", content.transform, ""), StringIdentifier.Credits_ThanksForPlaying);
        Localized(UiKit.Label("AGameBy", content.transform, ""), StringIdentifier.Credits_AGameBy);
        CreditRoll roll = content.AddComponent<CreditRoll>();
        roll.ScrollDuration = 20f;
        roll.MusicMixer = UiKit.Group("Music");
        roll.FXMixer = UiKit.Group("FX");
        return roll;
    }

    private static SubMenu MakeQuitPrompt(Transform parent, MainMenuInput input, out GameObject yes)
    {
        GameObject root = UiKit.Rect("QuitPrompt", parent);
        root.SetActive(false);
        SubMenu sub = root.AddComponent<SubMenu>();
        sub.MainMenuObject = input;
        Localized(UiKit.Label("Question", root.transform, ""), StringIdentifier.MainMenu_Quit);
        Button yesButton = UiKit.Button("Yes", root.transform);
        // Yes quits through the menu input; No only closes this prompt's sub-menu.
        yesButton.onClick.AddListener(input.QuitGame);
        Button noButton = UiKit.Button("No", root.transform);
        noButton.onClick.AddListener(sub.CancelMenu);
        // Handed out so Build can make Yes the first selected object.
        yes = yesButton.gameObject;
        return sub;
    }
}
