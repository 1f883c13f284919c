using System;
using System.IO;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Task = U3D.Threading.Tasks.Task;

namespace Game.Tests
{
    // Playing the first level, "riverbed1", as the host builds it, with a new profile on normal.
    public class LevelTests
    {
        private static string sDir;

        // A new run with a fresh profile in slot 0, then the level loaded and a few frames run.
        internal static void StartLevel(int difficulty = 1, bool afterTutorial = false)
        {
            Highscore highscore = StartGame();
            ProfileDataManager manager = ProfileDataManager.Instance;
            manager.SelectProfile(0);
            manager.CreateProfileIfEmpty(0);
            manager.SetProfileDifficulty(difficulty);
            if (afterTutorial)
            {
                // The next level on the world map is level 1.
                ProgressData.SetLevelState(1, LevelCompleteRank.current);
            }
            GameManager.Instance.CurrentMode = GameMode.Campaign;
            GameManager.Instance.CurrentLevelIndex = 0;
            SavesFixture.RunUntil(() => highscore.AllChecksDone);

            SceneManager.LoadScene("riverbed1");
            EngineDriver.RunFrames(5);
        }

        // What the start screen and the main menu leave running: the platform, the string
        // table, the highscores (returned) and the profile slots loaded.
        internal static Highscore StartGame()
        {
            Task.WaitForWorkers();
            Steamworks.SteamAPI.Shutdown();
            sDir = InputRig.NewDataFolder();
            InputRig.Boot(sDir);
            EngineDriver.RegisterScenes(Scenes.All);
            SettingsData.LoadSettings();
            new GameObject("SteamManager").AddComponent<SteamManager>().InitializeSteam();
            InputRig.Localization(Languages.en);
            Highscore highscore = Highscore.Instance;
            SavesFixture.LoadSlots();
            return highscore;
        }

        private static PlayerInformation Player { get { return PlayerInformation.playerOne; } }

        // Puts the player's buggy at a point of the track, at rest, and lets the physics step see it.
        private static void PlaceAt(Vector3 position)
        {
            Player.transform.position = position;
            Rigidbody body = Player.GetComponent<Rigidbody>();
            body.velocity = Vector3.zero;
            EngineDriver.RunFrames(2);
        }

        // One step down the pause menu, as the menu stick does.
        private static void MenuDown()
        {
            Assert.True(GameMenuInput.instance.gameMenu.MoveSelectorDown());
            EngineDriver.RunSeconds(0.5f);
        }

        private static Vector3 OnTrack(float z)
        {
            return new Vector3(0, 1, z);
        }

        // Drives through the end checkpoint and waits for the complete screen's buttons.
        private static CompleteScreen FinishLevel()
        {
            PlaceAt(OnTrack(Riverbed1Scene.StartZ));
            EngineDriver.RunSeconds(2);
            PlaceAt(OnTrack(Riverbed1Scene.EndZ));
            EngineDriver.RunSeconds(4);
            CompleteScreen screen = CompleteScreen.instance;
            Assert.True(screen.gameObject.activeInHierarchy);
            // Any button skips the presentation; the buttons take input after the last half second.
            ReInputDriver.PressAction("Shoot");
            EngineDriver.RunSeconds(2);
            return screen;
        }

