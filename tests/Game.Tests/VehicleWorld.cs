using System;
using System.IO;
using System.Reflection;
using Rewired;
using UnityEngine;

// What the vehicle and weapon tests share: a straight stretch of level (ground, sector map, reset key, level info,
// camera, the players' HUD panels), a freeplay profile, and buggies spawned through PlayerSpawn.
static class VehicleWorld
{
    public static void Fresh()
    {
        // The boot scene's input manager (Rewired and the game's PressureInputManager) comes first.
        EngineDriver.Reset();
        EngineDriver.SetDataFolder(Path.Combine(Path.GetTempPath(), "vehicles_" + Guid.NewGuid().ToString("N")));
        GameObject input = new GameObject("RewiredInputManager");
        input.SetActive(false);
        input.AddComponent<InputManager>();
        input.AddComponent<Rewired.Data.UserDataStore_PlayerPrefs>();
        input.AddComponent<PressureInputManager>();
        input.SetActive(true);
        // The game's statics as a new run finds them.
        PlayerInformation.playerOne = null;
        PlayerInformation.playerTwo = null;
        PlayerInformation.ComboMeter = 1;
        PlayerInformation.LevelScore = 0;
        PlayerInformation.TotalScore = 0;
        PlayerInformation.FinishedTrack = false;
        FollowTargetCamera.UseCameraVelocityForBullets = false;
        GameMenu.OnGameMenueOpen = null;
        GameMenu.OnGameMenueClose = null;
        GameMenu.Open = false;
        PlayerInfoGUI.playerOne = null;
        PlayerInfoGUI.playerTwo = null;
        PlayerSpawn.sWeaponDB = null;
        PressureInputManager.PlayerTwoActive = false;
        ResetKey.sActiveResetKeys.Clear();
        Time.timeScale = 1f;

        GameObject ground = new GameObject("Ground");
        ground.layer = LayerMask.NameToLayer("Track");
        ground.tag = "riverbed";
        BoxCollider box = ground.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, -0.5f, 150f);
        box.size = new Vector3(40f, 1f, 500f);

        Sectormap map = new GameObject("Sectormap").AddComponent<Sectormap>();
        for (int z = -100; z <= 400; z += 10)
        {
            map.LeftSplineList.Add(new Vector3(-20f, 0f, z));
            map.RightSplineList.Add(new Vector3(20f, 0f, z));
        }
        ResetKey key = new GameObject("ResetKey").AddComponent<ResetKey>();
        key.DeathPlaneYCoordinate = -50f;

        GameObject cam = new GameObject("Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0f, 30f, -20f);
        cam.transform.LookAt(Vector3.zero);
        FollowTargetCamera.GameCamera = cam.AddComponent<Camera>();

        LevelInfo level = new GameObject("LevelInfo").AddComponent<LevelInfo>();
        level.WorldMapLevelIndex = 1;
        level.UseProgressBar = false;
        // The in-game menu, built inactive: the turret aims through its mouse-to-ground ray.
        GameObject menu = new GameObject("GameMenuInput");
        menu.SetActive(false);
        GameMenuInput.instance = menu.AddComponent<GameMenuInput>();
        // The console, built inactive: a dead player's HUD is hidden through it.
        GameObject console = new GameObject("GameConsole");
        console.SetActive(false);
        GameConsole.instance = console.AddComponent<GameConsole>();
        Hud(PlayerInformation.PlayerNumber.one);
        Hud(PlayerInformation.PlayerNumber.two);

        ProfileDataManager.Instance.StartFreeplayMode();
        GameManager.Instance.CurrentMode = GameMode.Freeplay;
    }

