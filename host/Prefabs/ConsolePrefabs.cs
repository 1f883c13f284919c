// The developer console's canvas as a level scene holds it (command table, output, debug monitors, playtest overlay,
// the prefabs it spawns), and the cheat menu prefab (ConsoleCheats with its entries).
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class ConsolePrefabs
{
    /// <summary>
    /// Builds the console's scene object, active. Commands are the target method's name with a
    /// lower-case first letter ("help" prints the table).
    /// </summary>
    public static GameConsole Build()
    {
        GameObject go = new GameObject("GameConsole", typeof(RectTransform));
        // Built inactive so that no component's Awake or OnEnable runs until every reference below
        // is wired; the object is activated only at the end.
        go.SetActive(false);
        go.AddComponent<Canvas>();
        go.AddComponent<CanvasScaler>().referenceResolution = new Vector2(GameConsole.cReferenceResolutionWidth, GameConsole.cReferenceResolutionHeight);
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(GameConsole.cReferenceResolutionWidth, GameConsole.cReferenceResolutionHeight);
        go.AddComponent<Animator>();
        GameConsole console = go.AddComponent<GameConsole>();
        go.AddComponent<ScreenGrabber>();
        console.ToggleConsoleKey = KeyCode.F1;
        console.ScrollIncrement = 40f;

        console.ConsolePanel = Child(go, "ConsolePanel");
        console.InputArea = Child(console.ConsolePanel, "InputArea").AddComponent<InputField>();
        console.InputArea.onValueChanged.AddListener(console.ClearSubString);
        console.InputArea.onEndEdit.AddListener(console.EvaluateFromUI);
        console.ScrollView = Child(console.ConsolePanel, "ScrollView").AddComponent<ScrollRect>();
        console.OutputArea = Child(console.ScrollView.gameObject, "Output").AddComponent<Text>();
        console.FadeToBlackImage = Child(go, "FadeToBlack").AddComponent<Image>();
        // The fade image starts hidden.
        console.FadeToBlackImage.gameObject.SetActive(false);
        console.ScoreGUI = Child(go, "ScoreGUI");
        UIPadding padding = Child(go, "SafeArea").AddComponent<UIPadding>();
        padding.MaxPadding = 100f;

        // Each monitor gets its inspector slots filled with children of its own, then starts
        // hidden.
        console.PhysicsMonitor = Filled<PhysicsMonitor>(go, "PhysicsMonitor").gameObject;
        console.PhysicsMonitor.SetActive(false);
        console.SpawnMonitor = Filled<NPCSpawnMonitor>(go, "SpawnMonitor").gameObject;
        console.SpawnMonitor.SetActive(false);
        PlaytestGUI playtest = Filled<PlaytestGUI>(go, "PlaytestGUI");
        console.PlayTestGUI = playtest.gameObject;
        console.PlayTestGUI.SetActive(false);

        console.weaponDatabase = Weapons.Database();
        console.AllBuggyAddonPrefabs = AddonPrefabs(console.weaponDatabase);
        console.EntityInfoPrefab = EntityInfo();
        GameObject aiKey = new GameObject("AiKeyInfo");
        // Kept inactive while its parts are added, so the indicator never wakes before Line and
        // the marker are set.
        aiKey.SetActive(false);
        AITargetIndicator indicator = aiKey.AddComponent<AITargetIndicator>();
        indicator.Line = aiKey.AddComponent<LineRenderer>();
        indicator.TargetPositionMarker = Child(aiKey, "Marker").transform;
        console.AiKeyInfoPrefab = EngineDriver.MakePrefab(aiKey);
        GameObject zeus = new GameObject("WrathOfZeus");
        // Inactive before the particle system is added, so it does not play when created.
        zeus.SetActive(false);
        zeus.AddComponent<ParticleSystem>();
        console.autokillEnemiesEffectPrefab = EngineDriver.MakePrefab(zeus);
        // The table is assigned last, after every prefab a command could spawn already exists.
        console.Commands = CommandTable();

        // Activating here runs the console's Awake and OnEnable with every field already set.
        go.SetActive(true);
        return console;
    }

    /// <summary>
    /// The cheat menu prefab: ConsoleCheats on the root, its hidden panel with the seven entries
    /// (unlock all, world, level, load, godmode, equip preset, close) and the selector.
    /// </summary>
    public static GameObject CheatMenu()
    {
        GameObject root = new GameObject("CheatMenu", typeof(RectTransform));
        root.SetActive(false);
        ConsoleCheats cheats = root.AddComponent<ConsoleCheats>();
        cheats.CheatMenu = Child(root, "Panel");
        cheats.CheatMenu.SetActive(false);
        // The order here fixes the index of each entry in MenuPoints.
        string[] entries = { "ALL LEVELS", "RB", "01", "LOAD", "OFF", "EQUIP", "CLOSE" };
        cheats.MenuPoints = new RectTransform[entries.Length];
        for (int i = 0; i < entries.Length; i++)
        {
            Text text = Child(cheats.CheatMenu, "Entry" + i).AddComponent<Text>();
            text.text = entries[i];
            text.rectTransform.sizeDelta = new Vector2(300f, 40f);
            // Entries stack 50 apart from the top: Entry0 sits at y 0 and Entry6 at y -300.
            text.rectTransform.anchoredPosition = new Vector2(0f, -50f * i);
            cheats.MenuPoints[i] = text.rectTransform;
        }
        cheats.Selector = Child(cheats.CheatMenu, "Selector").GetComponent<RectTransform>();
        return EngineDriver.MakePrefab(root);
    }

    /// <summary>
    /// The label the console puts over each buggy: FollowingUI with the sector-map coordinates.
    /// </summary>
    public static GameObject EntityInfo()
    {
        GameObject go = new GameObject("EntityInfo", typeof(RectTransform));
        go.SetActive(false);
        go.AddComponent<FollowingUI>();
        go.AddComponent<DisplaySectormapCoords>().TextObject = Child(go, "Text").AddComponent<Text>();
        return EngineDriver.MakePrefab(go);
    }

    /// <summary>
    /// The console's commands: one per named target, then one per parameterless Equip method.
    /// </summary>
    static GameConsole.ConsoleCommand[] CommandTable()
    {
        string[] targets =
        {
            "PrintHelp", "ClearOutput", "AddGold", "SetHealth", "Godmode", "UnlimitedPressure", "Suicide", "ActivatePowerUp",
            "SetTimescale", "SetTargetFrameRate", "LoadScene", "RelaodLevel", "UnlockAllLevels", "Teleport", "QuitGame",
            "DropInCommand", "DropOutPlayer", "SetGUIScale", "SetGUIPadding", "SetGUIVisibility", "AddControllerShake",
            "ShowSectorMapCoordinates", "ShowAIKeys", "ShowAvgPlayerFrontBack", "ShowPhysicsMonitor", "ShowSpawnMonitor",
            "ShowColliders", "ActivatePostEffects", "SetAimingCursor", "SetCameraVelocityForBullets", "SetMusicVolume",
            "ToggleWrathOfZeus", "TogglePlaytestGUI", "StartAnalyticsLogging_Time", "StartAnalyticsLogging_Progress",
            "StopAnalyticsLogging", "ShowVersionDate", "ShowPersistentPath", "InvulPowerup", "LovePowerup", "DDPowerup",
            "SplitPowerup", "StickyPowerup", "RapidPowerup"
        };
        var list = new System.Collections.Generic.List<GameConsole.ConsoleCommand>();
        foreach (string t in targets)
        {
            // Only PrintHelp is renamed. Every other command is its target with a lower-case first
            // letter, so "SetTimescale" becomes "setTimescale". Targets are used exactly as
            // spelled.
            list.Add(Command(t == "PrintHelp" ? "help" : t, t));
        }
        // Every EquipX() on the console, e.g. "equipBoost 2" (level, then optional player 0/1).
        foreach (MethodInfo m in typeof(GameConsole).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            // DeclaredOnly leaves out inherited methods. StartsWith also matches any longer name
            // that begins with "Equip".
            if (m.Name.StartsWith("Equip") && m.GetParameters().Length == 0)
            {
                // "EquipBoost" becomes the command "equipBoost".
                list.Add(Command(m.Name, m.Name));
            }
        }
        return list.ToArray();
    }

    static GameConsole.ConsoleCommand Command(string name, string target)
    {
        GameConsole.ConsoleCommand c = new GameConsole.ConsoleCommand();
        // The name must not be empty, or name[0] throws. The table and the reflected method names
        // always supply at least one character.
        c.Command = char.ToLowerInvariant(name[0]) + name.Substring(1);
        c.TargetFunction = target;
        c.Helpstring = "runs " + target;
        return c;
    }

    // The console finds an add-on by its prefab name "<name>_lvl<n>": the database's level prefabs under the names
    // the console's Equip methods use.
    static readonly (string name, Func<WeaponDatabase, WeaponPrefab> item)[] sAddons =
    {
        ("Gun", db => db.PrimaryWeapons[0]), ("MasterBlaster", db => db.PrimaryWeapons[1]),
        ("Blunderbuss", db => db.PrimaryWeapons[2]), ("FlameThrower", db => db.PrimaryWeapons[3]),
        ("Railgun", db => db.PrimaryWeapons[4]), ("Teslagun", db => db.PrimaryWeapons[5]),
        ("MissleLauncher", db => db.PrimaryWeapons[6]), ("Mortar", db => db.PrimaryWeapons[7]),
        ("SawGun", db => db.PrimaryWeapons[8]),
        ("Ram", db => db.FrontSlot[0]), ("Grinder", db => db.FrontSlot[1]), ("GrapplingHookGun", db => db.FrontSlot[2]),
        ("DrainerHookGun", db => db.FrontSlot[3]), ("ScrapCollector", db => db.FrontSlot[4]),
        ("AirIntakeFront", db => db.FrontSlot[5]), ("StickyBombLauncher", db => db.FrontSlot[6]),
        ("GliderWings", db => db.TopSlot[0]), ("Shield", db => db.TopSlot[1]), ("Magnet", db => db.TopSlot[2]),
        ("TopArmor", db => db.TopSlot[3]), ("TopTanks", db => db.TopSlot[4]), ("Bullettime", db => db.TopSlot[5]),
        ("Droneyard", db => db.TopSlot[6]),
        ("Boost", db => db.RearSlot[0]), ("RearExplosives", db => db.RearSlot[1]), ("RepairKit", db => db.RearSlot[2]),
        ("RearArmor", db => db.RearSlot[3]), ("RearTanks", db => db.RearSlot[4]), ("TeslaSecondary", db => db.RearSlot[5]),
        ("SideRams", db => db.BottomSlot[0]), ("SideGrinder", db => db.BottomSlot[1]),
        ("UnderbodyExplosives", db => db.BottomSlot[2]), ("AirIntake", db => db.BottomSlot[3]),
        ("SideTanks", db => db.BottomSlot[4]), ("BlastWave", db => db.BottomSlot[5])
    };

    /// <summary>
    /// Each lambda indexes a fixed position in a database list. A list shorter than its index
    /// throws IndexOutOfRangeException here, when the lambda runs.
    /// </summary>
    static GameObject[] AddonPrefabs(WeaponDatabase db)
    {
        GameObject holder = new GameObject("AddonHolder");
        holder.SetActive(false);
        var list = new System.Collections.Generic.List<GameObject>();
        foreach (var addon in sAddons)
        {
            GameObject[] levels = addon.item(db).LevelPrefabs;
            for (int i = 0; i < levels.Length; i++)
            {
                // Copied under an inactive holder, so the copy's scripts never wake.
                GameObject copy = UnityEngine.Object.Instantiate(levels[i], holder.transform);
                // Deactivated before leaving the holder: once unparented, the copy's own active
                // flag alone decides whether it wakes.
                copy.SetActive(false);
                copy.transform.SetParent(null);
                // Levels are numbered from 1, so the first level prefab of Boost is named
                // "Boost_lvl1".
                copy.name = addon.name + "_lvl" + (i + 1);
                list.Add(EngineDriver.MakePrefab(copy));
            }
        }
        // Every copy has already been detached, so this removes only the empty holder, and does so
        // within this call.
        UnityEngine.Object.DestroyImmediate(holder);
        return list.ToArray();
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        // Passing false keeps the child's local layout instead of recomputing it to hold a world
        // position.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// A panel with component T whose inspector slots (Text, Image, RectTransform, InputField,
    /// GameObject) each point at a child of their own.
    /// </summary>
    static T Filled<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = Child(parent, name);
        T c = go.AddComponent<T>();
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Slots that already hold a value are skipped. The second check also treats a
            // destroyed Unity object, which compares equal to null, as empty.
            if (f.GetValue(c) != null && !(f.GetValue(c) is UnityEngine.Object o && o == null))
            {
                continue;
            }
            // GameObject is not a Component, so it needs its own branch and gets the child itself.
            if (f.FieldType == typeof(GameObject))
            {
                f.SetValue(c, Child(go, f.Name));
            }
            else if (f.FieldType == typeof(RectTransform))
            {
                // Child already carries a RectTransform, so it is fetched rather than added a
                // second time.
                f.SetValue(c, Child(go, f.Name).GetComponent<RectTransform>());
            }
            else if (typeof(Component).IsAssignableFrom(f.FieldType))
            {
                // Every other component slot gets a fresh child named after the field.
                // Non-component fields are left untouched.
                f.SetValue(c, Child(go, f.Name).AddComponent(f.FieldType));
            }
        }
        return c;
    }
}
