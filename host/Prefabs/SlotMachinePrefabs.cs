// The barn's slot machine as the endless scene holds it: the manager with its equipment and bonus
// tables, and its screen (selectors, buttons, banners, reels, descriptions, bonuses, levers).
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class SlotMachinePrefabs
{
    /// <summary>
    /// The slot machine with its screen under the canvas, left inactive for the scene to wake after
    /// the player spawns. It offers armor and the garage's weapons and add-ons, their levels coming
    /// by wave (0, 2, 4); the bonuses are coins, points, health and double damage.
    /// </summary>
    public static SlotMachineManager MakeSlotMachine(Transform canvas, EndlessModeWaveCountdown countdown)
    {
        GameObject root = new GameObject("SlotMachineManager");
        // Inactive so the manager does not wake until the scene activates it.
        root.SetActive(false);
        SlotMachineManager manager = root.AddComponent<SlotMachineManager>();
        manager.SlotMachineUI = MakeScreen(canvas);
        manager.EndlessModeWaveCountdown = countdown;
        manager.SlotmachineMusic = root.AddComponent<AudioSource>();
        manager.SlotmachineOpenSound = root.AddComponent<AudioSource>();
        manager.SlotmachineCloseSound = root.AddComponent<AudioSource>();
        manager.EquipSounds = new[] { root.AddComponent<AudioSource>() };

        GameObject music = new GameObject("RandomMusicPrefabSpawner");
        // The spawner is configured while inactive so its Awake sees SpawnOnAwake off. Activating
        // it here still leaves it asleep under the inactive root.
        music.SetActive(false);
        music.transform.SetParent(root.transform, false);
        manager.RandomMusicPrefabSpawner = music.AddComponent<RandomPrefabSpawner>();
        manager.RandomMusicPrefabSpawner.SpawnOnAwake = false;
        manager.RandomMusicPrefabSpawner.DestroyAfterSpawn = false;
        music.SetActive(true);

        GameObject doubleDamage = new GameObject("PowerUpDoubleDamage");
        // Inactive before MakePrefab, so the collectable does not wake on creation.
        doubleDamage.SetActive(false);
        Collectable powerUp = doubleDamage.AddComponent<Collectable>();
        powerUp.ActivatedPowerUp.PUType = PowerUp.PowerUpType.DoubleDamage;
        powerUp.ActivatedPowerUp.Lifetime = 10f;
        // Every bonus has weight 1.
        manager.AllIcentives = new[]
        {
            new SlotMachineManager.Incentive { RandomnesWeight = 1, IncentiveType = SlotMachineManager.IncentiveType.Coins, IncentiveValue = 100 },
            new SlotMachineManager.Incentive { RandomnesWeight = 1, IncentiveType = SlotMachineManager.IncentiveType.Points, IncentiveValue = 500 },
            new SlotMachineManager.Incentive { RandomnesWeight = 1, IncentiveType = SlotMachineManager.IncentiveType.Health, IncentiveValue = 25 },
            new SlotMachineManager.Incentive { RandomnesWeight = 1, IncentiveType = SlotMachineManager.IncentiveType.DoubleDamage, PowerUpPrefab = EngineDriver.MakePrefab(doubleDamage) },
        };

        // The three armor levels come at waves 0, 2 and 4. Armor upgrades carry no prefab.
        SlotMachineManager.Equipment[] armors = new SlotMachineManager.Equipment[3];
        for (int i = 0; i < armors.Length; i++)
            armors[i] = new SlotMachineManager.Equipment { RandomnesWeight = 1, Upgrades = new[] { new SlotMachineManager.EquipmentUpgrade { LevelAvalible = i * 2 } } };
        WeaponDatabase db = Weapons.Database();
        manager.AllEquipmentSlots = new[]
        {
            new SlotMachineManager.EquipmentSlots { EquipInSlot = VehicleSlot.Armor, RandomnesWeight = 1, equipments = armors },
            Slot(VehicleSlot.Primary, db.PrimaryWeapons),
            Slot(VehicleSlot.Front, db.FrontSlot),
            Slot(VehicleSlot.Top, db.TopSlot),
            Slot(VehicleSlot.Rear, db.RearSlot),
            Slot(VehicleSlot.Bottom, db.BottomSlot)
        };
        // The gun every endless run starts with, equipped on the spawned buggies when the machine starts.
        manager.StartEquipment = new[] { new SlotMachineManager.RandomSlot { EquipInSlot = VehicleSlot.Primary, EquipPrefab = db.PrimaryWeapons[0].LevelPrefabs[0], ItemLevel = 1 } };
        return manager;
    }

    /// <summary>
    /// A slot of the weapon database's items, each upgrade level coming by wave as the armor's do.
    /// </summary>
    private static SlotMachineManager.EquipmentSlots Slot(VehicleSlot slot, WeaponPrefab[] items)
    {
        SlotMachineManager.Equipment[] equipments = new SlotMachineManager.Equipment[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            // One upgrade per level prefab. With three levels, LevelAvalible is 0, 2 and 4.
            SlotMachineManager.EquipmentUpgrade[] upgrades = new SlotMachineManager.EquipmentUpgrade[items[i].LevelPrefabs.Length];
            for (int k = 0; k < upgrades.Length; k++)
                upgrades[k] = new SlotMachineManager.EquipmentUpgrade { LevelAvalible = k * 2, EquipPrefab = items[i].LevelPrefabs[k] };
            equipments[i] = new SlotMachineManager.Equipment { RandomnesWeight = 1, EquipmentIcon = items[i].SidegradeIcon, BannerIcon = items[i].BannerSprite, Upgrades = upgrades };
        }
        return new SlotMachineManager.EquipmentSlots { EquipInSlot = slot, RandomnesWeight = 1, equipments = equipments };
    }

    private static SlotMachineUI MakeScreen(Transform canvas)
    {
        GameObject root = UI("SlotMachineUI", canvas);
        root.SetActive(false);
        SlotMachineUI ui = root.AddComponent<SlotMachineUI>();
        // Four selector positions, 300 apart and centred on 0.
        ui.SelectorPositions = new[] { -450f, -150f, 150f, 450f };
        ui.SelectorP1 = Selector(root, "SelectorP1");
        ui.SelectorP2 = Selector(root, "SelectorP2");
        ui.SelectionMixed = UI("SelectionMixed", root.transform);
        ui.SelectionMixed.SetActive(false);
        // 0 is the first player's direction and 1 the second player's. The banners use the same
        // values.
        ui.ButtonsP1 = Buttons(root, "ButtonsP1", 0);
        ui.ButtonsP2 = Buttons(root, "ButtonsP2", 1);
        ui.BannerPlayer1 = Banner(root, "BannerPlayer1", 0);
        ui.BannerPlayer2 = Banner(root, "BannerPlayer2", 1);
        ui.LeverP1 = UI("LeverP1", root.transform).GetComponent<RectTransform>();
        ui.LeverP2 = UI("LeverP2", root.transform).GetComponent<RectTransform>();
        ui.CogP1 = UI("CogP1", root.transform);
        ui.CogP2 = UI("CogP2", root.transform);
        ui.RerollSound = root.AddComponent<AudioSource>();
        ui.ShowIncentivesSound = root.AddComponent<AudioSource>();

        GameObject confirmation = UI("ConfirmationPanel", root.transform);
        ui.ConfirmationScript = confirmation.AddComponent<ConfirmationScript>();
        ui.ConfirmationScript.textField = UI("Text", confirmation.transform).AddComponent<TextMeshProUGUI>();
        // Hidden only after its script and text are set.
        confirmation.SetActive(false);

        GameObject incentives = UI("Incentives", root.transform);
        ui.Incentives = incentives.AddComponent<SlotMachineIncentives>();
        ui.Incentives.IncentivesPrefab = IncentivePrefab();

        GameObject descriptions = UI("Descriptions", root.transform);
        SlotMachineDescriptions slotDescriptions = descriptions.AddComponent<SlotMachineDescriptions>();
        slotDescriptions.SlotDescriptionPrefab = DescriptionPrefab();

        GameObject windows = UI("Windows", root.transform);
        SlotMachineWindows slotWindows = windows.AddComponent<SlotMachineWindows>();
        slotWindows.WindowPrefab = WindowPrefab();
        slotWindows.SpinMultipleWindowsSound = windows.AddComponent<AudioSource>();
        slotWindows.SpinSingelWindowSound = windows.AddComponent<AudioSource>();
        slotWindows.SoltMachineLocked = new AudioSource[4];
        for (int i = 0; i < 4; i++)
            slotWindows.SoltMachineLocked[i] = windows.AddComponent<AudioSource>();
        slotWindows.MySlotDescriptions = slotDescriptions;
        // The reel sound's pitch rises from 0.5 to 1 while speeding up, and falls back to 0.5
        // while slowing down.
        slotWindows.WindowsSoundPichtAccelerate = AnimationCurve.Linear(0, 0.5f, 1, 1);
        slotWindows.WindowsSoundPichtDecelerate = AnimationCurve.Linear(0, 1, 1, 0.5f);

        // The screen hides itself on waking and opens in the barn.
        root.SetActive(true);
        return ui;
    }

    private static SlotMachineSelector Selector(GameObject parent, string name)
    {
        GameObject go = UI(name, parent.transform);
        go.AddComponent<Image>();
        SlotMachineSelector selector = go.AddComponent<SlotMachineSelector>();
        selector.SoundsOfSelection_Up = go.AddComponent<AudioSource>();
        selector.SoundsOfSelection_Down = go.AddComponent<AudioSource>();
        return selector;
    }

    private static SlotMachineButtons Buttons(GameObject parent, string name, int direction)
    {
        GameObject go = UI(name, parent.transform);
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 100);
        SlotMachineButtons buttons = go.AddComponent<SlotMachineButtons>();
        buttons.ShowDirection = direction;
        buttons.RerollPrice = UI("RerollPrice", go.transform).AddComponent<Text>();
        buttons.StopOrConfirm = UI("StopOrConfirm", go.transform).AddComponent<Text>();
        buttons.BtnReroll = UI("BtnReroll", go.transform).AddComponent<Button>();
        buttons.BtnConfirm = UI("BtnConfirm", go.transform).AddComponent<Button>();
        buttons.BtnSkip = UI("BtnSkip", go.transform).AddComponent<Button>();
        return buttons;
    }

    private static SlotMachineBanner Banner(GameObject parent, string name, int direction)
    {
        GameObject go = UI(name, parent.transform);
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 100);
        SlotMachineBanner banner = go.AddComponent<SlotMachineBanner>();
        banner.ShowDirection = direction;
        banner.Banner = UI("Banner", go.transform).AddComponent<Image>();
        return banner;
    }

    private static GameObject IncentivePrefab()
    {
        // A null parent leaves the prefab root at the top of the scene.
        GameObject root = UI("Incentive", null);
        root.SetActive(false);
        root.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -400);
        SlotMachineIncentive incentive = root.AddComponent<SlotMachineIncentive>();
        incentive.Fader = root.AddComponent<CanvasGroup>();
        incentive.ValueField = UI("Value", root.transform).AddComponent<Text>();
        incentive.IconCoins = UI("IconCoins", root.transform);
        incentive.IconPoints = UI("IconPoints", root.transform);
        incentive.IconHealth = UI("IconHealth", root.transform);
        incentive.IconPowerup1 = UI("IconPowerup1", root.transform);
        incentive.IconPowerup2 = UI("IconPowerup2", root.transform);
        incentive.IconPowerup3 = UI("IconPowerup3", root.transform);
        incentive.IconPowerup4 = UI("IconPowerup4", root.transform);
        incentive.IconPowerup5 = UI("IconPowerup5", root.transform);
        incentive.IncentiveSounds = new[] { root.AddComponent<AudioSource>() };
        return EngineDriver.MakePrefab(root);
    }

    private static GameObject DescriptionPrefab()
    {
        GameObject root = UI("SlotDescription", null);
        root.SetActive(false);
        SlotMachineDescription description = root.AddComponent<SlotMachineDescription>();
        description.SlotType = UI("SlotType", root.transform).AddComponent<TextMeshProUGUI>();
        description.Label = UI("Label", root.transform).AddComponent<Image>();
        return EngineDriver.MakePrefab(root);
    }

    /// <summary>
    /// A reel: the container its five items scroll in, the blurred strip shown while spinning, the
    /// item prefab (150 high) and its speed and fade curves.
    /// </summary>
    private static GameObject WindowPrefab()
    {
        GameObject item = UI("SlotmachineItem", null);
        item.SetActive(false);
        // The item is 150 by 150.
        item.GetComponent<RectTransform>().sizeDelta = new Vector2(150, 150);
        item.AddComponent<CanvasRenderer>();
        SlotMachineItem slotItem = item.AddComponent<SlotMachineItem>();
        slotItem.Item = UI("Item", item.transform).AddComponent<Image>();
        slotItem.Banner = UI("Banner", item.transform).AddComponent<Image>();
        slotItem.DisplayStars = UI("Stars", item.transform);
        slotItem.Stars = new GameObject[3];
        for (int i = 0; i < 3; i++)
            slotItem.Stars[i] = UI("Star" + i, slotItem.DisplayStars.transform);
        slotItem.DisplayArmorLevel = UI("ArmorLevel", item.transform);
        slotItem.ArmorLevelText = UI("Text", slotItem.DisplayArmorLevel.transform).AddComponent<Text>();

        GameObject root = UI("SlotWindow", null);
        root.SetActive(false);
        SlotMachineWindow window = root.AddComponent<SlotMachineWindow>();
        window.SlotContainer = UI("SlotContainer", root.transform);
        window.BlurredSlot = UI("BlurredSlot", root.transform).AddComponent<RawImage>();
        window.SlotmachineItemPrefab = EngineDriver.MakePrefab(item);
        window.SpeedUp = AnimationCurve.Linear(0, 0, 1, 1);
        window.SlowDown = AnimationCurve.Linear(0, 1, 1, 0);
        window.BlureAlphaAccelerate = AnimationCurve.Linear(0, 0, 1, 1);
        window.BlureAlphaDecelerate = AnimationCurve.Linear(0, 1, 1, 0);
        // The item alpha runs opposite to the blur alpha: items fade out as the blur fades in, and
        // back again.
        window.ItemAlphaAccelerate = AnimationCurve.Linear(0, 1, 1, 0);
        window.ItemAlphaDecelerate = AnimationCurve.Linear(0, 0, 1, 1);
        return EngineDriver.MakePrefab(root);
    }

    private static GameObject UI(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        // Passing false keeps the local layout when a parent is given.
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }
}
