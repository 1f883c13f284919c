// Prefabs of the managers the start instantiates: the Rewired input manager (with the game's input hub),
// the localization manager and the key-tip manager (with the icon manager). Built once per engine reset.
using System.Collections.Generic;
using UnityEngine;

public static class ManagerPrefabs
{
    /// <summary>
    /// Rewired's InputManager with its PlayerPrefs data store, and the game's PressureInputManager.
    /// </summary>
    public static GameObject MakeRewiredInputManager()
    {
        return UiKit.Cached("Rewired Input Manager", () => UiKit.Root("Rewired Input Manager",
            typeof(Rewired.InputManager), typeof(Rewired.Data.UserDataStore_PlayerPrefs), typeof(PressureInputManager)));
    }

    /// <summary>
    /// The build date asset: the date the game's scripts were built.
    /// </summary>
    public static BuildDateContainer BuildDate()
    {
        BuildDateContainer date = ScriptableObject.CreateInstance<BuildDateContainer>();
        date.SetDate(System.IO.File.GetLastWriteTime(typeof(RewiredBootstrapper).Assembly.Location));
        return date;
    }

    public static LocalizationManager MakeLocalizationManager()
    {
        return UiKit.Cached("LocalizationManager", () => UiKit.Root("LocalizationManager", typeof(LocalizationManager)))
            .GetComponent<LocalizationManager>();
    }

    public static KeyTipManager MakeKeyTipManager()
    {
        return UiKit.Cached("KeyTipManager", () =>
        {
            GameObject root = UiKit.Root("KeyTipManager");
            KeyTipManager manager = root.AddComponent<KeyTipManager>();
            manager.pointerTextureSoftware = new Texture2D(64, 64);
            manager.crosshairTextureSoftware = new Texture2D(64, 64);
            manager.pointerTextureHardware = new Texture2D(32, 32);
            manager.crosshairTextureHardware = new Texture2D(32, 32);
            manager.softwarePointerSizes = new[] { 32, 48, 64 };
            // The icon sheets the key tips and localized texts turn input tags into.
            StringToIconManager icons = root.AddComponent<StringToIconManager>();
            icons.KeyBoardIcons = Sheet("KeyboardIcons");
            icons.XboxIcons = Sheet("XboxIcons");
            icons.PSIcons = Sheet("PSIcons");
            icons.Wii = Sheet("WiiIcons");
            icons.Steam = Sheet("SteamIcons");
            icons.IconsGeneral = Sheet("GeneralIcons");
            return root;
        }).GetComponent<KeyTipManager>();
    }

    private static TMPro.TMP_SpriteAsset Sheet(string name)
    {
        TMPro.TMP_SpriteAsset sheet = ScriptableObject.CreateInstance<TMPro.TMP_SpriteAsset>();
        sheet.name = name;
        return sheet;
    }
}
