using System;
using System.IO;
using PlatformPC;
using Rewired;
using Rewired.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The objects the boot and menu scenes hold for input, built as the host's scenes build them.
    internal static class InputRig
    {
        public static string NewDataFolder()
        {
            // A new folder on every call keeps each test's saved settings apart. A test that wants
            // a reload passes the same folder to Boot twice.
            string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // The boot scene: RewiredBootstrapper makes the Rewired input manager prefab (InputManager,
        // its PlayerPrefs data store and the game's PressureInputManager).
        public static void Boot(string dataFolder = null)
        {
            EngineDriver.Reset();
            EngineDriver.SetDataFolder(dataFolder ?? NewDataFolder());
            // Both player slots, 0 and 1, are stopped before the new input manager exists, so no
            // shake from an earlier test reaches this one.
            PressureInputManager.StopShakeController(0);
            PressureInputManager.StopShakeController(1);

            GameObject prefab = new GameObject("RewiredInputManager");
            // Each object is kept inactive while its components are added and their fields set.
            // Unity runs Awake and OnEnable on AddComponent only for active objects, so the
            // components first wake on SetActive(true) with their fields already filled.
            prefab.SetActive(false);
            prefab.AddComponent<Rewired.InputManager>();
            prefab.AddComponent<UserDataStore_PlayerPrefs>();
            prefab.AddComponent<PressureInputManager>();
            EngineDriver.MakePrefab(prefab);

            GameObject boot = new GameObject("Boot");
            boot.SetActive(false);
            RewiredBootstrapper bootstrapper = boot.AddComponent<RewiredBootstrapper>();
            bootstrapper.PreloadPreloaderScene = false;
            bootstrapper.RewiredInputManagerPrefab = prefab;
            boot.SetActive(true);
            // Awake ran when the object was activated. Start and the first update need a frame,
            // and the tests read PlayerOne right after Boot.
            EngineDriver.RunFrame();
        }

        // StringToIconManager with its sprite sheets, as the start screen's prefab holds it.
        public static StringToIconManager Icons()
        {
            GameObject go = new GameObject("StringToIconManager");
            go.SetActive(false);
            StringToIconManager icons = go.AddComponent<StringToIconManager>();
            icons.KeyBoardIcons = Sheet("KeyboardIcons");
            icons.XboxIcons = Sheet("XboxIcons");
            icons.PSIcons = Sheet("PSIcons");
            icons.Wii = Sheet("WiiIcons");
            icons.Steam = Sheet("SteamIcons");
            icons.IconsGeneral = Sheet("GeneralIcons");
            go.SetActive(true);
            return icons;
        }

        public static KeyTipManager KeyTips(params KeyTipManager.KeyTriplet[] keys)
        {
            GameObject go = new GameObject("KeyTipManager");
            go.SetActive(false);
            KeyTipManager tips = go.AddComponent<KeyTipManager>();
            tips.KeyFields = keys;
            go.SetActive(true);
            return tips;
        }

        public static LocalizationManager Localization(Languages language)
        {
            GameObject go = new GameObject("LocalizationManager");
            go.SetActive(false);
            LocalizationManager loc = go.AddComponent<LocalizationManager>();
            loc.OverrideFetchOSLanguage = true;
            loc.OverrideLanguage = language;
            go.SetActive(true);
            return loc;
        }

        // A LocalizedText on a TextMeshProUGUI, inactive until the caller shows it.
        public static LocalizedText Text(StringIdentifier id, Transform parent = null)
        {
            GameObject go = new GameObject(id.ToString());
            go.SetActive(false);
            go.transform.SetParent(parent);
            go.AddComponent<TextMeshProUGUI>();
            LocalizedText text = go.AddComponent<LocalizedText>();
            text.stringIDEnum = id;
            return text;
        }

        public static Sprite Sprite(string name)
        {
            // A 4×4 texture with a rect over all of it and the pivot at the bottom-left corner.
            // Tests compare sprites with Assert.Same, so the name only aids reading.
            Sprite s = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            s.name = name;
            return s;
        }

        static TMP_SpriteAsset Sheet(string name)
        {
            TMP_SpriteAsset sheet = ScriptableObject.CreateInstance<TMP_SpriteAsset>();
            sheet.name = name;
            return sheet;
        }
    }

    public class InputTests
    {
        /// <summary>
        /// These are element indices on the simulated joystick.
        /// </summary>
        const int StickLeftX = 0, StickRightX = 2, ButtonA = 6, ButtonB = 7;

        [Fact]
        public void AnActionOnTheKeyboardOrAJoystickOfPlayerOneReachesTheGame()
        {
            InputRig.Boot();
            Assert.NotNull(PressureInputManager.PlayerOne);

            ReInputDriver.HoldAction("Front Slot");
            EngineDriver.RunFrame();
            // GetButtonDown is true only on the first frame of a hold. On the next frame it turns
            // false while GetButton stays true.
            Assert.True(PressureInputManager.PlayerOne.GetButtonDown("Front Slot"));
            Assert.True(PressureInputManager.AnyPlayer.GetButtonDown("Front Slot"));
            EngineDriver.RunFrame();
            Assert.False(PressureInputManager.PlayerOne.GetButtonDown("Front Slot"));
            Assert.True(PressureInputManager.AnyPlayer.GetButton("Front Slot"));
            ReInputDriver.ReleaseAction("Front Slot");
            EngineDriver.RunFrame();
            Assert.False(PressureInputManager.PlayerOne.GetButton("Front Slot"));

            Joystick pad = ReInputDriver.ConnectJoystick("XInput Gamepad");
            ReInputDriver.SetAxis(pad, StickLeftX, -0.6f);
            ReInputDriver.PressButton(pad, ButtonA);
            EngineDriver.RunFrame();
            // Precision 3 compares after rounding to three decimals, which allows for float
            // rounding in the axis value.
            Assert.Equal(-0.6f, PressureInputManager.PlayerOne.GetAxis("Move Horizontal"), 3);
            Assert.Equal(-0.6f, PressureInputManager.AnyPlayer.GetAxis("Move Horizontal"), 3);
            Assert.True(PressureInputManager.PlayerOne.GetButtonDown("Submit"));
            Assert.Equal(ControllerType.Joystick, PressureInputManager.GetPlayerInputType(0));
            Assert.False(PressureInputManager.KeyboardUsedAsInput());
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void ASecondJoysticksPressDropsPlayerTwoInAndCancelDropsItOut()
        {
            InputRig.Boot();
            InputRig.Icons();
            InputRig.KeyTips();
            InputRig.Localization(Languages.en);
            Joystick first = ReInputDriver.ConnectJoystick("XInput Gamepad");
            Joystick second = ReInputDriver.ConnectJoystick("Sony DualShock 4");

            GameObject joinGo = new GameObject("JoinInfo");
            joinGo.SetActive(false);
            JoinInfo join = joinGo.AddComponent<JoinInfo>();
            join.JoinText = InputRig.Text(StringIdentifier.MainMenu_Continue, joinGo.transform);
            join.LeaveText = InputRig.Text(StringIdentifier.MainMenu_NewGame, joinGo.transform);
            joinGo.SetActive(true);

            // The keyboard was used last: player one plays on it and both pads are free to join.
            EngineDriver.PressKey(KeyCode.Return);
            EngineDriver.RunFrame();
            EngineDriver.ReleaseKey(KeyCode.Return);
            PressureInputManager.AssignLastActiveControllerToPlayerOne();
            PressureInputManager.InitJoinInfo();
            EngineDriver.RunFrame();
            Assert.Equal(ControllerType.Keyboard, PressureInputManager.GetPlayerInputType(0));
            Assert.False(PressureInputManager.PlayerOne.controllers.ContainsController(first));
            Assert.True(join.JoinText.gameObject.activeSelf);

            // Press and release both happen before the frame runs, so a single-frame tap is enough
            // to drop in.
            ReInputDriver.PressButton(second, ButtonA);
            ReInputDriver.ReleaseButton(second, ButtonA);
            EngineDriver.RunFrame();
            Assert.True(PressureInputManager.PlayerTwoActive);
            Assert.True(PressureInputManager.PlayerTwo.controllers.ContainsController(second));
            Assert.False(PressureInputManager.PlayerOne.controllers.ContainsController(second));
            Assert.False(join.JoinText.gameObject.activeSelf);
            Assert.True(join.LeaveText.gameObject.activeSelf);

            // Player two's stick now moves player two only.
            ReInputDriver.SetAxis(second, StickLeftX, 0.5f);
            EngineDriver.RunFrame();
            Assert.Equal(0.5f, PressureInputManager.PlayerTwo.GetAxis("Move Horizontal"), 3);
            // This is an exact zero: player one is on the keyboard and gets nothing from player
            // two's stick.
            Assert.Equal(0f, PressureInputManager.PlayerOne.GetAxis("Move Horizontal"));
            // The stick is centred again so the value doesn't carry into the drop-out below.
            ReInputDriver.SetAxis(second, StickLeftX, 0f);

            ReInputDriver.PressButton(second, ButtonB);
            ReInputDriver.ReleaseButton(second, ButtonB);
            // Two frames are run because the drop-out is only expected to have settled by the
            // second one.
            EngineDriver.RunFrames(2);
            Assert.False(PressureInputManager.PlayerTwoActive);
            // Player one plays on the keyboard: the pad stays free to join with.
            Assert.False(PressureInputManager.PlayerOne.controllers.ContainsController(second));
            Assert.True(join.JoinText.gameObject.activeSelf);
            Assert.False(join.LeaveText.gameObject.activeSelf);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void KeyTipsAndIconTagsFollowTheDeviceLastUsed()
        {
            InputRig.Boot();
            StringToIconManager icons = InputRig.Icons();
            Sprite keyboardEnter = InputRig.Sprite("enter"), xboxA = InputRig.Sprite("xb_a");
            KeyTipManager tips = InputRig.KeyTips(new KeyTipManager.KeyTriplet { KeyIdentifier = "Submit", KeyboardIcon = keyboardEnter, XBoxIcon = xboxA });
            GameObject tipGo = new GameObject("Tip");
            tipGo.SetActive(false);
            Image image = tipGo.AddComponent<Image>();
            KeyTip tip = tipGo.AddComponent<KeyTip>();
            tip.KeyId = "Submit";
            tipGo.SetActive(true);
            Joystick pad = ReInputDriver.ConnectJoystick("XInput Gamepad");
            EngineDriver.RunFrame();
            // No pad has been pressed yet, so the tip shows the keyboard icon.
            Assert.Same(keyboardEnter, image.sprite);

            ReInputDriver.PressButton(pad, ButtonA);
            EngineDriver.RunFrame();
            Assert.Equal(KeyTipManager.KeyCategory.XBox, tips.GetCurrentKeyCategory(0));
            Assert.Same(xboxA, image.sprite);
            string text = "{input_join} {icon_gamepad}";
            icons.TranslateIconTags(ref text);
            // An exact match pins both the sheet name and the sprite name of each tag.
            Assert.Equal("<sprite=\"XboxIcons\" name=\"keysheet_xb1_0\"> <sprite=\"GeneralIcons\" name=\"icons_general_5\">", text);
            ReInputDriver.ReleaseButton(pad, ButtonA);

            EngineDriver.PressKey(KeyCode.Return);
            EngineDriver.RunFrame();
            EngineDriver.ReleaseKey(KeyCode.Return);
            Assert.Equal(KeyTipManager.KeyCategory.Keyboard, tips.GetCurrentKeyCategory(0));
            Assert.Same(keyboardEnter, image.sprite);
            text = "{input_join}";
            icons.TranslateIconTags(ref text);
            // Only the sheet and the prefix are fixed; the rest of the name depends on the
            // keyboard binding.
            Assert.StartsWith("<sprite=\"KeyboardIcons\" name=\"keysheet_pc_", text);
            Assert.Empty(EngineDriver.Exceptions);
        }

        static ControllerSetting RebindButton(string action, SettingsPanel panel)
        {
            GameObject go = new GameObject(action);
            go.SetActive(false);
            ControllerSetting setting = go.AddComponent<ControllerSetting>();
            setting.ActionName = action;
            setting.AxisContribution = Pole.Positive;
            setting.ControllerType = ControllerType.Keyboard;
            setting.ButtonDescription = go.AddComponent<Text>();
            setting.RebindingIndication = new GameObject("Rebinding");
            setting.ParentPanel = panel;
            go.SetActive(true);
            return setting;
        }

        static void Tap(KeyCode key)
        {
            EngineDriver.PressKey(key);
            EngineDriver.RunFrame();
            EngineDriver.ReleaseKey(key);
        }

        [Fact]
        public void ARebindWaitsForTheNextKeyRemovesTheDuplicateAndSurvivesAReload()
        {
            string data = InputRig.NewDataFolder();
            InputRig.Boot(data);
            InputRig.Icons();
            InputRig.KeyTips();
            GameObject panelGo = new GameObject("ControlsPanel");
            panelGo.SetActive(false);
            ControllerSettingFunctions functions = panelGo.AddComponent<ControllerSettingFunctions>();
            ControllerSetting front = RebindButton("Front Slot", panelGo.GetComponent<SettingsPanel>());
            ControllerSetting rear = RebindButton("Rear Slot", panelGo.GetComponent<SettingsPanel>());
            EngineDriver.RunFrame();
            // These are the default keys, Q for Front Slot and E for Rear Slot. The rebind and the
            // reset below rely on them.
            Assert.Equal("Q", front.ButtonDescription.text);
            Assert.Equal("E", rear.ButtonDescription.text);

            // Front Slot takes E, which Rear Slot loses.
            front.Activate();
            // The input lock is expected within three frames of activation.
            EngineDriver.RunFrames(3);
            Assert.True(MainMenuInput.inputLocked);
            Tap(KeyCode.E);
            // The lock is expected to lift within 0.3 s of the key, not on the same frame.
            EngineDriver.RunSeconds(0.3f);
            Assert.False(MainMenuInput.inputLocked);
            Assert.Equal("E", front.ButtonDescription.text);
            // An empty description means E was taken away from Rear Slot rather than shared.
            Assert.Equal("", rear.ButtonDescription.text);
            Tap(KeyCode.E);
            Assert.True(PressureInputManager.PlayerOne.GetButtonDown("Front Slot"));
            Assert.False(PressureInputManager.PlayerOne.GetButton("Rear Slot"));

            // A reload reads the bindings back from PlayerPrefs.
            InputRig.Boot(data);
            Tap(KeyCode.E);
            Assert.True(PressureInputManager.PlayerOne.GetButtonDown("Front Slot"));
            Tap(KeyCode.Q);
            Assert.False(PressureInputManager.PlayerOne.GetButton("Front Slot"));

            panelGo = new GameObject("ControlsPanel");
            panelGo.SetActive(false);
            // This panel is never activated; RestoreKeyboardDefaults is called directly on an
            // inactive component.
            functions = panelGo.AddComponent<ControllerSettingFunctions>();
            functions.RestoreKeyboardDefaults();
            Tap(KeyCode.Q);
            Assert.True(PressureInputManager.PlayerOne.GetButtonDown("Front Slot"));
            Tap(KeyCode.E);
            Assert.True(PressureInputManager.PlayerOne.GetButtonDown("Rear Slot"));
            Assert.Empty(EngineDriver.Exceptions);
        }

        // Player one with a gamepad, and the controls panel's functions with the stick layout at 0.
        private static ControllerSettingFunctions PadAndControlsPanel(out Joystick pad)
        {
            InputRig.Boot();
            InputRig.KeyTips();
            pad = ReInputDriver.ConnectJoystick("XInput Gamepad");
            GameObject panelGo = new GameObject("ControlsPanel");
            panelGo.SetActive(false);
            ControllerSettingFunctions functions = panelGo.AddComponent<ControllerSettingFunctions>();
            // PlayerStickSettings is static and outlives a test, so the layout is set to 0 here
            // rather than taken from an earlier test.
            ControllerSettingFunctions.PlayerStickSettings[0] = 0;
            return functions;
        }

        [Fact]
        public void StickSwapSteeringModeAndVibrationAreSavedAndReadBack()
        {
            ControllerSettingFunctions functions = PadAndControlsPanel(out Joystick pad);

            // Layout 1 puts Move Horizontal on the right stick, so Aim Horizontal reads 0 for the
            // same input.
            functions.SetControllerStickConfiguration(1);
            ReInputDriver.SetAxis(pad, StickRightX, 0.8f);
            EngineDriver.RunFrame();
            Assert.Equal(0.8f, PressureInputManager.PlayerOne.GetAxis("Move Horizontal"), 3);
            Assert.Equal(0f, PressureInputManager.PlayerOne.GetAxis("Aim Horizontal"));

            functions.RestoreGamepadDefaults();
            EngineDriver.RunFrame();
            Assert.Equal(0.8f, PressureInputManager.PlayerOne.GetAxis("Aim Horizontal"), 3);

            functions.SetControllerStickConfiguration(1);
            // The static value is cleared first, so the 1 asserted below can only come from
            // PlayerPrefs.
            ControllerSettingFunctions.PlayerStickSettings[0] = 0;
            functions.LoadControllerSettings();
            Assert.Equal(1, ControllerSettingFunctions.PlayerStickSettings[0]);
            Assert.Equal(1, PlayerPrefs.GetInt("PlayerOneStickSetting"));

            functions.SetSteeringMode(1);
            functions.SetControllerVibration(1);
            SettingsData.SaveUISettings(true);
            // The file is written on a worker task.
            string config = Path.Combine(Application.persistentDataPath, "config.ini");
            // Waits up to 200 × 10 ms = 2 s until the file exists and is non-empty. An existing
            // file of length zero counts as not written yet. On a timeout the loop just ends, and
            // the asserts below fail.
            for (int i = 0; i < 200 && !(File.Exists(config) && new FileInfo(config).Length > 0); i++)
            {
                System.Threading.Thread.Sleep(10);
            }
            SettingsData.sCurrentSettings = new SettingsData.SettingFields();
            SettingsData.LoadSettings();
            // The file is read on a worker task too; its callback runs on a later frame.
            for (int i = 0; i < 200 && SettingsData.sCurrentSettings.SteeringMode != 1; i++)
            {
                System.Threading.Thread.Sleep(10);
                EngineDriver.RunFrame();
            }
            Assert.Equal(1, SettingsData.sCurrentSettings.SteeringMode);
            // Setting vibration to 1 reads back as VibrationOne false.
            Assert.False(SettingsData.sCurrentSettings.VibrationOne);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void AfterRestoringGamepadDefaultsTheSwappedStickLayoutCanBeChosenAgain()
        {
            ControllerSettingFunctions functions = PadAndControlsPanel(out Joystick pad);
            functions.SetControllerStickConfiguration(1);
            functions.RestoreGamepadDefaults();
            // Restoring gamepad defaults also writes layout 0 to PlayerPrefs.
            Assert.Equal(0, PlayerPrefs.GetInt("PlayerOneStickSetting"));

            // Move right, aim left again: the right stick moves.
            functions.SetControllerStickConfiguration(1);
            ReInputDriver.SetAxis(pad, StickRightX, 0.8f);
            EngineDriver.RunFrame();
            Assert.Equal(0.8f, PressureInputManager.PlayerOne.GetAxis("Move Horizontal"), 3);
            Assert.Equal(0f, PressureInputManager.PlayerOne.GetAxis("Aim Horizontal"));
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void UnpluggingPlayerOnesJoystickPausesWithTheLostControllerMessageUntilItIsBack()
        {
            InputRig.Boot();
            InputRig.Icons();
            InputRig.Localization(Languages.en);
            GameObject canvasGo = new GameObject("LostControllerCanvas");
            canvasGo.SetActive(false);
            LostControllerCanvas canvas = canvasGo.AddComponent<LostControllerCanvas>();
            canvas.ConnectControllerText = canvasGo.AddComponent<TextMeshProUGUI>();
            foreach (string name in new[] { "Lost", "SignIn", "Failed", "Age", "Completed" })
            {
                GameObject dialogue = new GameObject(name, typeof(RectTransform));
                dialogue.transform.SetParent(canvasGo.transform);
                dialogue.SetActive(false);
            }
            // GetChild relies on the creation order of the five children in the loop above. Each
            // child is made with a RectTransform, so these casts hold.
            canvas.LostControllerDialogue = (RectTransform)canvasGo.transform.GetChild(0);
            canvas.SignInDialogue = (RectTransform)canvasGo.transform.GetChild(1);
            canvas.ConnectionFailedDialogue = (RectTransform)canvasGo.transform.GetChild(2);
            canvas.AgeRatingFailedDialogue = (RectTransform)canvasGo.transform.GetChild(3);
            canvas.CompletedDialogue = (RectTransform)canvasGo.transform.GetChild(4);
            canvasGo.SetActive(true);

            Joystick pad = ReInputDriver.ConnectJoystick("XInput Gamepad");
            ReInputDriver.PressButton(pad, ButtonA);
            ReInputDriver.ReleaseButton(pad, ButtonA);
            EngineDriver.RunFrame();
            Assert.Equal(ControllerType.Joystick, PressureInputManager.GetPlayerInputType(0));

            ReInputDriver.DisconnectJoystick(pad);
            EngineDriver.RunFrame();
            Assert.True(canvas.LostControllerDialogue.gameObject.activeSelf);
            // The game stays paused, with timeScale at 0, for as long as the dialogue is open.
            Assert.Equal(0f, Time.timeScale);
            // Only the identifier is checked for, not the full localized text.
            Assert.Contains("UI_ControllerDisconnect", canvas.ConnectControllerText.text);

            // Reconnecting yields a new Joystick object, so pad is replaced before the ownership
            // check.
            pad = ReInputDriver.ConnectJoystick("XInput Gamepad");
            EngineDriver.RunFrame();
            Assert.False(canvas.LostControllerDialogue.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(PressureInputManager.PlayerOne.controllers.ContainsController(pad));
            Assert.Equal(ControllerType.Joystick, PressureInputManager.GetPlayerInputType(0));
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void InRiverbed1APadsJoinPressSpawnsPlayerTwosBuggyAndItsLeaveRemovesIt()
        {
            LevelTests.StartLevel();
            InputRig.Icons();
            // Player one plays on the keyboard, so the pad plugged in is free to join with.
            ReInputDriver.PressAction("Front Slot");
            EngineDriver.RunFrame();
            Joystick pad = ReInputDriver.ConnectJoystick("XInput Gamepad");
            EngineDriver.RunFrame();
            Assert.True(JoinInfo.Instance.JoinText.gameObject.activeInHierarchy);

            ReInputDriver.PressAction("Submit", pad);
            EngineDriver.RunFrames(2);
            PlayerInformation two = PlayerInformation.playerTwo;
            Assert.NotNull(two);
            Assert.NotSame(PlayerInformation.playerOne, two);
            Assert.True(PressureInputManager.PlayerTwo.controllers.ContainsController(pad));
            Assert.True(PlayerInfoGUI.playerTwo.IsVisible());

            // Leave opens the prompt; Submit confirms it.
            ReInputDriver.PressAction("Select", pad);
            EngineDriver.RunFrames(2);
            Assert.True(GameMenuInput.instance.LeavePromptOpen);
            Assert.NotNull(PlayerInformation.playerTwo);
            ReInputDriver.PressAction("Submit", pad);
            EngineDriver.RunFrames(2);
            Assert.False(GameMenuInput.instance.LeavePromptOpen);
            // Unity's overloaded == reports a destroyed component as null, while Assert.Null only
            // sees a real null reference, so the removal of player two's object is checked this
            // way.
            Assert.True(two == null);
            Assert.False(PressureInputManager.PlayerTwoActive);
            Assert.False(PlayerInfoGUI.playerTwo.IsVisible());
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void Riverbed1StartedWithPlayerTwoShowsItsLeaveText()
        {
            LevelTests.StartLevel();
            // Player two drops in before the scene loads, so the scene's JoinInfo starts with
            // player two already present.
            PressureInputManager.PlayerTwoDropIn(ReInputDriver.ConnectJoystick("XInput Gamepad"));
            UnityEngine.SceneManagement.SceneManager.LoadScene("riverbed1");
            EngineDriver.RunFrames(5);
            Assert.NotNull(PlayerInformation.playerTwo);
            Assert.True(JoinInfo.Instance.LeaveText.gameObject.activeInHierarchy);
            Assert.False(JoinInfo.Instance.JoinText.gameObject.activeInHierarchy);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void AShakeReachesTheJoysticksMotorsEndsAfterItsDurationAndIsSkippedWhenVibrationIsOff()
        {
            InputRig.Boot();
            Joystick pad = ReInputDriver.ConnectJoystick("XInput Gamepad");
            GameObject player = new GameObject("Player");
            player.SetActive(false);
            // Health 100 keeps the player alive. PlayerInformation is disabled because there is no
            // vehicle.
            player.AddComponent<Damageable>().InitialHealth = 100f;
            PlayerInformation.playerOne = player.AddComponent<PlayerInformation>();
            // Only alive here: no vehicle to drive.
            PlayerInformation.playerOne.enabled = false;
            player.SetActive(true);
            SettingsData.sCurrentSettings.VibrationOne = true;

            // The shake lasts 0.5 s on motors 0.3 and 0.7. After 0.6 s, which is past 0.5, both
            // motors must read 0.
            Assert.NotNull(PressureInputManager.ShakeController(0, 0.5f, 0.3f, 0.7f));
            EngineDriver.RunFrame();
            Assert.Equal(0.3f, pad.GetVibration(0), 3);
            Assert.Equal(0.7f, pad.GetVibration(1), 3);
            EngineDriver.RunSeconds(0.6f);
            Assert.Equal(0f, pad.GetVibration(0));
            Assert.Equal(0f, pad.GetVibration(1));

            SettingsData.sCurrentSettings.VibrationOne = false;
            // With vibration off, no shake is started and null is returned.
            Assert.Null(PressureInputManager.ShakeController(0, 0.5f, 1f, 1f));
            EngineDriver.RunFrame();
            Assert.Equal(0f, pad.GetVibration(0));
            // sCurrentSettings is static; vibration is switched back on so later tests start with
            // it enabled.
            SettingsData.sCurrentSettings.VibrationOne = true;
            Assert.Empty(EngineDriver.Exceptions);
        }
    }
}
