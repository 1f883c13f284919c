using System;
using System.IO;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The path from the start to a level: intro video, start screen, main menu, modes, profiles, settings, credits, loading screen.
    public class MenuTests
    {
        private static string Fresh()
        {
            // The settings and the Steam start as a new run finds them.
            string dir = SavesFixture.FreshEngine(typeof(SettingsData), typeof(SteamManager));
            EngineDriver.RegisterScenes(Scenes.All);
            return dir;
        }

        private static bool RunUntil(Func<bool> done, float seconds = 10f)
        {
            for (int i = 0; i < seconds * 60 && !done(); i++)
            {
                U3D.Threading.Tasks.Task.WaitForWorkers();
                EngineDriver.RunFrame();
            }
            return done();
        }

        private static void Wait(float seconds)
        {
            RunUntil(() => false, seconds);
        }

        private static string Scene()
        {
            return SceneManager.GetActiveScene().name;
        }

        private static void Press(string action, int player = 0)
        {
            ReInputDriver.PressAction(action, player);
            EngineDriver.RunFrame();
            // A frame without the press, so the next press is a new one.
            EngineDriver.RunFrame();
        }

        // Pushes a menu stick for one frame, then lets the selection settle.
        private static void Stick(string axis, float value)
        {
            ReInputDriver.SetActionAxis(axis, value);
            EngineDriver.RunFrame();
            ReInputDriver.SetActionAxis(axis, 0f);
            Wait(0.4f);
        }

        private static bool Shown(string name)
        {
            GameObject go = GameObject.Find(name);
            return go != null && go.activeInHierarchy;
        }

        // The main menu as the start screen leaves it: its scene loaded with the input manager in place.
        private static MainMenuInput OpenMainMenu()
        {
            if (!KeyTipManager.hasInstance)
            {
                UnityEngine.Object.Instantiate(ManagerPrefabs.MakeLocalizationManager());
                UnityEngine.Object.Instantiate(ManagerPrefabs.MakeKeyTipManager());
            }
            SceneManager.LoadScene("MainMenu");
            Assert.True(RunUntil(() => Scene() == "MainMenu" && MainMenuInput.instance != null));
            Wait(0.5f);
            return MainMenuInput.instance;
        }

        private static string CurrentPoint(MainMenuInput menu)
        {
            return menu.mainMenu.CurrentMenuPoint;
        }

        [Fact]
        public void LaunchPlaysTheVideoThenTheStartScreenThenTheMainMenu()
        {
            string dir = Fresh();
            EngineDriver.LoadFirstScene();
            Assert.True(RunUntil(() => Scene() == "vidcarrot" && PlatformPC.VideoPlayer.IsPlaying));
            Assert.True(Shown("VideoScreen"));

            // Submit skips the two-second video after its half-second guard.
            Wait(0.6f);
            Press("Submit");
            EngineDriver.RunFrame();
            Assert.False(PlatformPC.VideoPlayer.IsPlaying);
            Assert.True(RunUntil(() => Scene() == "startScreen", 1f));
            Assert.True(ScenePreloader.sLoadingScreenVisible);

            // The start screen loads the settings, starts the platform, makes the managers and preloads the menu.
            Assert.True(RunUntil(() => Shown("StartText")));
            Assert.True(SettingsData.SettingsLoaded);
            Assert.True(File.Exists(Path.Combine(dir, "config.ini")));
            Assert.True(PlatformSteam.Initializer.IsInitialized);
            Assert.True(LocalizationManager.hasInstance);
            Assert.True(KeyTipManager.hasInstance);
            Assert.False(Shown("LoadingIndicator"));
            Assert.Equal("startScreen", Scene());

            // Any button: Submit also closes the loading screen.
            Press("Submit");
            Assert.True(RunUntil(() => Scene() == "MainMenu"));
            Assert.True(RunUntil(() => !ScenePreloader.sLoadingScreenVisible));
            Assert.True(Shown("MainMenuPanel"));
        }

        [Fact]
        public void MainMenuSelectorRunsEachPointAndExitQuitsAfterConfirmation()
        {
            Fresh();
            MainMenuInput menu = OpenMainMenu();
            Assert.Equal("01_Continue", CurrentPoint(menu));

            // Without a last profile Continue is greyed out and does nothing, and the selector skips it:
            // up from New Game wraps to Exit.
            Assert.Equal(0.5f, GameObject.Find("01_Continue").GetComponent<Text>().color.a);
            Press("Submit");
            Assert.True(menu.Active);
            Stick("Move Vertical Menu", -1f);
            Assert.Equal("02_NewGame", CurrentPoint(menu));
            Stick("Move Vertical Menu", 1f);
            Assert.Equal("06_Exit", CurrentPoint(menu));
            Stick("Move Vertical Menu", -1f);
            Assert.Equal("02_NewGame", CurrentPoint(menu));

            Press("Submit");
            Assert.True(Shown("GameModeSelection"));
            Assert.False(menu.Active);
            Press("Cancel");
            Assert.False(Shown("GameModeSelection"));
            Assert.True(menu.Active);

            Stick("Move Vertical Menu", -1f);
            Press("Submit");
            Assert.True(menu.SettingsUI.gameObject.activeInHierarchy);
            Press("Cancel");
            Assert.True(RunUntil(() => !menu.SettingsUI.gameObject.activeInHierarchy, 1f));

            Stick("Move Vertical Menu", -1f);
            Press("Submit");
            Assert.True(Shown("CreditRoll"));
            Press("Cancel");
            Assert.False(Shown("CreditRoll"));

            Stick("Move Vertical Menu", -1f);
            Press("Submit");
            Assert.True(menu.highscorePanel.activeInHierarchy);
            menu.highscorePanel.GetComponent<HighscoreGUI>().hideHidescore();
            Assert.True(menu.Active);

            Stick("Move Vertical Menu", -1f);
            Assert.Equal("06_Exit", CurrentPoint(menu));
            Press("Submit");
            Assert.True(Shown("QuitPrompt"));
            Assert.False(EngineDriver.QuitRequested);
            Press("Submit");
            Assert.True(GameManager.applicationQuit);
            RunUntil(() => EngineDriver.QuitRequested, 0.5f);
            Assert.True(EngineDriver.QuitRequested);
        }
    
        // New Game, then the mode selection as the main menu opens it.
        private static GameModeSelection OpenModeSelection(MainMenuInput menu)
        {
            Stick("Move Vertical Menu", -1f);
            Press("Submit");
            Wait(0.2f);
            Assert.True(Shown("GameModeSelection"));
            return menu.GamemodeSelectionUI.GetComponent<GameModeSelection>();
        }

        [Fact]
        public void ModeSelectionLocksFreeplayAndStartsFreeplayAndEndlessThroughTheLoadingScreen()
        {
            Fresh();
            MainMenuInput menu = OpenMainMenu();
            int started = 0;
            GameManager.Instance.OnGameStarted += () => started++;
            Joystick pad = ReInputDriver.ConnectJoystick("XInput Gamepad");
            GameModeSelection modes = OpenModeSelection(menu);

            // Without a rank on level 0 Freeplay is locked: the stick skips it, from Campaign to Endless.
            Assert.False(modes.FreeplayButton.Enabled);
            Stick("Move Vertical Menu", -1f);
            // Held on at the last mode, the stick leaves the marker at rest.
            ReInputDriver.SetActionAxis("Move Vertical Menu", -1f);
            Wait(0.5f);
            ReInputDriver.SetActionAxis("Move Vertical Menu", 0f);
            Assert.Equal(Vector3.one, modes.GetComponent<ProgrammableButtonsGroup>().SelectionMarker.localScale);
            Press("Submit");
            Assert.False(Shown("GameModeSelection"));
            Assert.True(Shown("FreeplayEndlessPlayerSelection"));
            Assert.Equal(GameMode.EndlessMode, GameManager.Instance.CurrentMode);

            // Player two drops in with the pad's A, and leaves with its B.
            Wait(0.6f);
            Assert.True(Shown("JoinText"));
            ReInputDriver.PressButton(pad, 6);
            ReInputDriver.ReleaseButton(pad, 6);
            EngineDriver.RunFrames(2);
            Assert.True(PressureInputManager.PlayerTwoActive);
            Assert.True(GameManager.Instance.Multiplayer);
            Assert.True(Shown("P2ReadyText"));
            Wait(0.3f);
            ReInputDriver.PressButton(pad, 7);
            ReInputDriver.ReleaseButton(pad, 7);
            EngineDriver.RunFrames(2);
            Assert.False(PressureInputManager.PlayerTwoActive);
            Assert.False(GameManager.Instance.Multiplayer);

            // Endless starts on Submit through the loading screen, which waits for Submit once loaded.
            Wait(0.3f);
            Press("Submit");
            Assert.Equal(1, started);
            Assert.True(RunUntil(() => Scene() == "endlessTrack"));
            Assert.True(ScenePreloader.sLoadingScreenVisible);
            Assert.True(RunUntil(() => Shown("Continue"), 1f));
            Press("Submit");
            Assert.True(RunUntil(() => !ScenePreloader.sLoadingScreenVisible, 1f));

            // With level 0 ranked, Freeplay opens; the stick changes the difficulty and Submit loads the hub.
            ProgressData.SetLevelStateGlobal(0, LevelCompleteRank.bronze);
            ProfileDataManager.Instance.SaveGlobalProfileData();
            U3D.Threading.Tasks.Task.WaitForWorkers();
            menu = OpenMainMenu();
            modes = OpenModeSelection(menu);
            Assert.True(modes.FreeplayButton.Enabled);
            Stick("Move Vertical Menu", -1f);
            Press("Submit");
            Assert.True(Shown("FreeplayEndlessPlayerSelection"));
            Assert.Equal(GameMode.Freeplay, GameManager.Instance.CurrentMode);
            int difficulty = ProfileDataManager.Instance.GetProfileDifficulty();
            Stick("Move Horizontal Menu", 1f);
            Assert.Equal((difficulty + 1) % 3, ProfileDataManager.Instance.GetProfileDifficulty());
            Wait(0.3f);
            Press("Submit");
            Assert.Equal(2, started);
            Assert.Equal(Bistro.BistroSubMenues.Map, Bistro.StartBistroWithSubMenueIndex);
            Assert.True(RunUntil(() => Scene() == "preLevel" && !ScenePreloader.sLoadingScreenVisible));
        }

        [Fact]
        public void ProfileSlotsCreateLoadAndDeleteAProfile()
        {
            string dir = Fresh();
            MainMenuInput menu = OpenMainMenu();
            OpenModeSelection(menu);
            Press("Submit");
            Assert.True(Shown("ProfilePanel"));
            Assert.True(RunUntil(() => GameObject.Find("Profile0").GetComponentInChildren<Text>().text == "MainMenu_NewProfile", 2f));

            // The second slot (one 0.1 s push moves one slot): a new profile, whose difficulty the stick sets; Submit saves it and starts the tutorial.
            ReInputDriver.SetActionAxis("Move Vertical Menu", -1f);
            Wait(0.1f);
            Stick("Move Vertical Menu", 0f);
            Press("Submit");
            Assert.True(Shown("PlayerPanel"));
            Assert.True(Shown("DifficultySetting"));
            Wait(0.6f);
            int difficulty = ProfileDataManager.Instance.GetProfileDifficulty();
            Stick("Move Horizontal Menu", 1f);
            Press("Submit");
            Assert.True(RunUntil(() => File.Exists(Path.Combine(dir, "SteamRemoteStorage", "slot1.sav")) || Directory.GetFiles(dir, "slot1.sav", SearchOption.AllDirectories).Length > 0, 2f));
            Assert.Equal(1, ProfileDataManager.Instance.LastPlayedProfile);
            Assert.Equal(0, GameManager.Instance.CurrentLevelIndex);
            Assert.True(RunUntil(() => Scene() == "riverbed1" && !ScenePreloader.sLoadingScreenVisible));

            // Back in the menu the slot is an existing one and Continue is offered.
            menu = OpenMainMenu();
            Assert.Equal(1f, GameObject.Find("01_Continue").GetComponent<Text>().color.a);
            OpenModeSelection(menu);
            Press("Submit");
            Assert.True(RunUntil(() => GameObject.Find("Profile1").GetComponentInChildren<Text>().text != "LoadingScene_Loading", 2f));
            Assert.Equal(ProfileDataManager.Instance.GetProfileName(1), GameObject.Find("Profile1").GetComponentInChildren<Text>().text);
            Stick("Move Vertical Menu", -1f);
            Assert.Equal((difficulty + 1) % 3, ProfileDataManager.Instance.GetProfileDifficulty());

            // Deleting asks first, naming the profile; Cancel keeps it, Submit removes the file.
            Press("Secondary Menu");
            Assert.True(Shown("DeletePanel"));
            Assert.Equal(ProfileDataManager.Instance.GetProfileName(1), GameObject.Find("ProfileLabel").GetComponent<Text>().text);
            Press("Cancel");
            Assert.False(Shown("DeletePanel"));
            Wait(0.2f);
            Press("Secondary Menu");
            Press("Submit");
            Assert.True(RunUntil(() => Directory.GetFiles(dir, "slot1.sav", SearchOption.AllDirectories).Length == 0, 2f));
            Assert.Equal(-1, ProfileDataManager.Instance.LastPlayedProfile);
            Assert.True(RunUntil(() => GameObject.Find("Profile1").GetComponentInChildren<Text>().text == "MainMenu_NewProfile", 2f));
        }
    
        // Pushes the stick down until the panel's selected row is the named one.
        private static void RowTo(SettingsPanel panel, string row)
        {
            var field = typeof(SettingsPanel).GetField("mCurrentSetting", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            for (int i = 0; i < 20 && panel.SettingGroups[0].settings[(int)field.GetValue(panel)].name != row; i++)
            {
                Stick("Move Vertical Menu", -1f);
            }
            Assert.Equal(row, panel.SettingGroups[0].settings[(int)field.GetValue(panel)].name);
        }

        private static string Config(string dir, string section, string key)
        {
            U3D.Threading.Tasks.Task.WaitForWorkers();
            INIParser ini = new INIParser();
            ini.OpenFromString(File.ReadAllText(Path.Combine(dir, "config.ini")));
            return ini.ReadValue(section, key, "");
        }

        [Fact]
        public void SettingsApplySavesToConfigAndCancelDiscardsVideoChanges()
        {
            string dir = Fresh();
            SettingsData.LoadSettings();
            Assert.True(RunUntil(() => SettingsData.SettingsLoaded));
            Assert.True(SettingsData.sCurrentSettings.FullScreen);
            MainMenuInput menu = OpenMainMenu();
            Stick("Move Vertical Menu", -1f);
            Stick("Move Vertical Menu", -1f);
            Press("Submit");
            Wait(0.3f);
            SettingsMenuInput settings = menu.SettingsUI.GetComponent<SettingsMenuInput>();
            Assert.True(settings.gameObject.activeInHierarchy);

            // Video: fullscreen off, then Apply saves it.
            SettingsPanel video = settings.MenuPanels[0].GetComponent<SettingsPanel>();
            RowTo(video, "Fullscreen");
            Stick("Move Horizontal Menu", 1f);
            Assert.False(SettingsData.sCurrentSettings.FullScreen);
            Assert.Equal("Off", settings.FullscreenSet.GetTextWrapper());
            RowTo(video, "Apply");
            Press("Submit");
            Wait(0.2f);
            Assert.Equal("False", Config(dir, "Video", "FullScreen"));
            Assert.False(Screen.fullScreen);

            // Audio and interface: master volume one step down, padding one step up, then Apply.
            Press("Right Trigger");
            SettingsPanel audio = settings.MenuPanels[1].GetComponent<SettingsPanel>();
            Assert.True(audio.gameObject.activeInHierarchy);
            // The mixer's 0 dB at the start reads as the top of the range.
            Assert.Equal(1f, settings.MasterVolSet.VolumeData, 3);
            Stick("Move Horizontal Menu", -1f);
            Assert.Equal(14f / 15f, SettingsData.sCurrentSettings.MasterVolume, 3);
            Assert.Equal(14f / 15f, settings.MasterVolSet.RampDisplay.fillAmount, 3);
            float master;
            UiKit.Mixer.GetFloat("MasterVolume", out master);
            Assert.Equal(-30f + 26f * 14f / 15f, master, 2);
            RowTo(audio, "UIPadding");
            Stick("Move Horizontal Menu", 1f);
            Assert.Equal(5f, SettingsData.sCurrentSettings.UIPadding);
            RowTo(audio, "Apply");
            Press("Submit");
            Assert.Equal(14f / 15f, float.Parse(Config(dir, "Audio", "MasterVolume"), System.Globalization.CultureInfo.InvariantCulture), 3);
            Assert.Equal("5", Config(dir, "UI", "UIPadding"));

            // Video again: fullscreen on, then Cancel restores the applied state and closes the panel.
            Press("Left Trigger");
            RowTo(video, "Fullscreen");
            Stick("Move Horizontal Menu", 1f);
            Assert.True(SettingsData.sCurrentSettings.FullScreen);
            Press("Cancel");
            Assert.True(RunUntil(() => !settings.gameObject.activeInHierarchy, 1f));
            Assert.False(SettingsData.sCurrentSettings.FullScreen);
            Assert.True(menu.Active);
        }

        [Fact]
        public void CreditsRollToTheEndAndTheCreditsSceneReturnsToTheMainMenu()
        {
            Fresh();
            MainMenuInput menu = OpenMainMenu();
            menu.CreditsFunction();
            Assert.True(Shown("CreditRoll"));
            Assert.False(menu.Active);
            RectTransform roll = GameObject.Find("CreditRoll").GetComponent<RectTransform>();
            Wait(10f);
            Assert.InRange(roll.anchoredPosition.y, 1000f, 3000f);
            Assert.True(RunUntil(() => !Shown("CreditRoll"), 15f));
            Assert.True(menu.Active);

            // After the last boss: the credits start after the fade, roll, and open the main menu at their end.
            SceneManager.LoadScene("cutscene_credits");
            EngineDriver.RunFrame();
            Assert.Equal("cutscene_credits", Scene());
            Wait(4f);
            Assert.False(Shown("Credits"));
            Wait(1f);
            Assert.True(Shown("Credits"));
            Assert.True(RunUntil(() => Scene() == "MainMenu", 25f));
        }

        [Fact]
        public void LoadingScreenShowsAPictureAndLoadsTheNextSceneByIndex()
        {
            Fresh();
            OpenMainMenu();
            ScenePreloader.LoadScene(6);
            Assert.True(RunUntil(() => ScenePreloader.sLoadingScreenVisible, 0.5f));
            Assert.Equal("preloaderScene", Scene());
            RandomLoadingScreen loading = UnityEngine.Object.FindObjectOfType<RandomLoadingScreen>();
            Assert.Contains(loading.loadingImage.sprite, loading.loadingImages);
            Assert.False(string.IsNullOrEmpty(loading.LoadingHint_TMP.text));
            Assert.True(Shown("Loading"));
            Assert.False(Shown("Hint"));

            Assert.True(RunUntil(() => Scene() == "riverbed1", 1f));
            Assert.True(RunUntil(() => !ScenePreloader.sLoadingScreenVisible, 1f));
            Assert.True(UnityEngine.Object.FindObjectOfType<ScenePreloader>() == null);
        }
    }
}