    /// <summary>
    /// Spawns the buggies through PlayerSpawn (both in co-op) after the equip callback has set the
    /// players' inventories, and runs the frames the spawn takes.
    /// </summary>
    public static void Spawn(bool coop, Action<PlayerShopData, PlayerShopData> equip = null)
    {
        PressureInputManager.PlayerTwoActive = coop;
        PlayerShopData one = ShopData.Inventories(0);
        PlayerShopData two = ShopData.Inventories(1);
        foreach (PlayerShopData inv in new[] { one, two })
        {
            inv.MutatePrimaryWeaponEquipped(-1);
            inv.MutateFrontSlotEquipped(-1);
            inv.MutateTopSlotEquipped(-1);
            inv.MutateRearSlotEquipped(-1);
            inv.MutateBottomSlotEquipped(-1);
            inv.MutateArmorEquipped(0);
        }
        if (equip != null)
        {
            equip(one, two);
        }
        Spawner(0, false, new Vector3(-4f, 0.2f, 0f));
        if (coop)
        {
            // Player two drives with a gamepad of its own.
            PressureInputManager.PlayerTwo.controllers.AddController(ReInputDriver.ConnectJoystick("XInput Gamepad"), true);
            Spawner(0, true, new Vector3(-4f, 0.2f, 0f));
            Spawner(1, true, new Vector3(4f, 0.2f, 0f));
        }
        EngineDriver.RunFrames(3);
    }

    static void Spawner(int player, bool multi, Vector3 position)
    {
        GameObject go = new GameObject("PlayerSpawn" + player);
        go.SetActive(false);
        // The spawn points face back along the track; the spawner turns the buggy half a turn.
        go.transform.position = position;
        go.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        PlayerSpawn spawn = go.AddComponent<PlayerSpawn>();
        spawn.PlayerNumber = player;
        spawn.Multiplayer = multi;
        spawn.weaponDatabase = Weapons.Database();
        go.SetActive(true);
    }

    /// <summary>
    /// A player's HUD panel holding what the buggy's scripts write to: the cooldown slots, the
    /// buggy level. Built inactive, so its own Awake and Start never run.
    /// </summary>
    static void Hud(PlayerInformation.PlayerNumber number)
    {
        GameObject go = new GameObject("PlayerInfoGUI" + number, typeof(RectTransform));
        go.SetActive(false);
        PlayerInfoGUI gui = go.AddComponent<PlayerInfoGUI>();
        // What its Awake would fetch.
        typeof(PlayerInfoGUI).GetField("mRt", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gui, go.GetComponent<RectTransform>());
        gui.PlayerNumber = number;
        foreach (FieldInfo f in typeof(PlayerInfoGUI).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            if (t.IsArray && typeof(Component).IsAssignableFrom(t.GetElementType()))
            {
                Array a = (Array)f.GetValue(gui);
                for (int i = 0; i < a.Length; i++)
                {
                    a.SetValue(Part(go, f.Name + i, t.GetElementType()), i);
                }
            }
            else if (t.IsArray && t.GetElementType() == typeof(Sprite))
            {
                Array a = (Array)f.GetValue(gui);
                for (int i = 0; i < a.Length; i++)
                {
                    a.SetValue(new Sprite(), i);
                }
            }
            else if (typeof(Component).IsAssignableFrom(t) && f.GetValue(gui) == null)
            {
                f.SetValue(gui, Part(go, f.Name, t));
            }
        }
        if (number == PlayerInformation.PlayerNumber.one)
        {
            PlayerInfoGUI.playerOne = gui;
        }
        else
        {
            PlayerInfoGUI.playerTwo = gui;
        }
    }

    static Component Part(GameObject parent, string name, Type type)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return type == typeof(Transform) ? go.transform : go.AddComponent(type);
    }

    public static void Hold(string action, int player = 0)
    {
        ReInputDriver.HoldAction(action, player);
    }

    public static void Release(string action, int player = 0)
    {
        ReInputDriver.ReleaseAction(action, player);
    }

    public static void AssertNoExceptions()
    {
        Xunit.Assert.True(EngineDriver.Exceptions.Count == 0, string.Join("\n", EngineDriver.Exceptions));
    }

    // An enemy body: a tagged box with health where it is put; with a rigidbody (no gravity) when given a mass.
    public static Damageable Enemy(string name, Vector3 position, Vector3 size, float health, float mass = 0f)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.tag = "enemy";
        go.layer = LayerMask.NameToLayer("Vehicle");
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = size;
        if (mass > 0f)
        {
            Rigidbody rb = go.AddComponent<Rigidbody>();
            rb.useGravity = false;
            rb.mass = mass;
        }
        Damageable d = go.AddComponent<Damageable>();
        d.InitialHealth = health;
        go.SetActive(true);
        return d;
    }
}
