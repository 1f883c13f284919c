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
            EngineDriver.Reset();
            string dir = Path.Combine(Path.GetTempPath(), "menus_" + Guid.NewGuid().ToString("N"));
            EngineDriver.SetDataFolder(dir);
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
    }
}