        [Fact]
        public void LevelStartSpawnsThePlayerAndTheHudShowsItsState()
        {
            StartLevel();

            Assert.True(GameManager.Instance.IsInGame);
            LevelInfo info = LevelInfo.Instance;
            Assert.Equal(LevelInfo.DifficultySetting.normal, info.Difficulty);
            Assert.Equal(40f, info.LevelPressureFromCheckpoints.Value);
            Assert.Equal(60f * (2 - 0.94f), info.TimeRating.fourStars, 3);
            Assert.NotNull(Player);
            Assert.Equal(10f, Player.transform.position.z, 1);

            PlayerInfoGUI hud = PlayerInfoGUI.playerOne;
            Assert.True(hud.IsVisible());
            Assert.Equal(((int)Player.Gold).ToString(), hud.GoldText.text);
            float fullHealthMask = hud.HealthFillMask.offsetMax.y;

            // A rear slot item, equipped as the spawn equips a bought one, shows its cooldown.
            GameObject boost = Weapons.Database().RearSlot[(int)RearSlotItemManager.Slots.EngineBoost].LevelPrefabs[0];
            Player.GetComponent<VehicleControler>().EquipWeapon(boost, "RearMount", (int)RearSlotItemManager.Slots.EngineBoost, 1);
            EngineDriver.RunFrames(2);
            ICooldown cooldown = hud.AttachmentCooldown[1];
            Assert.NotNull(cooldown);
            Assert.Equal(1f - cooldown.Cooldown(), hud.AttachmentFill[1].fillAmount, 3);
            Damageable health = Player.GetComponent<Damageable>();
            float before = health.Health;
            health.Damage(30, Damageable.DamageType.enemy);
            EngineDriver.RunFrames(2);
            Assert.True(health.Health < before);
            Assert.Equal("-" + (int)(before - health.Health), hud.HitText.text);
            // The health bar's mask cuts the lost health off the fill.
            Assert.Equal(fullHealthMask - hud.PixelsPerHealthUnit * (before - health.Health), hud.HealthFillMask.offsetMax.y, 2);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void HoldingAccelerateDrivesTheBuggyOnItsWheelsToTheEndCheckpoint()
        {
            StartLevel();
            Rigidbody body = Player.GetComponent<Rigidbody>();
            EngineDriver.RunSeconds(2);
            // At rest the wheels carry the buggy above the ground.
            float restY = Player.transform.position.y;
            Assert.InRange(restY, 0f, 1f);
            Assert.InRange(body.velocity.magnitude, 0f, 0.1f);

            ReInputDriver.HoldAction("Accelerate");
            EngineDriver.RunSeconds(4);
            Assert.True(Player.transform.forward.z > 0.99f);
            Assert.True(body.velocity.z > 10f);
            Assert.InRange(Player.transform.position.y, restY - 0.2f, restY + 0.2f);

            // Braking slows it down.
            float fast = body.velocity.z;
            ReInputDriver.ReleaseAction("Accelerate");
            ReInputDriver.HoldAction("Brake");
            EngineDriver.RunSeconds(1);
            Assert.True(body.velocity.z < fast - 5f);
            ReInputDriver.ReleaseAction("Brake");

            // On to the end without falling off.
            ReInputDriver.HoldAction("Accelerate");
            float lowest = restY;
            for (int i = 0; i < 60 * 40 && !PlayerInformation.FinishedTrack; i++)
            {
                EngineDriver.RunFrame();
                lowest = Mathf.Min(lowest, Player.transform.position.y);
            }
            Assert.True(PlayerInformation.FinishedTrack);
            Assert.True(lowest > restY - 0.3f);
            EngineDriver.RunSeconds(4);
            Assert.True(CompleteScreen.instance.gameObject.activeInHierarchy);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void SectorMapMapsTrackCoordinatesAndTheProgressFollowsThePlayer()
        {
            StartLevel();
            Sectormap map = Sectormap.instance;

            // Across 0..1 from the left edge (-x), along 0..1 from the start (z = 0).
            Vector2 coord = map.WorldToSectormap(new Vector3(5, 0, 100));
            Assert.Equal(0.75f, coord.x, 3);
            Assert.Equal(0.25f, coord.y, 3);
            Vector3 back = map.SectormapToWorld(coord);
            Assert.Equal(5f, back.x, 2);
            Assert.Equal(100f, back.z, 2);
            Assert.Equal(new Vector2(-1, -1), map.WorldToSectormap(new Vector3(0, 0, -50)));

            PlaceAt(OnTrack(200));
            Assert.Equal(0.5f, PlayerInformation.AveragePlayerFrontBack, 2);
            Assert.Equal(0.5f, PlayerInformation.HighestProgress, 2);
            Assert.Same(Player, PlayerInformation.GetFrontmostPlayer());
            Assert.Same(Player, PlayerInformation.GetBackmostPlayer());

            // The bar runs from the start checkpoint (0) to the end checkpoint (its width).
            ProgressBarGUI bar = ProgressBarGUI.instance;
            float expected = (200 - Riverbed1Scene.StartZ) / (Riverbed1Scene.EndZ - Riverbed1Scene.StartZ) * 500;
            Assert.Equal(expected, bar.PlayerIndicator.anchoredPosition.x, 0);
            // The end flag is not raised before the end is reached; the first checkpoint's flag (a
            // quarter along), passed in one jump, is.
            Assert.False(bar.CheckpointFlags[4].gameObject.activeSelf);
            Assert.Contains(bar.CheckpointFlags, flag => flag.gameObject.activeSelf && Mathf.Approximately(flag.anchoredPosition.x, 125f));

            // Passing the enemy spawn's progress sends its enemy in from behind: half a screen length
            // (25 m) behind the spawn point (z 150).
            AIBase enemy = UnityEngine.Object.FindObjectOfType<AIBase>();
            Assert.NotNull(enemy);
            Assert.Equal(125f, enemy.transform.position.z, 0);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void SectorMapDistanceAlongTheTrackCoversTheWholeSpan()
        {
            EngineDriver.Reset();
            Sectormap map = new GameObject("Sectormap").AddComponent<Sectormap>();
            for (int z = 0; z <= 500; z += 10)
            {
                map.LeftSplineList.Add(new Vector3(-20f, 0f, z));
                map.RightSplineList.Add(new Vector3(20f, 0f, z));
            }
            Assert.Equal(500f, map.TotalMapLength, 1);
            // The endless complete screen's distance: from the start to the furthest progress.
            Assert.Equal(250f, map.getWorldCoordinateDistanceBetweenPoints(0f, 0.5f), 1);
            // A span of one sample step.
            Assert.Equal(3f, map.getWorldCoordinateDistanceBetweenPoints(0.5f, 0.506f), 1);
            // The whole track.
            Assert.Equal(500f, map.getWorldCoordinateDistanceBetweenPoints(0f, 1f), 1);
        }

        [Fact]
        public void EndCheckpointRanksPaysSavesAndOpensTheCompleteScreen()
        {
            StartLevel();
            PlaceAt(OnTrack(Riverbed1Scene.StartZ));
            Assert.True(Player.FirstCheckpointPassed);
            float start = LevelInfo.Instance.StartTime;
            Assert.True(start > 0);

            LevelInfo.Instance.GoldCollectedCount = 25;
            EngineDriver.RunSeconds(1);
            PlaceAt(OnTrack(Riverbed1Scene.EndZ));

            Assert.True(PlayerInformation.FinishedTrack);
            Assert.True(LevelInfo.Instance.LevelFinished);
            Assert.Equal(25, ((ObscureInt)ShopData.Inventories(0).Money).Value);
            Assert.Equal(25, ((ObscureInt)ShopData.Inventories(1).Money).Value);
            Assert.NotEqual(LevelCompleteRank.locked, ProgressData.GetLevelRank(0));
            Assert.Equal(25, ProgressData.GetLevelData(0).BestGold);
            Task.WaitForWorkers();
            Assert.True(File.Exists(Path.Combine(sDir, "steam_remote", "slot0.sav")));
            Assert.True(File.Exists(Path.Combine(sDir, "steam_remote", "global.dat")));

            // The level board and the campaign board get the run's score.
            EngineDriver.RunFrames(5);
            string boards = File.ReadAllText(Path.Combine(sDir, "steam_leaderboards.json"));
            Assert.Contains("lvl0", boards);
            Assert.Contains("campaign", boards);

            EngineDriver.RunSeconds(3.5f);
            Assert.True(CompleteScreen.instance.gameObject.activeInHierarchy);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void FallingBelowTheDeathPlaneRespawnsThePlayerOnTheTrackAtACost()
        {
            StartLevel();
            Damageable health = Player.GetComponent<Damageable>();
            float before = health.Health;
            PlaceAt(OnTrack(150));
            Player.transform.position = new Vector3(0, -30, 150);
            Player.GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 0, 2);
            EngineDriver.RunSeconds(1.5f);

            Assert.True(Player.gameObject.activeSelf);
            Assert.True(Player.transform.position.y > -20);
            // It comes back at rest, not spinning as it fell.
            Assert.True(Player.GetComponent<Rigidbody>().angularVelocity.magnitude < 0.01f);
            Assert.Equal(0.5f, Sectormap.instance.WorldToSectormap(Player.transform.position).x, 2);
            Assert.Equal(before - (health.InitialHealth + health.BonusHealthArmor) * 0.1f, health.Health, 2);

            // A death zone puts the player at its own respawn point and raises its respawn events.
            GameObject zone = new GameObject("DeathZone");
            zone.SetActive(false);
            zone.transform.position = new Vector3(0, 0, 250);
            zone.AddComponent<BoxCollider>().isTrigger = true;
            GameObject respawn = new GameObject("RespawnPoint");
            respawn.transform.SetParent(zone.transform, false);
            respawn.transform.position = new Vector3(3, 1, 220);
            TemporaryDeath death = zone.AddComponent<TemporaryDeath>();
            int respawned = 0;
            ((TemporaryDeath.RespawnEvent)typeof(TemporaryDeath).GetField("mOnRespawn", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(death)).AddListener(() => respawned++);
            zone.SetActive(true);
            PlaceAt(new Vector3(0, 0.5f, 250));
            EngineDriver.RunSeconds(1.5f);
            Assert.Equal(1, respawned);
            Assert.Equal(3f, Player.transform.position.x, 1);
            Assert.Equal(220f, Player.transform.position.z, 1);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void PauseMenuPausesResumesAndGoesBackToTheShopAfterConfirmation()
        {
            StartLevel(afterTutorial: true);
            ReInputDriver.PressAction("Start");
            EngineDriver.RunFrames(2);
            Assert.True(GameMenu.Open);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(MusicManager.instance.AlternativeMusic.isPlaying);
            Assert.False(PlayerInfoGUI.playerOne.IsVisible());

            // Start again resumes.
            ReInputDriver.PressAction("Start");
            EngineDriver.RunFrames(3);
            Assert.False(GameMenu.Open);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(PlayerInfoGUI.playerOne.IsVisible());

            // Down to "back to the shop", Submit, then Submit again in the confirmation dialog.
            ReInputDriver.PressAction("Start");
            EngineDriver.RunFrames(2);
            GameMenuInput menu = GameMenuInput.instance;
            MenuDown();
            Assert.Equal("1_Shop", menu.gameMenu.CurrentMenuPoint);
            ReInputDriver.PressAction("Submit");
            EngineDriver.RunFrames(2);
            Assert.True(menu.ConfirmationDialog.activeSelf);
            ReInputDriver.PressAction("Submit");
            EngineDriver.RunFrames(3);
            Assert.Contains(SceneManager.GetActiveScene().name, new[] { "preloaderScene", "preLevel" });
            Assert.Equal("preLevel", ScenePreloader.sNextSceneName);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void CompleteScreenShowsTheStatsThenContinuesToTheHub()
        {
            StartLevel();
            LevelInfo.Instance.GoldCollectedCount = 12;
            CompleteScreen screen = FinishLevel();

            Assert.Contains("12/40", Program.Screen());
            ReInputDriver.PressAction("Submit");
            EngineDriver.RunSeconds(1);
            // The loading screen scene takes over and loads the hub.
            Assert.Contains(SceneManager.GetActiveScene().name, new[] { "preloaderScene", "preLevel" });
            Assert.Equal("preLevel", ScenePreloader.sNextSceneName);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void ACheckpointAndAKillGiveGoldThatTheCompleteScreenCounts()
        {
            StartLevel();
            PlaceAt(OnTrack(Riverbed1Scene.StartZ));
            float gold = Player.Gold;

            // The first checkpoint between start and end drops a third of the checkpoints' 30 gold.
            PlaceAt(GameObject.Find("Checkpoint1").transform.position);
            EngineDriver.RunSeconds(1.5f);
            Assert.Equal(10f, LevelInfo.Instance.GoldCollectedCount, 2);
            Assert.Equal(((int)(gold + 10f)).ToString(), PlayerInfoGUI.playerOne.GoldText.text);

            // The hornet, spawned as the player passes its spawn (150 m), drops its 10 gold when killed.
            PlaceAt(OnTrack(160));
            AIBase hornet = UnityEngine.Object.FindObjectOfType<AIBase>();
            hornet.transform.position = OnTrack(170);
            hornet.GetComponent<Damageable>().Damage(1000f, Damageable.DamageType.playerOne);
            EngineDriver.RunSeconds(1.5f);
            Assert.Equal(((int)(gold + 20f)).ToString(), PlayerInfoGUI.playerOne.GoldText.text);
            // The kill raised the combo to 2, the level's highest.
            Assert.Equal(2, LevelInfo.Instance.HighestCombometer);

            FinishLevel();
            Assert.Contains("20/40", Program.Screen());
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void CompleteScreenPlaysAgainOnCancelWithTheHornetAndShowsTheHighscores()
        {
            StartLevel();
            CompleteScreen screen = FinishLevel();

            ReInputDriver.PressAction("Primary Menu");
            EngineDriver.RunFrames(2);
            Assert.True(screen.highscoreGui.gameObject.activeInHierarchy);
            Assert.False(screen.completescreenPlate.activeSelf);
            screen.showCompletescreen();
            EngineDriver.RunFrames(2);

            // Cancel twice in a row still leaves once, through the loading screen, into the level again.
            int loadingScreens = 0;
            SceneManager.sceneLoaded += (scene, mode) => loadingScreens += scene.name == "preloaderScene" ? 1 : 0;
            ReInputDriver.PressAction("Cancel");
            EngineDriver.RunFrames(3);
            ReInputDriver.PressAction("Cancel");
            EngineDriver.RunSeconds(1);
            Assert.Equal("riverbed1", ScenePreloader.sNextSceneName);
            SavesFixture.RunUntil(() => SceneManager.GetActiveScene().name == "riverbed1" && LevelInfo.Instance != null);
            Assert.Equal(1, loadingScreens);
            Assert.False(LevelInfo.Instance.LevelFinished);

            // The level played again spawns its hornet as the player passes it, as the first time.
            EngineDriver.RunFrames(5);
            PlaceAt(OnTrack(160));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<AIBase>());
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void PauseMenuReducesTheDifficultyAndRestartsTheLevel()
        {
            StartLevel(difficulty: 2);
            GameMenuInput menu = GameMenuInput.instance;
            ReInputDriver.PressAction("Start");
            EngineDriver.RunFrames(2);
            // Resume, reduce difficulty (back to the shop is greyed out before the tutorial is done).
            Assert.Equal(5, menu.gameMenu.MenuPoints.Length);
            MenuDown();
            Assert.Equal("2_ReduceDifficulty", menu.gameMenu.CurrentMenuPoint);
            ReInputDriver.PressAction("Submit");
            EngineDriver.RunFrames(2);
            ReInputDriver.PressAction("Submit");
            EngineDriver.RunFrames(2);
            Assert.Equal((int)LevelInfo.DifficultySetting.normal, ProfileDataManager.Instance.GetProfileDifficulty());
            Assert.Equal(LevelInfo.DifficultySetting.normal, LevelInfo.Instance.Difficulty);

            // The Submit that answered the question activates no menu point: the next one asks to restart, Cancel says no.
            MenuDown();
            ReInputDriver.PressAction("Submit");
            EngineDriver.RunFrames(2);
            Assert.Equal("UI_ConfirmRestart", menu.txt_confirmationWindowContent.text);
            ReInputDriver.PressAction("Cancel");
            EngineDriver.RunFrames(2);
            Assert.False(menu.ConfirmationDialog.activeSelf);
            Assert.True(GameMenu.Open);
            Assert.Equal(LevelInfo.DifficultySetting.normal, LevelInfo.Instance.Difficulty);

            // Settings: the panel replaces the menu; Cancel there brings the menu back.
            MenuDown();
            Assert.Equal("4_Settings", menu.gameMenu.CurrentMenuPoint);
            ReInputDriver.PressAction("Submit");
            EngineDriver.RunFrames(2);
            Assert.True(menu.settingsPanel.activeInHierarchy);
            Assert.False(menu.gameMenu.gameObject.activeSelf);
            ReInputDriver.PressAction("Cancel");
            EngineDriver.RunSeconds(0.5f);
            Assert.False(menu.settingsPanel.activeInHierarchy);
            Assert.True(menu.gameMenu.gameObject.activeSelf);

            // Restart: a confirmation, then the level again through the loading screen.
            menu.RestartConfirmFunction();
            EngineDriver.RunFrames(2);
            ReInputDriver.PressAction("Cancel");
            EngineDriver.RunFrames(2);
            Assert.False(menu.ConfirmationDialog.activeSelf);
            Assert.Equal("riverbed1", SceneManager.GetActiveScene().name);
            menu.RestartConfirmFunction();
            EngineDriver.RunFrames(2);
            ReInputDriver.PressAction("Submit");
            EngineDriver.RunFrames(3);
            Assert.Equal(1f, Time.timeScale);
            // riverbed1 is scene 6 of the build list.
            Assert.Equal(6, ScenePreloader.sNextSceneIndex);
            SavesFixture.RunUntil(() => SceneManager.GetActiveScene().name == "riverbed1" && LevelInfo.Instance != null && PlayerInformation.playerOne != null);
            Assert.Equal("riverbed1", SceneManager.GetActiveScene().name);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void ReducingTheDifficultyToEasyPutsTheSelectionBackOnResume()
        {
            StartLevel(difficulty: 1);
            GameMenuInput menu = GameMenuInput.instance;
            ReInputDriver.PressAction("Start");
            EngineDriver.RunFrames(2);
            MenuDown();
            Assert.Equal("2_ReduceDifficulty", menu.gameMenu.CurrentMenuPoint);
            ReInputDriver.PressAction("Submit");
            EngineDriver.RunFrames(2);
            ReInputDriver.PressAction("Submit");
            EngineDriver.RunFrames(2);
            Assert.Equal(0, ProfileDataManager.Instance.GetProfileDifficulty());
            // The greyed-out point is gone and the selector sits on Resume; Submit resumes.
            Assert.Equal(4, menu.gameMenu.MenuPoints.Length);
            Assert.Equal("0_Resume", menu.gameMenu.CurrentMenuPoint);
            ReInputDriver.PressAction("Submit");
            EngineDriver.RunFrames(3);
            Assert.False(GameMenu.Open);
            Assert.False(menu.ConfirmationDialog.activeSelf);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void CullingShowsTheBucketsInViewAndHidesThemBehind()
        {
            StartLevel();
            // The level's culling shows what lies 30 m behind to 100 m ahead of the player (at 10 m):
            // the track piece from 101 m to 149 m shows, the one from 201 m to 249 m does not.
            MeshRenderer near = GameObject.Find("TrackPiece2").GetComponent<MeshRenderer>();
            MeshRenderer far = GameObject.Find("TrackPiece4").GetComponent<MeshRenderer>();
            Assert.True(near.enabled);
            Assert.False(far.enabled);

            // Driving on, the near piece falls behind the window and hides as the far one shows.
            for (float z = 50; z <= 200; z += 50)
            {
                PlaceAt(OnTrack(z));
            }
            Assert.False(near.enabled);
            Assert.True(far.enabled);
            PlaceAt(OnTrack(150));
            Assert.True(near.enabled);
        }

        [Fact]
        public void HudWarnsOfLowPressureWithoutRestartingTheWarningAndSlidesPlayerTwoInFromItsSide()
        {
            StartLevel();
            PlayerInfoGUI hud = PlayerInfoGUI.playerOne;
            // Under the warning threshold (20 %) but not slowed down (under 5 %): the warning plays on.
            Player.Pressure = Player.MaxPressure * 0.08f;
            EngineDriver.RunFrames(12);
            Assert.True(hud.audioLowPressureWarning.isPlaying);
            Assert.True(hud.audioLowPressureWarning.time > 0.15f);

            // Player two's panel slides in from the right edge, mirrored from player one's.
            GameConsole.instance.ShowPlayerGameUI(true, 1);
            RectTransform panel = PlayerInfoGUI.playerTwo.GetComponent<RectTransform>();
            Assert.Equal(350f, panel.anchoredPosition.x, 1);
            EngineDriver.RunSeconds(1);
            Assert.Equal(-170f, panel.anchoredPosition.x, 1);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void PauseMenuGoesBackToTheMainMenuAfterConfirmation()
        {
            StartLevel();
            ReInputDriver.PressAction("Start");
            EngineDriver.RunFrames(2);
            GameMenuInput menu = GameMenuInput.instance;
            // Up from Resume wraps to the last point.
            Assert.True(menu.gameMenu.MoveSelectorUp());
            EngineDriver.RunSeconds(0.5f);
            Assert.Equal("5_MainMenu", menu.gameMenu.CurrentMenuPoint);
            ReInputDriver.PressAction("Submit");
            EngineDriver.RunFrames(2);
            Assert.True(menu.ConfirmationDialog.activeSelf);
            ReInputDriver.PressAction("Submit");
            EngineDriver.RunFrames(2);
            Assert.Equal("MainMenu", ScenePreloader.sNextSceneName);
            SavesFixture.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            // The level said it was left, so the main menu's highscores open out of a game.
            EngineDriver.RunSeconds(1);
            Assert.False(GameManager.Instance.IsInGame);
            Assert.Empty(EngineDriver.Exceptions);
        }
    }
}
