using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class ConsoleTests
    {
        /// <summary>
        /// The vehicle test level with its real console in place of the placeholder, player one's
        /// buggy (both in co-op) and the frames past the console's start-up defocus.
        /// </summary>
        static GameConsole Level(bool coop = false)
        {
            VehicleWorld.Fresh();
            // DestroyImmediate removes the fresh world's console at once rather than at the end of
            // the frame, so the built console is the only one when Build runs.
            UnityEngine.Object.DestroyImmediate(GameConsole.instance.gameObject);
            // What the level's menu shows when the run is lost.
            GameMenuInput.instance.DeathPanel = new GameObject("DeathPanel");
            GameMenuInput.instance.Wasted_Text = new GameObject("Wasted");
            GameConsole console = ConsolePrefabs.Build();
            VehicleWorld.Spawn(coop);
            EngineDriver.RunFrames(10);
            return console;
        }

        // The profile's money, kept obscured.
        static int Gold(int player)
        {
            // Money is held obscured, so its Value is read.
            return ((ObscureInt)ShopData.Inventories(player).Money).Value;
        }

        /// <summary>
        /// The boot scene's bootstrapper, which scene changes go through, and the scene list.
        /// </summary>
        static void Scenes()
        {
            EngineDriver.RegisterScenes(global::Scenes.All);
            GameObject boot = new GameObject("RewiredBootstrapper");
            boot.SetActive(false);
            // The object is inactive while the component is added, so its Awake waits until
            // activation and sees PreloadPreloaderScene already false.
            boot.AddComponent<RewiredBootstrapper>().PreloadPreloaderScene = false;
            boot.SetActive(true);
            EngineDriver.RunFrame();
        }

        static void Run(GameConsole console, string command)
        {
            console.Evaluate(command, false);
            // One frame after each command lets anything deferred to the next update take effect
            // before the checks.
            EngineDriver.RunFrame();
        }

        [Fact]
        public void EvaluateRunsTheFirstWordsCommandWithTheOtherWordsAsParameters()
        {
            GameConsole console = Level();
            PlayerInformation p1 = PlayerInformation.playerOne;
            int money = Gold(0);

            Run(console, "addGold 500");
            Assert.Equal(money + 500, Gold(0));
            Run(console, "setHealth 40");
            // Health is compared to three decimals.
            Assert.Equal(40f, p1.Health, 3);
            Run(console, "setHealth 90");
            Assert.Equal(90f, p1.Health, 3);
            Run(console, "setTimescale 0.5");
            Assert.Equal(0.5f, Time.timeScale);
            Run(console, "godmode true");
            Assert.True(p1.GetComponent<Damageable>().isInvincible());
            // The prefab named "<name>_lvl<level>" goes onto the mount the Equip method names.
            Run(console, "equipBoost 2");
            VehicleControler vc = p1.GetComponent<VehicleControler>();
            // Unity appends "(Clone)" to instantiated objects, so it is removed before the prefab
            // name is compared.
            Assert.Equal("Boost_lvl2", vc.SecondaryWeaponRear.name.Replace("(Clone)", ""));
            Assert.Same(p1.transform.Find("RearMount"), vc.SecondaryWeaponRear.transform.parent);
            Run(console, "equipSpittingMary 7");
            Assert.Equal("Gun_lvl3", vc.Gun.name.Replace("(Clone)", ""));
            // A level above the maximum is capped at 3 and reported, not refused.
            Assert.Contains("level > max level", console.OutputArea.text);

            Run(console, "activatePowerUp dd");
            Assert.Equal(PowerUp.PowerUpType.DoubleDamage, p1.GetComponent<PowerUp>().Params.PUType);
            Run(console, "unlockAllLevels");
            // The unlock must show both in the rank lookup and in the global level data.
            Assert.Equal(LevelCompleteRank.bronze, ProgressData.GetLevelRank(32));
            Assert.Equal(LevelCompleteRank.bronze, ProgressData.GetGlobalLevelData(32).CompleteRank);
            Run(console, "suicide");
            Assert.True(p1.Dead);
            Run(console, "fly away");
            // The whole line, parameters included, is quoted back when no command matches the
            // first word.
            Assert.Contains("Command not found: 'fly away'", console.OutputArea.text);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void AnUnknownPowerUpNameAddsNoPowerUp()
        {
            GameConsole console = Level();
            Run(console, "activatePowerUp lasers");
            Assert.Contains("Parameter unknown", console.OutputArea.text);
            Assert.Null(PlayerInformation.playerOne.GetComponent<PowerUp>());
            Run(console, "activatePowerUp");
            // The message is matched exactly as the console prints it.
            Assert.Contains("missing paramerer [string]", console.OutputArea.text);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void LoadSceneGoesThroughThePreloaderByNameOrIndex()
        {
            GameConsole console = Level();
            Scenes();
            Run(console, "loadScene 99");
            // An index beyond the scene list is reported and no load starts.
            Assert.Contains("scene index out of bounds", console.OutputArea.text);
            Run(console, "loadScene 6");
            Assert.Equal("preloaderScene", SceneManager.GetActiveScene().name);
            Assert.Equal(6, ScenePreloader.sNextSceneIndex);

            console = Level();
            Scenes();
            Run(console, "loadScene riverbed1");
            Assert.Equal("preloaderScene", SceneManager.GetActiveScene().name);
            Assert.Equal("riverbed1", ScenePreloader.sNextSceneName);
            // Loading by name leaves the index at -1, so the preloader goes by the name.
            Assert.Equal(-1, ScenePreloader.sNextSceneIndex);
        }

        [Fact]
        public void HelpListsTheCommandsAndHistoryAndTabCompletionRecallThem()
        {
            GameConsole console = Level();
            Run(console, "help");
            Assert.Contains("<color=#ff00ff>addGold</color>", console.OutputArea.text);
            Assert.Contains("<color=#ff00ff>equipBoost</color>", console.OutputArea.text);

            // Tab walks through the commands starting with what was typed, and wraps.
            console.InputArea.text = "setGUI";
            // The fourth press returns to the first match.
            string[] expected = { "setGUIScale", "setGUIPadding", "setGUIVisibility", "setGUIScale" };
            foreach (string e in expected)
            {
                Key(KeyCode.Tab);
                Assert.Equal(e, console.InputArea.text);
            }

            // Up recalls the newest command first, down steps back.
            Run(console, "setTimescale 1");
            // The repeat of the previous command is kept once in the history, so the second Up
            // goes from addGold straight to setTimescale and the third reaches help.
            Run(console, "setTimescale 1");
            Run(console, "addGold 1");
            Key(KeyCode.UpArrow);
            Assert.Equal("addGold 1", console.InputArea.text);
            Key(KeyCode.UpArrow);
            Assert.Equal("setTimescale 1", console.InputArea.text);
            Key(KeyCode.UpArrow);
            Assert.Equal("help", console.InputArea.text);
            // Past the oldest the walk starts over, and down from there wraps to the oldest.
            Key(KeyCode.DownArrow);
            Assert.Equal("help", console.InputArea.text);
            VehicleWorld.AssertNoExceptions();
        }

        /// <summary>
        /// Press and release fall in separate frames, so the key-down and the key-up are each seen
        /// once.
        /// </summary>
        static void Key(KeyCode key)
        {
            EngineDriver.PressKey(key);
            EngineDriver.RunFrame();
            EngineDriver.ReleaseKey(key);
            EngineDriver.RunFrame();
        }

        [Fact]
        public void WithDebugModeTheInitFilesCommandsRunAtStart()
        {
            VehicleWorld.Fresh();
            // The init file lies beside the data folder.
            string dir = Path.Combine(Path.GetTempPath(), "console_" + Guid.NewGuid().ToString("N"));
            EngineDriver.SetDataFolder(Path.Combine(dir, "data"));
            Directory.CreateDirectory(dir);
            // The comment line starting with # and the empty line are skipped, and CRLF endings
            // are accepted; the two commands give a timescale of 2 and 7 more gold.
            File.WriteAllText(Path.Combine(dir, "console_init.txt"), "# start faster\r\nsetTimescale 2\r\n\r\naddGold 7\r\n");
            UnityEngine.Object.DestroyImmediate(GameConsole.instance.gameObject);
            int money = Gold(0);

            // The command line is read through CommandLineArguments, whose list stands for it here.
            GenericSingletonBehaviour<CommandLineArguments>.Instance.Args.Add("--debug-mode");
            GameConsole console = ConsolePrefabs.Build();
            // One frame lets the console's start run the init file.
            EngineDriver.RunFrame();
            Assert.Equal(2f, Time.timeScale);
            Assert.Equal(money + 7, Gold(0));
            // The console itself stays closed to players in this build.
            Assert.False(console.ConsoleAccess);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void TheGamesCallsShowHudsDropPlayerTwoInAndOutFadeAndScaleTheGui()
        {
            GameConsole console = Level();
            // Single player: player two's HUD is hidden at start and "show all" leaves it hidden.
            Assert.True(PlayerInfoGUI.playerOne.IsVisible());
            Assert.False(PlayerInfoGUI.playerTwo.IsVisible());
            console.ShowPlayerGameUI(false);
            Assert.False(PlayerInfoGUI.playerOne.IsVisible());
            console.ShowPlayerGameUI(true);
            Assert.True(PlayerInfoGUI.playerOne.IsVisible());
            Assert.False(PlayerInfoGUI.playerTwo.IsVisible());

            // Player two drops in on player one's buggy with a copy of player one's shop data.
            ShopData.Inventories(0).MutatePrimaryWeaponEquipped((sbyte)WeaponId.Mortar);
            ShopData.Inventories(0).MutatePrimaryWeaponsBought((int)WeaponId.Mortar, UpgradeStars.TwoStars);
            // MutateMoney takes the obscured value; Gold reads it back through Value.
            ShopData.Inventories(0).MutateMoney(new ObscureInt(1234).ObscureValue);
            console.DropInPlayer();
            EngineDriver.RunFrames(2);
            PlayerInformation p2 = PlayerInformation.playerTwo;
            Assert.NotNull(p2);
            Assert.Equal(PlayerInformation.PlayerNumber.two, p2.playerNumber);
            Assert.StartsWith("Mortar", p2.GetComponent<VehicleControler>().Gun.name);
            Assert.Equal(PlayerSpawn.PlayerMode.multi, PlayerSpawn.Mode);
            Assert.True(PlayerInfoGUI.playerTwo.IsVisible());
            // Player two gets a copy of the shop data, not a shared reference, and the copy holds
            // the same weapon and money.
            Assert.NotSame(ShopData.Inventories(0), ShopData.Inventories(1));
            Assert.Equal((sbyte)WeaponId.Mortar, ShopData.Inventories(1).PrimaryWeaponEquipped);
            Assert.Equal(1234, Gold(1));
            console.DropOutPlayer();
            EngineDriver.RunFrame();
            // Unity's overloaded == reports a destroyed object as null, which Assert.Null would
            // not see, so the destroyed buggy is checked with == instead.
            Assert.True(p2 == null);
            Assert.False(PlayerInfoGUI.playerTwo.IsVisible());
            Assert.Equal(PlayerSpawn.PlayerMode.single, PlayerSpawn.Mode);

            // Fade at speed 2: half way after a quarter second, black after half a second.
            console.StartCoroutine(console.FadeToBlack(2f));
            EngineDriver.RunSeconds(0.25f);
            Assert.True(console.FadeToBlackImage.gameObject.activeSelf);
            // At speed 2 the alpha rises by 2 per second, so after 0.25 seconds it is about 0.5;
            // the range absorbs frame timing.
            Assert.InRange(console.FadeToBlackImage.color.a, 0.4f, 0.6f);
            // After 0.55 seconds in all the fade, which takes 0.5 seconds, is over.
            EngineDriver.RunSeconds(0.3f);
            Assert.Equal(Color.black, console.FadeToBlackImage.color);

            // Scale 2 halves the reference resolution; padding insets the safe area up to its maximum.
            console.SetGUIScale(2f);
            // A scale of 2 divides the reference resolution, 1920 by 1080 down to 960 by 540.
            Assert.Equal(new Vector2(960f, 540f), console.GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution);
            console.SetGUIPadding(30f);
            RectTransform safe = console.GetComponentInChildren<UIPadding>().GetComponent<RectTransform>();
            Assert.Equal(new Vector2(30f, 30f), safe.offsetMin);
            Assert.Equal(new Vector2(-30f, -30f), safe.offsetMax);
            console.SetGUIPadding(500f);
            // 500 is over the maximum, so the inset stops at 100.
            Assert.Equal(new Vector2(100f, 100f), safe.offsetMin);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void ReloadRestartsTheActiveSceneAtNormalSpeedAndQuitEndsTheGame()
        {
            GameConsole console = Level();
            Scenes();
            int scene = SceneManager.GetActiveScene().buildIndex;
            Time.timeScale = 0.2f;
            console.RelaodLevel();
            EngineDriver.RunFrame();
            // Reloading resets the timescale to 1 whatever it was.
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("preloaderScene", SceneManager.GetActiveScene().name);
            // The reload goes through the preloader with the current scene's build index.
            Assert.Equal(scene, ScenePreloader.sNextSceneIndex);

            console = Level();
            console.QuitGame();
            Assert.True(GameManager.applicationQuit);
            Assert.True(EngineDriver.QuitRequested);
            // The flag is static, so it is cleared here or every later test would see a quit.
            GameManager.applicationQuit = false;
        }

        [Fact]
        public void ControllerShakeDrivesBothMotorsWithTheIntensityForTheDecayTime()
        {
            GameConsole console = Level();
            Rewired.Joystick pad = Rewired.ReInputDriver.ConnectJoystick("XInput Gamepad");
            EngineDriver.RunFrame();
            // 0.8 is the intensity, applied to both motors, and 0.5 the decay time in seconds.
            Run(console, "addControllerShake 0.8 0 0.5");
            Assert.Equal(0.8f, pad.GetVibration(0), 3);
            Assert.Equal(0.8f, pad.GetVibration(1), 3);
            // 0.6 seconds is past the 0.5 second decay, so the motors have stopped.
            EngineDriver.RunSeconds(0.6f);
            Assert.Equal(0f, pad.GetVibration(0));
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void TheUnlockedCheatMenusEntriesUnlockLevelsToggleGodmodeEquipAndLoadALevel()
        {
            GameConsole console = Level();
            Scenes();
            // Placed on the console as its Start places the cheat menu, then unlocked.
            GameObject menu = UnityEngine.Object.Instantiate(ConsolePrefabs.CheatMenu(), console.transform);
            ConsoleCheats cheats = menu.GetComponent<ConsoleCheats>();
            EngineDriver.RunFrame();
            cheats.CheatMenu.SetActive(true);
            PlayerInformation p1 = PlayerInformation.playerOne;

            Press("Submit");
            Assert.Equal("UNLOCKED", cheats.MenuPoints[0].GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(LevelCompleteRank.bronze, ProgressData.GetLevelRank(32));
            Press("DPadDown");
            Assert.Equal(cheats.MenuPoints[1].position, cheats.Selector.position);
            Press("Submit");
            Assert.Equal("CS", cheats.MenuPoints[1].GetComponent<UnityEngine.UI.Text>().text);
            Press("DPadDown");
            // Four presses move this entry's value to 05.
            for (int i = 0; i < 4; i++)
            {
                Press("Submit");
            }
            Assert.Equal("05", cheats.MenuPoints[2].GetComponent<UnityEngine.UI.Text>().text);
            Press("DPadDown");
            Press("DPadDown");
            Press("Submit");
            Assert.Equal("ON", cheats.MenuPoints[4].GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(p1.GetComponent<Damageable>().isInvincible());
            Press("DPadDown");
            Press("Submit");
            VehicleControler vc = p1.GetComponent<VehicleControler>();
            Assert.Equal("Gun_lvl3", vc.Gun.name.Replace("(Clone)", ""));
            Assert.Equal("Boost_lvl3", vc.SecondaryWeaponRear.name.Replace("(Clone)", ""));
            Press("DPadDown");
            Press("Submit");
            // Submitting on the last entry closes the menu.
            Assert.False(cheats.CheatMenu.activeSelf);

            cheats.CheatMenu.SetActive(true);
            // Three steps up from where the selector was left reach the entry that loads the
            // chosen level.
            Press("DPadUp");
            Press("DPadUp");
            Press("DPadUp");
            Press("Submit");
            EngineDriver.RunFrame();
            Assert.Equal(4 + 11, GameManager.Instance.CurrentLevelIndex);
            // Through the loading screen, which may already have gone on to the level.
            Assert.Contains(SceneManager.GetActiveScene().name, new[] { "preloaderScene", "castle5" });
            Assert.Equal("castle5", ScenePreloader.sNextSceneName);
            VehicleWorld.AssertNoExceptions();
        }

        static void Press(string action)
        {
            Rewired.ReInputDriver.PressAction(action);
            // Two frames let the action be read and its result applied.
            EngineDriver.RunFrames(2);
        }

        [Fact]
        public void ThePlaytestScreenshotIsAPngWithItsMetadataRow()
        {
            GameConsole console = Level();
            Run(console, "togglePlaytestGUI");
            PlaytestGUI playtest = console.PlayTestGUI.GetComponent<PlaytestGUI>();
            Assert.True(playtest.gameObject.activeSelf);
            // Time stands still while the playtest panel is open and runs at 1 again once it
            // closes.
            Assert.Equal(0f, Time.timeScale);

            // A click away from the panel pins the marker; the annotation is read from the field.
            EngineDriver.SetMousePosition(new Vector3(640f, 360f, 0f));
            EngineDriver.PressKey(KeyCode.Mouse0);
            EngineDriver.RunFrame();
            EngineDriver.ReleaseKey(KeyCode.Mouse0);
            playtest.AnnotationField.text = "tree";
            playtest.TakeScreenshot();
            EngineDriver.RunSeconds(1.5f);
            Assert.False(playtest.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(console.ConsolePanel.activeSelf);

            // The data folder must hold exactly one screenshot, so a file left from another run
            // fails this.
            string file = Assert.Single(Directory.GetFiles(Application.persistentDataPath, "screenshot_*.png"));
            // The size given here is only a placeholder, since LoadImage resizes the texture to
            // the PNG's own size.
            Texture2D image = new Texture2D(2, 2);
            Assert.True(image.LoadImage(File.ReadAllBytes(file)));
            Assert.Equal(Screen.width, image.width);
            Color32[] row = image.GetPixels32().Take(image.width).ToArray();
            // The row starts with the nine ASCII bytes "Pressure!".
            Assert.Equal("Pressure!", System.Text.Encoding.ASCII.GetString(row.ToByteArray(0, 9)));
            // Header (3 pixels), scene name length and name, camera position (3) and rotation (4), then x and y.
            string scene = SceneManager.GetActiveScene().name;
            Assert.Equal(scene.Length, row[3].ToInt());
            // The scene name is packed four characters to a pixel and rounded up, so (length + 3)
            // / 4 pixels follow the length at index 3, then seven camera pixels. For example, a
            // seven-letter name takes (7 + 3) / 4 = 2 pixels, giving at = 4 + 2 + 7 = 13: x at 13,
            // y at 14, the annotation's length at 15 and its text from 16.
            int at = 4 + (scene.Length + 3) / 4 + 7;
            Assert.Equal(640, row[at].ToInt());
            Assert.Equal(360, row[at + 1].ToInt());
            Assert.Equal(4, row[at + 2].ToInt());
            Assert.Equal("tree", System.Text.Encoding.ASCII.GetString(row.ToByteArray(at + 3, 4)));
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void ThePhysicsMonitorShowsPlayerOnesWheelsSlipAndSpeed()
        {
            GameConsole console = Level();
            Run(console, "showPhysicsMonitor true");
            PhysicsMonitor monitor = console.PhysicsMonitor.GetComponent<PhysicsMonitor>();
            Assert.True(monitor.gameObject.activeSelf);
            // Sliding sideways: the lateral slip shows, the longitudinal one stays 0.
            Rigidbody rb = PlayerInformation.playerOne.GetComponent<Rigidbody>();
            // Velocity along the buggy's right axis is a sideways slide with no forward motion.
            rb.velocity = PlayerInformation.playerOne.transform.right * 4f;
            EngineDriver.RunFrame();
            Assert.Equal(Color.green, monitor.ContactWheel_FL.color);
            Assert.Equal("0.0", monitor.SlipLonFL.text);
            // The sign is stripped first so that a "-0.0" would also count as no lateral slip.
            Assert.NotEqual("0.0", monitor.SlipLatFL.text.TrimStart('-'));
            Assert.StartsWith("Speed: ", monitor.SpeedInfo.text);
            Assert.Equal("Drag: " + rb.drag.ToString("0.000"), monitor.DragInfo.text);
            Run(console, "showPhysicsMonitor false");
            Assert.False(monitor.gameObject.activeSelf);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void TheSpawnMonitorListsSpawnsColouredByWhereTheySpawnedAndDied()
        {
            GameConsole console = Level();
            Run(console, "showSpawnMonitor true");
            GameObject seen = Npc("Seen", new Vector3(0f, 0f, 10f));
            // Placed far behind the camera so that it spawns out of view.
            GameObject hidden = Npc("Hidden", new Vector3(0f, 0f, -200f));
            // What NPCSpawn does with a new enemy while the monitor is shown, and AIBase on its death.
            NPCSpawnMonitor.instance.RegisterNPCSpawn(seen);
            NPCSpawnMonitor.instance.RegisterNPCSpawn(hidden);
            EngineDriver.RunFrame();
            UnityEngine.UI.Text text = NPCSpawnMonitor.instance.MonitorText;
            // The enemy in view is listed in yellow and the one behind, out of view, in grey, one
            // line each in spawn order.
            Assert.Equal("<color=#FFFF00>Seen</color>\n<color=#888888>Hidden</color>\n", text.text);
            Assert.NotNull(seen.GetComponentInChildren<NPCSpawnMonitorVisibility>());
            NPCSpawnMonitor.instance.RegisterNPCDeath(hidden);
            // Deaths come in the opposite order to spawns, yet the list keeps spawn order and only
            // the colours change.
            NPCSpawnMonitor.instance.RegisterNPCDeath(seen);
            Assert.Equal("<color=#FF8800>Seen</color>\n<color=#FF0000>Hidden</color>\n", text.text);
            VehicleWorld.AssertNoExceptions();
        }

        static GameObject Npc(string name, Vector3 position)
        {
            GameObject go = new GameObject(name);
            go.transform.position = position;
            GameObject body = new GameObject("Body");
            body.transform.SetParent(go.transform, false);
            // A renderer on a child, which the monitor uses to follow whether the enemy is
            // visible.
            body.AddComponent<MeshRenderer>();
            return go;
        }

        [Fact]
        public void SectorMapCoordinatesFollowEachBuggyUntilTurnedOff()
        {
            GameConsole console = Level();
            Run(console, "showSectorMapCoordinates true");
            EngineDriver.RunFrame();
            DisplaySectormapCoords label = Assert.Single(UnityEngine.Object.FindObjectsOfType<DisplaySectormapCoords>());
            Assert.Same(PlayerInformation.playerOne.transform, label.GetComponent<FollowingUI>().FollowTarget);
            Vector2 pos = Sectormap.instance.WorldToSectormap(PlayerInformation.playerOne.transform.position, false);
            // The x coordinate has four decimals and is followed by " | ".
            Assert.StartsWith(pos.x.ToString("0.0000") + " | ", label.TextObject.text);
            Assert.Equal(Color.white, label.TextObject.color);
            Run(console, "showSectorMapCoordinates false");
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<DisplaySectormapCoords>());
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void TheFpsGraphTogglesOnTheMainCamera()
        {
            Level();
            FPSGraphSpawner spawner = new GameObject("FPSGraphSpawner").AddComponent<FPSGraphSpawner>();
            // It starts disabled; enabled, AltGr+F9 or DPadUp held with Y, X, X, X toggles the graph.
            spawner.enabled = true;
            EngineDriver.PressKey(KeyCode.AltGr);
            EngineDriver.PressKey(KeyCode.F9);
            EngineDriver.RunFrame();
            EngineDriver.ReleaseKey(KeyCode.F9);
            EngineDriver.ReleaseKey(KeyCode.AltGr);
            EngineDriver.RunFrame();
            DentedPixelPerformance.FPSGraphC graph = Camera.main.GetComponent<DentedPixelPerformance.FPSGraphC>();
            Assert.NotNull(graph);
            Assert.Equal(DentedPixelPerformance.FPSGraphC.GraphPositioning.BottomRight, graph.graphPositioning);
            Assert.Equal(180, graph.frameHistoryLength);

            // DPadUp stays held while the other buttons are pressed in turn.
            Rewired.ReInputDriver.HoldAction("DPadUp");
            Press("Secondary Menu");
            Press("Primary Menu");
            Press("Primary Menu");
            Press("Primary Menu");
            Assert.Null(Camera.main.GetComponent<DentedPixelPerformance.FPSGraphC>());
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void AnalyticsHelperSendsTheLevelStartedEventsByMode()
        {
            Level();
            new GameObject("AnalyticsHelper").AddComponent<AnalyticsHelper>();
            EngineDriver.RunFrame();
            ShopData.Inventories(0).MutatePrimaryWeaponEquipped((sbyte)WeaponId.Tesla);
            // Events from loading the level are cleared, so only this signal's events are counted.
            UnityEngine.Analytics.Analytics.sentEvents.Clear();

            GameManager.Instance.CurrentMode = GameMode.Freeplay;
            GameManager.Instance.Multiplayer = false;
            GameManager.Instance.TriggerSignal(GameManagerSignalsEnum.LevelLoaded);
            var sent = Assert.Single(UnityEngine.Analytics.Analytics.sentEvents);
            Assert.Equal("levelstarted-freeplay", sent.Key);
            Assert.Equal("e" + (sbyte)WeaponId.Tesla, sent.Value["primary"]);
            // A single player freeplay event carries no money field.
            Assert.False(sent.Value.ContainsKey("money"));

            // Campaign with two players: one event per profile, with the money read through its obscuring.
            UnityEngine.Analytics.Analytics.sentEvents.Clear();
            ShopData.Inventories(0).MutateMoney(new ObscureInt(250).ObscureValue);
            ShopData.Inventories(1).MutateMoney(new ObscureInt(40).ObscureValue);
            GameManager.Instance.CurrentMode = GameMode.Campaign;
            GameManager.Instance.Multiplayer = true;
            GameManager.Instance.TriggerSignal(GameManagerSignalsEnum.LevelLoaded);
            Assert.Equal(new[] { "levelstarted-campaign", "levelstarted-campaign" }, UnityEngine.Analytics.Analytics.sentEvents.Select(e => e.Key));
            // One event per profile, player one first, each with its own money.
            Assert.Equal("e250", UnityEngine.Analytics.Analytics.sentEvents[0].Value["money"]);
            Assert.Equal("e40", UnityEngine.Analytics.Analytics.sentEvents[1].Value["money"]);
            Assert.Equal(SceneManager.GetActiveScene().name, UnityEngine.Analytics.Analytics.sentEvents[1].Value["level"]);
            // Multiplayer is a shared setting, so it is set back for later tests.
            GameManager.Instance.Multiplayer = false;
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void TimeBasedLoggingSamplesEveryIntervalAndWritesItsCsvWhenStopped()
        {
            GameConsole console = Level();
            Run(console, "startAnalyticsLogging_Time 0.25");
            Assert.True(AnalyticsLogger.IsLogging());
            // What AIBase and DamagingBullet report while enemies and their bullets are about.
            AnalyticsLogger.Instance.AddEnemy(60f);
            AnalyticsLogger.Instance.AddEnemy(40f);
            AnalyticsLogger.Instance.AddBullet();
            PlayerInformation.playerOne.Health = 70f;
            // One second at 0.25 seconds per sample gives about four rows; frame timing allows
            // from three to five.
            EngineDriver.RunSeconds(1f);
            Run(console, "startAnalyticsLogging_Time");
            Assert.Contains("Logging already started.", console.OutputArea.text);
            Run(console, "stopAnalyticsLogging");
            Assert.False(AnalyticsLogger.IsLogging());

            string[] lines = File.ReadAllLines(Assert.Single(Directory.GetFiles(Application.persistentDataPath, "*.csv")));
            // The third line of the file records why logging stopped.
            Assert.Equal("\"stop cause:\",\"stopped\"", lines[2]);
            int header = Array.IndexOf(lines, "\"Time\",\"FrontBack\",\"Health P1\",\"Health P2\",\"Pressure P1\",\"Pressure P2\",\"V1\",\"V2\",\"Gold\",\"Enemies\",\"Max Enemy Health\",\"Bullets\"");
            string[] rows = lines.Skip(header + 1).ToArray();
            Assert.InRange(rows.Length, 3, 5);
            string[] first = rows[0].Split(',');
            Assert.Equal(0.25f, float.Parse(rows[1].Split(',')[0]) - float.Parse(first[0]), 2);
            Assert.Equal("70", first[2]);
            // Health P2 is 0 since there is no player two.
            Assert.Equal("0", first[3]);
            // The last three columns are Enemies, Max Enemy Health and Bullets.
            Assert.Equal(new[] { "2", "100", "1" }, first.Skip(9));
            Run(console, "stopAnalyticsLogging");
            Assert.Contains("No logging started, yet.", console.OutputArea.text);
            VehicleWorld.AssertNoExceptions();
        }

        [Fact]
        public void ProgressBasedLoggingSamplesAsTheLeadingPlayerAdvances()
        {
            GameConsole console = Level();
            Run(console, "startAnalyticsLogging_Progress 0.05");
            Assert.Contains("Progress based logging started.", console.OutputArea.text);
            // Standing still takes no samples; each step of 0.05 of the track takes one.
            EngineDriver.RunSeconds(1f);
            Transform buggy = PlayerInformation.playerOne.transform;
            Rigidbody rb = buggy.GetComponent<Rigidbody>();
            for (int i = 0; i < 3; i++)
            {
                rb.position = rb.position + Vector3.forward * 30f;
                // The transform is moved with the rigidbody so that both report the new position
                // before the next frames.
                buggy.position = rb.position;
                EngineDriver.RunFrames(3);
            }
            float progress = PlayerInformation.HighestProgress;
            Run(console, "stopAnalyticsLogging");

            string[] lines = File.ReadAllLines(Assert.Single(Directory.GetFiles(Application.persistentDataPath, "*.csv")));
            // The header is found by its first column only, so the test does not depend on the
            // other column names.
            int header = Array.FindIndex(lines, l => l.StartsWith("\"Time\""));
            string[] rows = lines.Skip(header + 1).ToArray();
            // Three steps forward give exactly three rows, none from the time standing still.
            Assert.Equal(3, rows.Length);
            // The last row's progress column is the leading player's progress.
            Assert.Equal(progress, float.Parse(rows[2].Split(',')[1]), 3);
            VehicleWorld.AssertNoExceptions();
        }
    }
}
