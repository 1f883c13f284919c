// Prefabs the menus instantiate: the loading screen and the PC settings panel.
// Built once per engine reset.
using System.Collections.Generic;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class MenuPrefabs
{
    /// <summary>
    /// The loading screen: ScenePreloader with its loading / continue / hint objects and camera, and
    /// RandomLoadingScreen with eleven blank pictures.
    /// </summary>
    public static GameObject MakeLoadingScreen()
    {
        return UiKit.Cached("LoadingScreen", () =>
        {
            GameObject root = UiKit.Root("LoadingScreen", typeof(RectTransform), typeof(Canvas));
            Transform t = root.transform;
            ScenePreloader preloader = root.AddComponent<ScenePreloader>();
            RandomLoadingScreen random = root.AddComponent<RandomLoadingScreen>();

            random.loadingImage = UiKit.Picture("LoadingImage", t);
            // Eleven blank sprites, named "loading_0" to "loading_10".
            random.loadingImages = new Sprite[11];
            for (int i = 0; i < random.loadingImages.Length; i++)
            {
                random.loadingImages[i] = UiKit.BlankSprite("loading_" + i);
            }
            preloader.Loading = UiKit.Label("Loading", t, "Loading...").gameObject;
            preloader.Continue = UiKit.Label("Continue", t, "Press Submit to continue").gameObject;
            preloader.Hint = UiKit.Picture("Hint", t).gameObject;
            preloader.HintText = UiKit.Rect("HintText", t);
            random.LoadingHint_TMP = preloader.HintText.AddComponent<TextMeshProUGUI>();
            preloader.Camera = new GameObject("LoadingCamera", typeof(Camera));
            preloader.Camera.transform.SetParent(t, false);
            // AudioMixer is not public, so it is set by reflection. If the field is renamed,
            // GetField returns null and this line throws NullReferenceException.
            typeof(ScenePreloader).GetField("AudioMixer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(preloader, UiKit.Mixer);
            return root;
        });
    }

    /// <summary>
    /// The PC settings panel: three pages (video, audio and interface, controller) of setting rows, each
    /// wired to SettingsMenuInput, SettingsData or ControllerSettingFunctions as the inspector held them.
    /// </summary>
    public static GameObject MakeSettingsPanel()
    {
        return UiKit.Cached("SettingsPanel_PC", () =>
        {
            GameObject root = UiKit.Root("SettingsPanel_PC", typeof(RectTransform), typeof(Animator));
            Transform t = root.transform;
            SubMenu sub = root.AddComponent<SubMenu>();
            // Cancel_CR closes the panel once the video settings are restored.
            sub.DisableGameObjectOnCancel = false;
            SettingsMenuInput menu = root.AddComponent<SettingsMenuInput>();
            // Cancel on the submenu goes to the settings input.
            sub.OnCancel.AddListener(menu.OnCancel);
            menu.Selection = UiKit.Picture("PageSelection", t).rectTransform;
            menu.SelectorAnimator = menu.Selection.gameObject.AddComponent<Animator>();
            string[] pages = { "Video", "Audio", "Controls" };
            menu.MenuPoints = new RectTransform[pages.Length];
            menu.MenuPanels = new CanvasGroup[pages.Length];
            for (int i = 0; i < pages.Length; i++)
            {
                menu.MenuPoints[i] = UiKit.Label(pages[i] + "Tab", t, pages[i]).rectTransform;
                // The three tabs sit 300 apart at y 400: x -300, 0 and 300.
                menu.MenuPoints[i].anchoredPosition = new Vector2(-300 + 300 * i, 400);
                menu.MenuPanels[i] = UiKit.Rect(pages[i] + "Panel", t, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
                // Only the video page starts visible.
                menu.MenuPanels[i].gameObject.SetActive(i == 0);
            }

            // Video page.
            Transform video = menu.MenuPanels[0].transform;
            // Each page keeps its own list of rows. Row places each new row 60 below the last one
            // added to that list.
            var rows = new List<AbstractSetting>();
            menu.ResolutionSet = Row<ResolutionSetting>(video, "Resolution", rows);
            menu.DisplaySet = Row<DisplaySetting>(video, "Display", rows);
            menu.FullscreenSet = Choice(video, "Fullscreen", rows, menu.SetFullscreen, "Off", "On");
            menu.VSyncSet = Choice(video, "VSync", rows, menu.SetVsync, "Off", "On");
            menu.TextureResSet = Choice(video, "TextureResolution", rows, menu.SetTextureResolution, "Low", "Medium", "High");
            menu.ShadowQualSet = Choice(video, "ShadowQuality", rows, menu.SetShadowQuality, "Off", "Low", "Medium", "High", "Very high", "Ultra");
            menu.PostFXSet = Choice(video, "PostEffects", rows, menu.SetPostFX, "Off", "On");
            menu.AntialiasSet = Choice(video, "Antialiasing", rows, menu.SetAnitAliasing, "Off", "FXAA", "SMAA", "TAA");
            menu.AnisoSet = Choice(video, "AnisotropicFilter", rows, menu.SetAniso, "Off", "On");
            BrightnessSetting brightness = Row<BrightnessSetting>(video, "Brightness", rows);
            brightness.RampDisplay = UiKit.Picture("Ramp", brightness.transform);
            brightness.ButtonUp = UiKit.Button("Up", brightness.transform);
            brightness.ButtonDown = UiKit.Button("Down", brightness.transform);
            menu.CursorSet = Choice(video, "Cursor", rows, menu.SetCursorSettings, "Hardware", "Software");
            // The order of the values sets the index passed to the callback. Here index 0 is "On",
            // unlike most rows.
            menu.ConfinedSet = Choice(video, "ConfinedCursor", rows, menu.SetCursorConfined, "On", "Off");
            menu.DownUnderSet = Choice(video, "DownUnder", rows, menu.SetDownUnderSettings, "Off", "On");
            // The Apply row and the Apply button run the same two listeners, in the order they
            // were added: video first, then saving.
            TriggerSetting apply = Row<TriggerSetting>(video, "Apply", rows);
            apply.OnActivate.AddListener(menu.ApplyVideoSettings);
            apply.OnActivate.AddListener(menu.SaveAudioSettings);
            SettingsPanel videoPanel = Page(menu.MenuPanels[0].gameObject, rows);
            videoPanel.ApplyButton = UiKit.Button("ApplyButton", video);
            videoPanel.ApplyButton.gameObject.AddComponent<CanvasGroup>();
            videoPanel.ApplyButton.onClick.AddListener(menu.ApplyVideoSettings);
            videoPanel.ApplyButton.onClick.AddListener(menu.SaveAudioSettings);
            videoPanel.BackButton = UiKit.Button("BackButton", video);
            videoPanel.BackButton.onClick.AddListener(sub.CancelMenu);

            // Audio and interface page.
            Transform audio = menu.MenuPanels[1].transform;
            // A fresh list, so the audio page's rows start again at y 0.
            rows = new List<AbstractSetting>();
            menu.MasterVolSet = Volume(audio, "MasterVolume", "MasterVolume", "Master", rows, menu.SetMasterAudioVolume);
            menu.MusicVolSet = Volume(audio, "MusicVolume", "MusicVolume", "Music", rows, menu.SetMusicAudioVolume);
            menu.EffectVolSet = Volume(audio, "EffectsVolume", "FXVolume", "FX", rows, menu.SetEffectsAudioVolume);
            MouseSensitivitySetting mouse = Row<MouseSensitivitySetting>(audio, "MouseSensitivity", rows);
            mouse.RampDisplay = UiKit.Picture("Ramp", mouse.transform);
            PaddingSetting padding = Row<PaddingSetting>(audio, "UIPadding", rows);
            padding.ButtonUp = UiKit.Button("Up", padding.transform);
            padding.ButtonDown = UiKit.Button("Down", padding.transform);
            padding.SettingDisplayText = UiKit.Label("Value", padding.transform, "");
            // The frame the padding setting moves; shown only while its row is selected.
            UIPadding frame = UiKit.Rect("UIPaddingFrame", t, typeof(Image)).AddComponent<UIPadding>();
            frame.MaxPadding = 50f;
            // The frame's image starts disabled.
            frame.GetComponent<Image>().enabled = false;
            TriggerSetting saveAudio = Row<TriggerSetting>(audio, "Apply", rows);
            saveAudio.OnActivate.AddListener(menu.SaveAudioSettings);
            Page(menu.MenuPanels[1].gameObject, rows);

            // Controller page.
            ControlsPage(menu.MenuPanels[2].gameObject);
            return root;
        });
    }

    // The actions a player may rebind (Rewired's user-assignable ones), each direction of an axis
    // its own row; a gamepad's sticks are set by the stick layout row instead.
    private static readonly (string row, string action, Pole pole, bool gamepad)[] sRebindRows =
    {
        ("Accelerate", "Accelerate", Pole.Positive, true),
        ("Brake", "Brake", Pole.Positive, true),
        ("SteerLeft", "Move Horizontal", Pole.Negative, false),
        ("SteerRight", "Move Horizontal", Pole.Positive, false),
        ("MoveUp", "Move Vertical", Pole.Positive, false),
        ("MoveDown", "Move Vertical", Pole.Negative, false),
        ("AimLeft", "Aim Horizontal", Pole.Negative, false),
        ("AimRight", "Aim Horizontal", Pole.Positive, false),
        ("AimUp", "Aim Vertical", Pole.Positive, false),
        ("AimDown", "Aim Vertical", Pole.Negative, false),
        ("Shoot", "Shoot", Pole.Positive, true),
        ("FrontSlot", "Front Slot", Pole.Positive, true),
        ("RearSlot", "Rear Slot", Pole.Positive, true),
        ("TopSlot", "Top Slot", Pole.Positive, true),
        ("BottomSlot", "Bottom Slot", Pole.Positive, true),
        ("PressureTransfer", "Pressure Transfer", Pole.Positive, true),
    };

    /// <summary>
    /// The controller page: the device picker and the steering rows on top, then the rows of the
    /// device it picked (group 0 a gamepad's, group 1 the keyboard and mouse): a rebinding row per
    /// action a player may rebind and a row restoring the device's defaults.
    /// </summary>
    private static void ControlsPage(GameObject controls)
    {
        Transform t = controls.transform;
        SettingsPanel panel = controls.AddComponent<SettingsPanel>();
        ControllerSettingFunctions functions = controls.AddComponent<ControllerSettingFunctions>();
        // Hidden until there are too few devices to show.
        functions.NotEnoughDevicesInfo = UiKit.Label("NotEnoughDevicesInfo", t, "").gameObject;
        functions.NotEnoughDevicesInfo.SetActive(false);

        var shared = new List<AbstractSetting>();
        // Rows shared by both device groups sit at the top of the page.
        InputDeviceSetting device = Row<InputDeviceSetting>(t, "InputDevice", shared);
        device.OnSwitchInput.AddListener(functions.SwitchInputDevice);
        functions.InputTypeSetting = device;
        AbstractSetting steering = Choice(t, "SteeringMode", shared, functions.SetSteeringMode, "Simple", "Advanced");
        // No callback here. The row is shown or hidden by the steering mode's activator.
        AbstractSetting reverse = Choice(t, "SteeringExtra", shared, null, "Off", "On");
        functions.SteeringSettingsActivator = steering.gameObject.AddComponent<SettingsActivator>();
        functions.SteeringSettingsActivator.ActivatedSettings = new[] { reverse.gameObject };
        steering.OnSwitch.AddListener(functions.SteeringSettingsActivator.ActivateSettings);

        var gamepad = new List<AbstractSetting>();
        // Placed below the shared rows: two rows above puts the area at y -120.
        ScrollRect gamepadArea = ScrollArea(t, "GamepadRows", shared.Count);
        Transform pad = gamepadArea.transform;
        Choice(pad, "Vibration", gamepad, functions.SetControllerVibration, "On", "Off");
        functions.ControllerStickSetting = Choice(pad, "StickLayout", gamepad, functions.SetControllerStickConfiguration, "Move left, aim right", "Move right, aim left");
        var keyboard = new List<AbstractSetting>();
        ScrollRect keyboardArea = ScrollArea(t, "KeyboardRows", shared.Count);
        foreach (var r in sRebindRows)
        {
            // Only button-like actions get a gamepad row. Every action gets a keyboard row,
            // including each direction of an axis.
            if (r.gamepad)
            {
                RebindRow(pad, r.row, r.action, r.pole, ControllerType.Joystick, panel, gamepad);
            }
            RebindRow(keyboardArea.transform, r.row, r.action, r.pole, ControllerType.Keyboard, panel, keyboard);
        }
        Row<TriggerSetting>(pad, "RestoreDefaults", gamepad).OnActivate.AddListener(functions.RestoreGamepadDefaults);
        Row<TriggerSetting>(keyboardArea.transform, "RestoreDefaults", keyboard).OnActivate.AddListener(functions.RestoreKeyboardDefaults);
        // The keyboard group starts hidden, so the gamepad rows show first.
        keyboardArea.gameObject.SetActive(false);
        keyboardArea.verticalScrollbar.gameObject.SetActive(false);

        RectTransform selection = UiKit.Picture("Selection", t).rectTransform;
        // The shared rows are inserted only after the scrolled rows were placed. Inserting them
        // earlier would push every scrolled row 120 lower.
        gamepad.InsertRange(0, shared);
        keyboard.InsertRange(0, shared);
        // Group 0 holds the gamepad rows and group 1 the keyboard rows. Both groups share one
        // selection highlight.
        panel.SettingGroups = new[]
        {
            new SettingsPanel.SettingGroup { settings = gamepad.ToArray(), ScrollArea = gamepadArea, ScrollBar = gamepadArea.verticalScrollbar, Selection = selection },
            new SettingsPanel.SettingGroup { settings = keyboard.ToArray(), ScrollArea = keyboardArea, ScrollBar = keyboardArea.verticalScrollbar, Selection = selection }
        };
    }

    // A scrolled list of rows below the page's first rows, with its scrollbar.
    private static ScrollRect ScrollArea(Transform page, string name, int rowsAbove)
    {
        ScrollRect area = UiKit.Rect(name, page).AddComponent<ScrollRect>();
        RectTransform rect = area.GetComponent<RectTransform>();
        // Uses the same 60 spacing per row as Row.
        rect.anchoredPosition = new Vector2(0, -60 * rowsAbove);
        rect.sizeDelta = new Vector2(800, 600);
        area.verticalScrollbar = UiKit.Rect(name + "Scrollbar", page).AddComponent<Scrollbar>();
        return area;
    }

    // A key-rebinding row: Submit waits for the next key or button, which then drives the action.
    private static void RebindRow(Transform area, string name, string action, Pole pole, ControllerType type, SettingsPanel panel, List<AbstractSetting> rows)
    {
        ControllerSetting setting = Row<ControllerSetting>(area, name, rows);
        setting.ActionName = action;
        setting.AxisContribution = pole;
        setting.ControllerType = type;
        // The button's description reuses the row's value label.
        setting.ButtonDescription = setting.Display;
        setting.ParentPanel = panel;
        setting.RebindingIndication = UiKit.Label("PressAKey", setting.transform, "...").gameObject;
        setting.RebindingIndication.SetActive(false);
    }

    // A setting row of type T with a value label, placed under the page's earlier rows.
    private static T Row<T>(Transform page, string name, List<AbstractSetting> rows) where T : AbstractSetting
    {
        GameObject row = UiKit.Rect(name, page);
        // Placed by the number of rows already in the list: the third row sits at y -120.
        row.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -60 * rows.Count);
        T setting = row.AddComponent<T>();
        UiKit.Label("Name", row.transform, name);
        setting.Display = UiKit.Label("Value", row.transform, "");
        // Added only after its position was computed from the count.
        rows.Add(setting);
        return setting;
    }

    private static AbstractSetting Choice(Transform page, string name, List<AbstractSetting> rows, UnityEngine.Events.UnityAction<int> onSwitch, params string[] values)
    {
        AbstractSetting setting = Row<AbstractSetting>(page, name, rows);
        setting.Settings = values;
        // A null callback is allowed, for rows driven by something else.
        if (onSwitch != null)
        {
            setting.OnSwitch.AddListener(onSwitch);
        }
        return setting;
    }

    private static VolumeSetting Volume(Transform page, string name, string parameter, string group, List<AbstractSetting> rows, UnityEngine.Events.UnityAction<float> onChange)
    {
        VolumeSetting volume = Row<VolumeSetting>(page, name, rows);
        volume.ParameterName = parameter;
        volume.MixerGroup = UiKit.Group(group);
        volume.RampDisplay = UiKit.Picture("Ramp", volume.transform);
        volume.ButtonUp = UiKit.Button("Up", volume.transform);
        volume.ButtonDown = UiKit.Button("Down", volume.transform);
        volume.OnVolumeChange.AddListener(onChange);
        return volume;
    }

    // The page's SettingsPanel with one group of rows and its selection highlight.
    private static SettingsPanel Page(GameObject page, List<AbstractSetting> rows)
    {
        SettingsPanel panel = page.AddComponent<SettingsPanel>();
        panel.SettingGroups = new[]
        {
            new SettingsPanel.SettingGroup { settings = rows.ToArray(), Selection = UiKit.Picture("Selection", page.transform).rectTransform }
        };
        return panel;
    }
}
