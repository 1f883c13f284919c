// The first level, "riverbed1": a straight track of a few spline points with its sector map and
// culling, the player spawn, a start, three dropping and an end checkpoint, one enemy spawn, the HUD,
// the pause menu and the complete screen, each with the references its scripts look up.
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class Riverbed1Scene
{
    public const float TrackLength = 400f;
    public const float TrackWidth = 20f;
    public const float StartZ = 30f;
    public const float EndZ = 370f;
    // The level's gold and enemies, as the world map states them too.
    public const int GoldTotal = 40;
    public const int EnemyCount = 1;

    public static void Build()
    {
        // Roots are built inactive and woken together at the end, as loading a scene does.
        var roots = new List<GameObject>();

        GameObject level = Root("LevelInfo", roots);
        LevelInfo info = level.AddComponent<LevelInfo>();
        // The first level of the world map: a new game starts here (level index 0).
        info.WorldMapLevelIndex = 0;
        // The checkpoints between start and end: the progress bar has a flag for each of three.
        info.CheckpointCount = 3;
        info.EnemyCountFromSpawns = EnemyCount;
        info.BestTimeNoBoost = 60;
        info.BestScoreAverageCombo = 1000;
        info.LevelGoldTotal = GoldTotal;
        // The level's gold: the hornet's drop, and the rest from the checkpoints between start and end.
        info.CollectableGoldFromEnemies = Enemies.VehicleGold;
        info.TotalCheckpointGold = info.LevelGoldTotal - info.CollectableGoldFromEnemies;
        info.TotalCheckpointPressure = 40;
        info.TotalCheckpointHealth = 40;
        SignalGameManager signal = level.AddComponent<SignalGameManager>();
        signal.SignalOnAwake = GameManagerSignalsEnum.LevelLoaded;
        signal.SignalOnDestroy = GameManagerSignalsEnum.LevelExit;
        level.AddComponent<ProgressTriggerManager>();

        // The track runs along +z; the left edge is at -x. Nine points: the nearest-point search needs seven.
        GameObject track = Root("Sectormap", roots);
        Sectormap map = track.AddComponent<Sectormap>();
        for (float z = 0; z <= TrackLength; z += 50f)
        {
            map.LeftSplineList.Add(new Vector3(-TrackWidth / 2, 0, z));
            map.RightSplineList.Add(new Vector3(TrackWidth / 2, 0, z));
        }
        GameObject ground = Child(track, "Ground");
        ground.layer = LayerMask.NameToLayer("Track");
        // The surface's tag picks the buggy's ground particles and collision effects.
        ground.tag = "riverbed";
        ground.AddComponent<BoxCollider>().size = new Vector3(TrackWidth, 1, TrackLength);
        ground.transform.position = new Vector3(0, -0.5f, TrackLength / 2);
        // The track's art, in 50 m pieces (blank placeholders) that the culling shows and hides.
        for (float z = 25f; z < TrackLength; z += 50f)
        {
            GameObject piece = Child(track, "TrackPiece" + (int)(z / 50f));
            piece.AddComponent<MeshRenderer>();
            piece.transform.position = new Vector3(0, -0.05f, z);
            piece.transform.localScale = new Vector3(TrackWidth - 2f, 0.1f, 48f);
        }
        GameObject resetKey = Child(track, "ResetKey");
        ResetKey key = resetKey.AddComponent<ResetKey>();
        key.DeathPlaneYCoordinate = -20f;
        key.ResetYOffset = 22f;

        GameObject cameraRig = Root("CameraTarget", roots);
        CameraRig.Build(cameraRig, null);
        KillCameraRig.Add(cameraRig);
        // The camera looks on from 14 m back and 18 m up, along the whole track.
        for (float z = 0; z <= TrackLength; z += 50f)
        {
            CameraRig.Arrow(track, new Vector3(0, 0, z), new Vector3(0, 18, -14), 4f, 60f);
        }

        AudioMixer mixer = Resources.Load("Main") as AudioMixer;
        BuildMusic(roots, mixer, "riverbed");

        BuildPlayerSpawns(roots, new Vector3(0, 1, 10));

        GameObject hud = BuildHud(roots);
        GameObject complete = BuildCompleteScreen(hud);
        complete.GetComponent<CompleteScreen>().levelSoundMixer = mixer;
        complete.GetComponent<CompleteScreen>().MusicLoop = new[] { Clip("complete_loop", 20f) };
        BuildPauseMenu(hud).AudioMixer = mixer;

        Checkpoint start = MakeCheckpoint("StartCheckpoint", StartZ, roots);
        start.IsStart = true;
        Checkpoint end = MakeCheckpoint("EndCheckpoint", EndZ, roots);
        end.IsEnd = true;
        end.CompleteScreen = complete;
        end.CompleteTitle = Child(hud, "CompleteTitle").AddComponent<Animator>();
        // The checkpoints between, one for each of LevelInfo.CheckpointCount: each drops its share of the level's gold, pressure and health.
        for (int i = 1; i <= info.CheckpointCount; i++)
        {
            Checkpoint between = MakeCheckpoint("Checkpoint" + i, StartZ + (EndZ - StartZ) * i / (info.CheckpointCount + 1), roots);
            CheckpointDropper(between.gameObject);
        }

        GameObject enemySpawn = Root("NPCSpawn", roots);
        enemySpawn.transform.position = new Vector3(0, 1, 150);
        NPCSpawn npc = enemySpawn.AddComponent<NPCSpawn>();
        npc.EnemyType = "hornet";
        npc.EnemyPrefab = Enemies.Vehicle();
        npc.EnemyBehaviourPrefab = Enemies.Behaviour("hornet_default", 0.3f, 0.5f, 0f);
        enemySpawn.AddComponent<BoxCollider>().isTrigger = true;

        foreach (GameObject root in roots)
        {
            root.SetActive(true);
        }

        // The culling's buckets hold the level's renderers as the scene was saved, before any vehicle spawns.
        GameObject cullingRoot = new GameObject("SectormapCullingSystem");
        cullingRoot.SetActive(false);
        cullingRoot.AddComponent<SectormapCullingSystem>().CollectCullingObjects();
        cullingRoot.SetActive(true);
    }

    /// <summary>
    /// A checkpoint's CollectableDropper: coins, pressure and health, which AdjustFactors scales to
    /// the checkpoint's share of LevelInfo's totals by their names.
    /// </summary>
    private static void CheckpointDropper(GameObject checkpoint)
    {
        CollectableDropper dropper = checkpoint.AddComponent<CollectableDropper>();
        // AdjustFactors gives a health entry a 150th of the share, so a health pickup holds 150.
        GameObject[] pickups = { Weapons.Pickup(1f, 0f, 0f), Weapons.Pickup(0f, 0f, 1f), Weapons.Pickup(0f, 150f, 0f) };
        string[] names = { "coin", "pressure", "health" };
        dropper.collectables = new CollectableDropper.SpawnProperty[pickups.Length];
        for (int i = 0; i < pickups.Length; i++)
        {
            pickups[i].name = names[i];
            dropper.collectables[i].count = i == 0 ? 5 : 2;
            dropper.collectables[i].prefab = pickups[i].GetComponent<Collectable>();
            dropper.collectables[i].posOffset = Vector3.up;
        }
    }

    /// <summary>The level's music: an intro and one loop on two sources routed to the mixer's music group.</summary>
    public static MusicManager BuildMusic(List<GameObject> roots, AudioMixer mixer, string name)
    {
        GameObject music = Root("MusicManager", roots);
        for (int i = 0; i < 2; i++)
        {
            music.AddComponent<AudioSource>().outputAudioMixerGroup = mixer.FindMatchingGroups("Master/Music")[0];
        }
        MusicManager musicManager = music.AddComponent<MusicManager>();
        musicManager.Intro = Clip(name + "_intro", 8f);
        musicManager.Loops = new[] { Clip(name + "_loop", 30f) };
        // The pause menu's music.
        musicManager.AlternativeMusic = Child(music, "AlternativeMusic").AddComponent<AudioSource>();
        musicManager.AlternativeMusic.clip = Clip(name + "_pause", 30f);
        musicManager.AlternativeMusic.loop = true;
        return musicManager;
    }

    /// <summary>
    /// The player spawns: one for a single player at the position, two beside it for a pair; each
    /// spawns only in its mode. The buggies face +z.
    /// </summary>
    public static void BuildPlayerSpawns(List<GameObject> roots, Vector3 position)
    {
        for (int i = 0; i < 3; i++)
        {
            GameObject spawn = Root("PlayerSpawn", roots);
            spawn.transform.position = position + new Vector3(i == 0 ? 0 : i == 1 ? -2.5f : 2.5f, 0, 0);
            spawn.transform.rotation = Quaternion.Euler(0, 180, 0);
            PlayerSpawn player = spawn.AddComponent<PlayerSpawn>();
            player.weaponDatabase = Weapons.Database();
            player.Multiplayer = i > 0;
            player.PlayerNumber = i == 2 ? 1 : 0;
        }
    }

    private static Checkpoint MakeCheckpoint(string name, float z, List<GameObject> roots)
    {
        GameObject go = Root(name, roots);
        go.transform.position = new Vector3(0, 2, z);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(TrackWidth, 6, 2);
        go.AddComponent<AudioSource>();
        Checkpoint checkpoint = go.AddComponent<Checkpoint>();
        checkpoint.DelayBuggyDragModification = 0.5f;
        return checkpoint;
    }

    /// <summary>The HUD canvas: the console's player panels, score, combo meter, progress bar, join info.</summary>
    public static GameObject BuildHud(List<GameObject> roots)
    {
        GameObject hud = Root("HUD", roots, true);
        hud.AddComponent<Canvas>();

        GameObject consoleGo = Child(hud, "GameConsole");
        consoleGo.AddComponent<Animator>();
        GameConsole console = consoleGo.AddComponent<GameConsole>();
        Fill(console);

        for (int p = 0; p < 2; p++)
        {
            GameObject panel = Child(hud, p == 0 ? "PlayerOneInfo" : "PlayerTwoInfo");
            PlayerInfoGUI gui = panel.AddComponent<PlayerInfoGUI>();
            gui.PlayerNumber = (PlayerInformation.PlayerNumber)p;
            gui.HealthFillRed = Child(panel, "HealthFillRed").AddComponent<Image>().rectTransform;
            gui.PressureFillRed = Child(panel, "PressureFillRed").AddComponent<Image>().rectTransform;
            Fill(gui);
            gui.PanelRoot_Specials.gameObject.AddComponent<Canvas>();
            gui.audioLowPressureWarning.clip = Clip("pressure_warning", 2f);
            gui.audioLowPressure.clip = Clip("pressure_low", 1f);
            gui.audioPressureReplenishing.clip = Clip("pressure_replenishing", 1f);
            gui.healthTransfer = Child(panel, "HealthTransfer").AddComponent<CanvasGroup>();
        }

        GameObject bar = Child(hud, "ProgressBar");
        bar.AddComponent<Animator>();
        ProgressBarGUI progress = bar.AddComponent<ProgressBarGUI>();
        progress.Checkpoints = new GameObject[5];
        progress.CheckpointFlags = new RectTransform[5];
        Fill(progress);
        progress.HudElement.sizeDelta = new Vector2(500, 20);
        foreach (RectTransform flag in progress.CheckpointFlags)
        {
            flag.gameObject.SetActive(false);
        }

        GameObject combo = Child(hud, "ComboMeter");
        combo.AddComponent<AudioSource>();
        Fill(combo.AddComponent<ComboMeterGUI>());
        Fill(Child(hud, "ScorePanel").AddComponent<ScorePanelGUI>());
        JoinInfo join = Child(hud, "JoinInfo").AddComponent<JoinInfo>();
        // TextMeshPro texts: they show the joining device's key icons.
        join.JoinText = LocalizedLabel(join.gameObject, "JoinText", StringIdentifier.UI_PressToJoin, true);
        join.LeaveText = LocalizedLabel(join.gameObject, "LeaveText", StringIdentifier.UI_LeaveGame, true);
        join.ConnectControllerText = LocalizedLabel(join.gameObject, "ConnectControllerText", StringIdentifier.UI_PressToJoinKeyboardOrGamepad, true);
        // The join text shows at first; the others when JoinInfo switches to them.
        join.LeaveText.gameObject.SetActive(false);
        join.ConnectControllerText.gameObject.SetActive(false);
        BuildPowerupGui(hud);
        BuildInputIndicationPanel(hud);
        return hud;
    }

    /// <summary>
    /// The power-up indicator: one panel per power-up (its timer ring, icon and rays), shown while
    /// one runs, with its music on the mixer's power-up group. It pauses that music with the pause menu.
    /// </summary>
    private static void BuildPowerupGui(GameObject hud)
    {
        GameObject go = Child(hud, "PowerupGUI");
        go.AddComponent<AudioSource>().outputAudioMixerGroup = UiKit.Group("Powerup");
        PowerupGUI gui = go.AddComponent<PowerupGUI>();
        Set(gui, "audioMixer", UiKit.Mixer);
        gui.Powerup_DoubleDamage = PowerupPanel(go, "Powerup_DoubleDamage");
        gui.Powerup_LoveTouch = PowerupPanel(go, "Powerup_LoveTouch");
        gui.Powerup_RapidFire = PowerupPanel(go, "Powerup_RapidFire");
        gui.Powerup_Unstoppable = PowerupPanel(go, "Powerup_Unstoppable");
        gui.Powerup_SplitFire = PowerupPanel(go, "Powerup_SplitFire");
        gui.Audio_DoubleDamage = Clip("powerup_doubledamage", 20f);
        gui.Audio_LoveTouch = Clip("powerup_lovetouch", 20f);
        gui.Audio_RapidFire = Clip("powerup_rapidfire", 20f);
        gui.Audio_Unstoppable = Clip("powerup_unstoppable", 20f);
        gui.Audio_SplitFire = Clip("powerup_splitfire", 20f);
    }

    private static RectTransform PowerupPanel(GameObject parent, string name)
    {
        GameObject panel = Child(parent, name);
        panel.AddComponent<Image>();
        foreach (string part in new[] { "TimerBG", "Timer", "Icon", "Rays" })
        {
            Child(panel, part).AddComponent<Image>();
        }
        panel.SetActive(false);
        return (RectTransform)panel.transform;
    }

    /// <summary>The device icons of both players: its animator's triggers show a gamepad or a keyboard for each.</summary>
    private static void BuildInputIndicationPanel(GameObject hud)
    {
        GameObject go = Child(hud, "InputIndicationPanel");
        go.AddComponent<Animator>();
        go.AddComponent<InputIndicationPanel>();
    }

    /// <summary>
    /// The floating score a kill spawns (GameMenuInput.SpawnScoreNumbers): a 3D text that rises
    /// before the camera, cycling its colour, and goes back to its pool.
    /// </summary>
    private static GameObject ScoreNumbersPrefab()
    {
        GameObject go = new GameObject("ScoreNumbers");
        go.SetActive(false);
        ScoreNumbers numbers = go.AddComponent<ScoreNumbers>();
        numbers.textMeshPro = go.AddComponent<TextMeshPro>();
        numbers.textMeshPro.fontSize = 10f;
        numbers.Anim_flipMerge = go.AddComponent<Animator>();
        numbers.ColorCylce = new Gradient();
        numbers.ColorCylce.SetKeys(
            new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.yellow, 1f) },
            new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
        return EngineDriver.MakePrefab(go);
    }

    /// <summary>The pause menu: the menu points GameMenuInput's names stand for, and its confirmation dialog.</summary>
    public static GameMenuInput BuildPauseMenu(GameObject hud)
    {
        GameObject input = Child(hud, "GameMenuInput");
        GameMenuInput menuInput = input.AddComponent<GameMenuInput>();
        menuInput.ConsoleComponent = hud.GetComponentInChildren<GameConsole>(true);
        menuInput.gameMenuParent = Child(input, "GameMenuParent");
        menuInput.gameMenuParent.SetActive(false);
        GameObject menu = Child(menuInput.gameMenuParent, "GameMenu");
        menu.SetActive(false);
        GameMenu gameMenu = menu.AddComponent<GameMenu>();
        string[] points = { "0_Resume", "1_Shop", "2_ReduceDifficulty", "3_Restart_Level", "4_Settings", "5_MainMenu" };
        StringIdentifier[] labels = { StringIdentifier.UI_MenuResume, StringIdentifier.UI_MenuShop, StringIdentifier.UI_DifficultySwitchButton,
            StringIdentifier.UI_MenuRestart, StringIdentifier.UI_MenuSettings, StringIdentifier.UI_MenuBackToMain };
        gameMenu.MenuPoints = new RectTransform[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            GameObject point = LocalizedLabel(menu, points[i], labels[i]).gameObject;
            gameMenu.MenuPoints[i] = (RectTransform)point.transform;
            gameMenu.MenuPoints[i].anchoredPosition = new Vector2(0, -60 * i);
        }
        gameMenu.resumeButton = gameMenu.MenuPoints[0].gameObject;
        gameMenu.backToShopButton = gameMenu.MenuPoints[1].gameObject;
        gameMenu.difficultyButton = gameMenu.MenuPoints[2].gameObject;
        Fill(gameMenu);
        menuInput.gameMenu = gameMenu;
        // The settings panel, spawned beside the menu and handed to GameMenuInput.
        SettingsPanelSpawner settings = Child(menuInput.gameMenuParent, "SettingsPanelSpawner").AddComponent<SettingsPanelSpawner>();
        settings.SettingsPanelPrefab_PC = MenuPrefabs.MakeSettingsPanel().GetComponent<RectTransform>();
        settings.StartPanelInactive = true;
        menuInput.ScoreNumbersPrefab = ScoreNumbersPrefab();
        Fill(menuInput);
        menuInput.ConfirmationDialog.SetActive(false);
        menuInput.txt_confirmationWindowContent.transform.SetParent(menuInput.ConfirmationDialog.transform, false);
        menuInput.DeathPanel.SetActive(false);
        return menuInput;
    }

    /// <summary>The complete screen (inactive until the end checkpoint shows it), its stat rows, stars and buttons.</summary>
    public static GameObject BuildCompleteScreen(GameObject hud)
    {
        GameObject go = Child(hud, "CompleteScreen");
        go.SetActive(false);
        go.AddComponent<CanvasGroup>();
        go.AddComponent<AudioSource>();
        go.AddComponent<AudioSource>();
        CompleteScreen screen = go.AddComponent<CompleteScreen>();
        Fill(screen);
        screen.highscorePlatePrefab = HighscorePlate();

        // Four rows: time, score, enemies, gold; a row's parent is scaled in, its stars beside it.
        string[] stats = { "Time", "Score", "Enemies", "Gold" };
        var descriptions = new Text[stats.Length];
        var values = new Text[stats.Length];
        var stars = new CompleteStarArray[stats.Length];
        Type statType = typeof(CompleteScreen).GetNestedType("DisplayStat", BindingFlags.NonPublic);
        Array slots = Array.CreateInstance(statType, stats.Length);
        // The rows as endless mode fills them.
        string[] endlessStats = { "Time", "RankScore", "Enemies", "BarnsDistance" };
        Array endlessSlots = Array.CreateInstance(statType, stats.Length);
        for (int i = 0; i < stats.Length; i++)
        {
            GameObject row = Child(screen.completescreenPlate, "Row" + stats[i]);
            descriptions[i] = Child(row, "Description").AddComponent<Text>();
            values[i] = Child(row, "Value").AddComponent<Text>();
            GameObject starRow = Child(row, "Stars");
            stars[i] = starRow.AddComponent<CompleteStarArray>();
            Fill(stars[i]);
            slots.SetValue(Enum.Parse(statType, stats[i]), i);
            endlessSlots.SetValue(Enum.Parse(statType, endlessStats[i]), i);
        }
        Set(screen, "PrimaryDescriptions", descriptions);
        Set(screen, "PrimaryValues", values);
        Set(screen, "StarArrays", stars);
        Set(screen, "StatSlot", slots);
        Set(screen, "StatSlotEndlessMode", endlessSlots);

        // Each two-player stat sits in a row with its label.
        foreach (string stat in new[] { "Accuracy", "DamageDealt", "DamageTaken", "PressureUsed", "FlyingTime" })
        {
            GameObject row = Child(screen.completescreenPlate, stat);
            for (int p = 1; p <= 2; p++)
            {
                FieldInfo field = typeof(CompleteScreen).GetField(stat + "P" + p);
                ((Text)field.GetValue(screen)).transform.SetParent(row.transform, false);
            }
        }

        string[] buttons = { "Highscore", "PlayAgain", "Continue" };
        screen.buttons = new RectTransform[buttons.Length];
        for (int i = 0; i < buttons.Length; i++)
        {
            GameObject button = Child(screen.ButtonPlate, buttons[i]);
            button.AddComponent<Image>();
            button.AddComponent<Button>();
            Child(button, "Label").AddComponent<Text>();
            Child(button, "KeyTip").AddComponent<KeyTip>();
            screen.buttons[i] = (RectTransform)button.transform;
        }
        return go;
    }

    /// <summary>
    /// The highscore plate the complete screen instantiates under itself: the highscore panel,
    /// saved inactive (the screen shows it on the highscore button).
    /// </summary>
    private static GameObject HighscorePlate()
    {
        GameObject holder = new GameObject("holder");
        holder.SetActive(false);
        GameObject plate = UnityEngine.Object.Instantiate(HighscorePrefabs.MakeHighscorePanel(), holder.transform);
        plate.name = "HighscorePlate";
        plate.SetActive(false);
        plate.transform.SetParent(null);
        UnityEngine.Object.DestroyImmediate(holder);
        EngineDriver.MakePrefab(plate).SetActive(false);
        return plate;
    }

    // --- building helpers, shared with the level's prefabs

    public static GameObject Root(string name, List<GameObject> roots, bool rect = false)
    {
        GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    public static GameObject Child(GameObject parent, string name)
    {
        GameObject go = parent.GetComponent<RectTransform>() != null ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    private static LocalizedText LocalizedLabel(GameObject parent, string name, StringIdentifier id, bool tmp = false)
    {
        GameObject go = Child(parent, name);
        if (tmp)
        {
            go.AddComponent<TextMeshProUGUI>();
        }
        else
        {
            go.AddComponent<Text>();
        }
        LocalizedText text = go.AddComponent<LocalizedText>();
        text.stringIDEnum = id;
        return text;
    }

    public static AudioClip Clip(string name, float seconds)
    {
        return AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);
    }

    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// Gives every empty inspector reference of an engine type (GameObject, Transform, Image, Text,
    /// AudioSource, ...) a child object of its own named after the field, as a prefab's inspector
    /// holds them; arrays keep their length and get one child per empty slot.
    /// </summary>
    public static void Fill(Component c)
    {
        for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                {
                    continue;
                }
                if (f.FieldType.IsArray && Placeable(f.FieldType.GetElementType()))
                {
                    var array = (Array)f.GetValue(c);
                    for (int i = 0; array != null && i < array.Length; i++)
                    {
                        if (array.GetValue(i) == null)
                        {
                            array.SetValue(Make(c, f.Name + i, f.FieldType.GetElementType()), i);
                        }
                    }
                }
                else if (Placeable(f.FieldType) && (f.GetValue(c) as UnityEngine.Object) == null)
                {
                    f.SetValue(c, Make(c, f.Name, f.FieldType));
                }
            }
        }
    }

    private static bool Placeable(Type t)
    {
        if (t == typeof(GameObject))
        {
            return true;
        }
        string ns = t.Namespace ?? string.Empty;
        return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (ns.StartsWith("UnityEngine") || ns == "TMPro");
    }

    private static object Make(Component owner, string name, Type type)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(owner.transform, false);
        if (type == typeof(GameObject))
        {
            return go;
        }
        if (type == typeof(RectTransform) || type == typeof(Transform))
        {
            return go.transform;
        }
        return go.AddComponent(type);
    }
}
