// Scene "preLevel", the hub: the bistro with its four spots, the garage with its shop panels, stats
// and buggies, the world map with its level points, and the dialogue box, as the scripts reference them.
using Rewired.Integration.UnityUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class PreLevelScene
{
    /// <summary>
    /// The shop items of each slot, in the order of the weapon database's arrays (Armor last): the
    /// localization name and the stats shown.
    /// </summary>
    public static readonly (string name, string[] stats)[][] Items =
    {
        new[]
        {
            ("Machine Gun", Gun), ("Blaster Master", Gun), ("Blunderbuss", Gun), ("Flamethrower", Gun), ("Railgun", Gun),
            ("Tesla Gun", Gun), ("Missle Launcher", Gun), ("Mortar", new[] { "Pressure consumption per second" }), ("Saw Gun", Gun)
        },
        new[]
        {
            ("Front Ram", new[] { "Average ram damage" }), ("Front Grinder", new[] { "Grind damage per second" }),
            ("Grappling Hook", new[] { "Pressure consumption" }), ("Pressure Drainer", new[] { "Pressure consumption" }),
            ("Scrap Collector", new[] { "Average pressure gain", "Average hull gain" }), ("Front Air Intake", new[] { "Pressure gain" }),
            ("Sticky Bombs", new[] { "Explosion damage", "Pressure consumption" })
        },
        new[]
        {
            ("Glider Wings", new[] { "Pressure consumption" }), ("Shield", new[] { "Duration", "Pressure consumption" }),
            ("Magnet", new[] { "Magnet force bonus", "Pressure consumption" }), ("Top Armor", new[] { "Hull bonus" }),
            ("Top Pressure Tank", new[] { "Pressure capacity" }), ("Bullettime", new[] { "Duration", "Slowdown factor" }),
            ("Droneyard", new[] { "Number of drones", "Pressure consumption per drone" })
        },
        new[]
        {
            ("Boost", new[] { "Duration" }), ("Rear Explosives", new[] { "Blast damage" }), ("Repair Kit", new[] { "Repair amount per second" }),
            ("Rear Armor", new[] { "Hull bonus" }), ("Rear Pressure Tank", new[] { "Pressure capacity" }), ("Tesla", new[] { "Pressure consumption" })
        },
        new[]
        {
            ("Side Ram", new[] { "Average ram damage" }), ("Side Grinder", new[] { "Grind damage per second" }),
            ("Underbody Explosives", new[] { "Blast damage" }), ("Bottom Air Intake", new[] { "Pressure gain" }),
            ("Side Pressure Tanks", new[] { "Pressure capacity" }), ("Blastwave", new[] { "Average ram damage" })
        },
        new[]
        {
            ("Armor Lv2", Hull), ("Armor Lv3", Hull), ("Armor Lv4", Hull), ("Armor Lv5", Hull), ("Armor Lv6", Hull)
        }
    };

    /// <summary>
    /// This is a property, not a field, so Items can use it even though it is declared later. A
    /// static readonly field here would still be null while Items initializes, because static
    /// initializers run in textual order. Each read also returns a fresh array, so the items never
    /// share one.
    /// </summary>
    static string[] Gun { get { return new[] { "Damage per second", "Pressure consumption per second" }; } }
    static string[] Hull { get { return new[] { "Hull bonus", "Pressure capacity" }; } }

    /// <summary>
    /// Eleven levels per area, picked by i / 11. This holds at most 33 levels; a larger
    /// NumberOfLevels would index past the array.
    /// </summary>
    static readonly string[] sAreas = { "riverbed", "castle", "underground" };

    /// <summary>
    /// Builds the whole hub. Objects whose scripts read their fields on start are created inactive
    /// and switched on only at the end, once everything they refer to is assigned.
    /// </summary>
    public static void Build()
    {
        WeaponDatabase db = Weapons.Database();

        // The camera stays inactive until its positions, bistro and garage are set. Unity defers
        // Awake and OnEnable on an inactive object until it is activated.
        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.SetActive(false);
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        ShopCamera shopCamera = cameraObject.AddComponent<ShopCamera>();
        shopCamera.BistroCameraPosition = Child(null, "BistroCameraPosition", new Vector3(0f, 2f, -10f)).transform;
        // The x of 20 matches the garage root's position in MakeGarage, so the shop view faces the
        // garage.
        shopCamera.ShopCameraPosition = Child(null, "ShopCameraPosition", new Vector3(20f, 2f, -10f)).transform;
        shopCamera.Speed = 2f;
        shopCamera.EaseCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        // The hub opens on the bistro view.
        cameraObject.transform.position = shopCamera.BistroCameraPosition.position;

        GameObject canvas = Ui("HubCanvas", null);
        canvas.AddComponent<Canvas>();
        GameObject eventSystemObject = new GameObject("EventSystem");
        EventSystem eventSystem = eventSystemObject.AddComponent<EventSystem>();
        // Rewired's module drives UI navigation and Submit/Cancel for every canvas in the scene.
        eventSystemObject.AddComponent<RewiredStandaloneInputModule>();

        // The bistro: four spots left to right (garage, map, bistro, menu), the environments and Edgar.
        GameObject bistroObject = new GameObject("Bistro");
        bistroObject.SetActive(false);
        bistroObject.AddComponent<AudioSource>();
        Bistro bistro = bistroObject.AddComponent<Bistro>();
        bistro.UnifiedAnimationTrigger = "show";
        bistro.GarageSpot = Child(bistroObject, "GarageSpot", new Vector3(-3f, 0f, 0f));
        bistro.MapSpot = Child(bistroObject, "MapSpot", new Vector3(-1f, 1.5f, 0f));
        bistro.BistroSpot = Child(bistroObject, "BistroSpot", new Vector3(1f, -1.5f, 0f));
        bistro.MenuSpot = Child(bistroObject, "MenuSpot", new Vector3(3f, 0f, 0f));
        foreach (GameObject spot in new[] { bistro.GarageSpot, bistro.MapSpot, bistro.BistroSpot, bistro.MenuSpot })
        {
            spot.AddComponent<SpriteRenderer>();
            // The spots start hidden; the bistro turns them on itself.
            spot.SetActive(false);
        }
        bistro.EnvRiverbed = Shown(Child(bistroObject, "EnvRiverbed", Vector3.zero));
        bistro.EnvCastle = Shown(Child(bistroObject, "EnvCastle", Vector3.zero));
        bistro.EnvUnderground = Shown(Child(bistroObject, "EnvUnderground", Vector3.zero));
        GameObject edgar = Child(bistroObject, "Edgar", Vector3.zero);
        edgar.AddComponent<Animator>();
        edgar.AddComponent<AudioSource>();
        bistro.Edgar = edgar.AddComponent<ShopCharacter>();
        // Only the garage spot gets an animator; the other spots have sprites alone.
        bistro.ElementAnimators = new[] { bistro.GarageSpot.AddComponent<Animator>() };
        bistro.tutorialStringIDs = new[] { StringIdentifier.Tutorial_Message_1, StringIdentifier.Tutorial_Message_7 };
        // This is an empty array rather than null, so the two tutorial messages play without
        // audio.
        bistro.tutorialClips = new AudioClip[0];
        bistro.CameraScript = shopCamera;
        // Bistro and camera refer to each other, so both links are set before either is activated.
        shopCamera.BistroScript = bistro;

        GameObject selected = Ui("CurrentlySelectedPanel", canvas);
        selected.AddComponent<Image>();
        ((RectTransform)selected.transform).sizeDelta = new Vector2(400f, 80f);
        bistro.currentlySelectedPanel = (RectTransform)selected.transform;
        bistro.currentlySelectedText = Label(selected, "Text", "");
        // The panel stays hidden until the bistro has a selection to show.
        selected.SetActive(false);

        // The exit menu: Submit on the selected "Yes" saves and goes back to the main menu; Cancel closes it.
        GameObject exitPrompt = Ui("ExitPrompt", canvas);
        exitPrompt.SetActive(false);
        exitPrompt.AddComponent<Image>();
        Label(exitPrompt, "Question", "Back to the main menu?");
        Button yes = ButtonWithLabel(exitPrompt, "Yes");
        Button no = ButtonWithLabel(exitPrompt, "No");
        yes.onClick.AddListener(bistro.ExitGarage);
        SubMenu promptMenu = exitPrompt.AddComponent<SubMenu>();
        // Closing the prompt gives input back to the bistro.
        promptMenu.OnCancel.AddListener(() => bistro.InputLock(false));
        no.onClick.AddListener(promptMenu.CancelMenu);
        // The event system's first selection is the exit prompt's Yes, even though the prompt
        // starts inactive.
        eventSystem.firstSelectedGameObject = yes.gameObject;
        bistro.ExitPrompt = exitPrompt;

        DialogueSystem dialogue = MakeDialogueBox(canvas);

        ShopGarage garage = MakeGarage(canvas, db, shopCamera, bistro);
        bistro.Garage = garage;
        shopCamera.Garage = garage;

        bistro.WorldMap = MakeWorldMap(bistro);

        // Activation order decides the order of Awake and OnEnable. The bistro comes last, after
        // its garage and world map are assigned.
        dialogue.gameObject.SetActive(true);
        cameraObject.SetActive(true);
        garage.gameObject.SetActive(true);
        bistroObject.SetActive(true);
    }

    /// <summary>
    /// The speech bubble with its text and Edgar's portrait, one portrait per name the scripts ask for.
    /// </summary>
    static DialogueSystem MakeDialogueBox(GameObject canvas)
    {
        GameObject box = Ui("DialogueBox", canvas);
        box.SetActive(false);
        DialogueSystem dialogue = box.AddComponent<DialogueSystem>();
        GameObject bubble = Ui("SpeechBubble", box);
        bubble.AddComponent<Image>();
        dialogue.SpeechBubble = (RectTransform)bubble.transform;
        GameObject text = Ui("DialogueText", bubble);
        dialogue.DialogueTextField = text.AddComponent<TextMeshProUGUI>();
        dialogue.DialogueImage = Ui("Portrait", box).AddComponent<Image>();
        // Four portraits named ED0 to ED3. A name the scripts ask for outside this range has no
        // image.
        dialogue.DialogueImageTypes = new DialogueSystem.DialogueImageType[4];
        for (int i = 0; i < dialogue.DialogueImageTypes.Length; i++)
        {
            dialogue.DialogueImageTypes[i] = new DialogueSystem.DialogueImageType { Name = "ED" + i, Image = Art("ED" + i) };
        }
        return dialogue;
    }

    static ShopGarage MakeGarage(GameObject canvas, WeaponDatabase db, ShopCamera shopCamera, Bistro bistro)
    {
        GameObject root = new GameObject("Garage");
        root.SetActive(false);
        // Twenty units right of the bistro, where ShopCameraPosition looks.
        root.transform.position = new Vector3(20f, 0f, 0f);
        ShopGarage garage = root.AddComponent<ShopGarage>();
        garage.CameraScript = shopCamera;
        garage.WeaponDB = db;
        garage.PlayerBuggyPrefab = db.PlayerBuggy;
        garage.GUILockTime = 0.2f;
        garage.GarageAnim = Child(root, "GarageDoor", Vector3.zero).AddComponent<Animator>();
        garage.ScrollDoorAnim = Child(root, "ScrollDoor", Vector3.zero).AddComponent<Animator>();
        garage.LeverAnim = Child(root, "Lever", Vector3.zero).AddComponent<Animator>();
        garage.CategoryAnim = Child(root, "CategorySign", Vector3.zero).AddComponent<Animator>();
        garage.CategoryWheel = Child(root, "CategoryWheel", Vector3.zero).AddComponent<Animator>();
        GameObject shelf = Child(root, "Shelf", Vector3.zero);
        garage.ShelfAnim = shelf.AddComponent<Animator>();
        shelf.AddComponent<ShelfAnimKeyForwarder>().Garage = garage;
        // The page turns' clip events: the two pages placed, the sign's new name, then the new page in front
        // (ShopGarage tells placing from finishing by the spin's direction).
        EngineDriver.SetAnimationEvents(garage.ShelfAnim, "next_page", ("ShelfPageBackward", 0f), ("SetCategoryText", 0.25f), ("ShelfPageForward", 0.5f));
        EngineDriver.SetAnimationEvents(garage.ShelfAnim, "prev_page", ("ShelfPageForward", 0f), ("SetCategoryText", 0.25f), ("ShelfPageBackward", 0.5f));
        garage.CurrentPanelPosition = Child(root, "CurrentPanelPosition", new Vector3(0f, 1f, 2f)).transform;
        // The next panel waits behind the current one (z 4 against z 2) until a page turn brings
        // it forward.
        garage.NextPanelPosition = Child(root, "NextPanelPosition", new Vector3(0f, 1f, 4f)).transform;
        garage.CurrentCategoryText = Child(root, "CurrentCategoryText", Vector3.up * 3f).AddComponent<TextMeshPro>();
        garage.NextCategoryText = Child(root, "NextCategoryText", Vector3.up * 3f).AddComponent<TextMeshPro>();
        // One name per slot, in the same order as Items and the panels. The sixth, Buggy, is the
        // Armor slot.
        garage.CategoryNames = new[]
        {
            StringIdentifier.Shop_CategoryWeapon, StringIdentifier.Shop_CategoryFront, StringIdentifier.Shop_CategoryTop,
            StringIdentifier.Shop_CategoryRear, StringIdentifier.Shop_CategoryBottom, StringIdentifier.Shop_CategoryBuggy
        };

        garage.CategorySound = root.AddComponent<AudioSource>();
        garage.GarageSound = root.AddComponent<AudioSource>();
        garage.SelectionSound = root.AddComponent<AudioSource>();
        garage.EquipSound = root.AddComponent<AudioSource>();
        garage.BuySound = root.AddComponent<AudioSource>();
        garage.CheatSound = root.AddComponent<AudioSource>();
        garage.BuyClip = Clip("Buy");
        garage.CantBuyClip = Clip("CantBuy");
        garage.OpenShopSound = Clip("OpenShop");
        garage.CloseShopSound = Clip("CloseShop");
        garage.SelectionClips = new[] { Clip("Select") };
        garage.EquipClips = new[] { Clip("Equip") };
        garage.YAYs = new[] { Clip("Yay") };
        garage.DOHs = new[] { Clip("Doh") };
        garage.starNoUpgrade = Art("StarEmpty");
        garage.starUpgrade = Art("StarFull");
        garage.ActiveColor = Color.white;
        garage.InactiveColor = Color.gray;

        GameObject cheat = Child(root, "ShopCheat", Vector3.zero);
        cheat.AddComponent<ShopCheat>().Garage = garage;

        // The shelves: one panel per slot, its items three to a row.
        garage.CategoryPanels = new ShopPanel[Items.Length];
        for (int slot = 0; slot < Items.Length; slot++)
        {
            GameObject panelObject = Child(root, "Panel_" + (VehicleSlot)slot, Vector3.zero);
            ShopPanel panel = panelObject.AddComponent<ShopPanel>();
            panel.Garage = garage;
            panel.Selector = Child(panelObject, "Selector", Vector3.zero);
            panel.Items = new ShopItem[Items[slot].Length];
            for (int i = 0; i < panel.Items.Length; i++)
            {
                panel.Items[i] = MakeItem(panelObject, (VehicleSlot)slot, i, Items[slot][i].name, Items[slot][i].stats);
            }
            garage.CategoryPanels[slot] = panel;
        }

        // The two buggies on the platform: armor plates and a star per upgrade level of every item.
        garage.Buggies = new GameObject[2];
        garage.SwitchSmokes = new ParticleSystem[2];
        garage.SmokePuffSounds = new AudioSource[2];
        BuggyConfiguration config = Child(root, "BuggyConfiguration", Vector3.zero).AddComponent<BuggyConfiguration>();
        config.ArmorControl = new BuggyArmorControl[2];
        config.PlayerSlots = new BuggyConfiguration.PlayerEquipment[2];
        config.flashEffectAnimationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        for (int p = 0; p < 2; p++)
        {
            GameObject buggy = Child(root, "GarageBuggyP" + (p + 1), Vector3.zero);
            garage.Buggies[p] = buggy;
            garage.SwitchSmokes[p] = Child(buggy, "SwitchSmoke", Vector3.zero).AddComponent<ParticleSystem>();
            garage.SmokePuffSounds[p] = buggy.AddComponent<AudioSource>();
            BuggyArmorControl armor = buggy.AddComponent<BuggyArmorControl>();
            // Six plates against six buff values below; the two arrays must stay the same length.
            armor.ArmorParts = new GameObject[6];
            for (int i = 0; i < armor.ArmorParts.Length; i++)
            {
                armor.ArmorParts[i] = Shown(Child(buggy, "ArmorPlate" + i, Vector3.zero));
            }
            armor.ArmorBuffs = new float[] { 0f, 0f, 25f, 50f, 75f, 100f };
            config.ArmorControl[p] = armor;
            config.PlayerSlots[p] = new BuggyConfiguration.PlayerEquipment
            {
                PrimSlot = Pieces(buggy, "Primary", db.PrimaryWeapons.Length),
                FrontSlot = Pieces(buggy, "Front", db.FrontSlot.Length),
                TopSlot = Pieces(buggy, "Top", db.TopSlot.Length),
                RearSlot = Pieces(buggy, "Rear", db.RearSlot.Length),
                BotSlot = Pieces(buggy, "Bottom", db.BottomSlot.Length)
            };
            // Only player one's buggy is shown at first.
            buggy.SetActive(p == 0);
        }
        garage.BuggyConfig = config;

        MakeShopUi(canvas, garage, bistro);
        return garage;
    }

    static ShopItem MakeItem(GameObject panel, VehicleSlot slot, int index, string name, string[] stats)
    {
        // Three items to a row, rows going down. Index 7 sits at column 1, row -2.
        GameObject itemObject = Child(panel, "Item_" + name, new Vector3(index % 3, -(index / 3), 0f));
        itemObject.AddComponent<BoxCollider>();
        ShopItem item = itemObject.AddComponent<ShopItem>();
        item.Name = name;
        item.EquipmentType = slot;
        item.BuyIndex = index;
        // The slot number doubles as the index into the banner's six sprites, which run in slot
        // order.
        item.BannerID = (int)slot;
        // Prices grow with the item's index. Index 4 costs 100, 750 and 1000.
        item.Price1 = 20 * (index + 1);
        item.Price2 = 150 * (index + 1);
        item.Price3 = 200 * (index + 1);
        item.StatNames = stats;
        item.ItemImage = itemObject.AddComponent<SpriteRenderer>();
        item.Star1 = Child(itemObject, "Star1", Vector3.zero);
        item.Star1.AddComponent<SpriteRenderer>();
        item.Star2 = Child(itemObject, "Star2", Vector3.zero);
        item.Star2.AddComponent<SpriteRenderer>();
        item.Star3 = Child(itemObject, "Star3", Vector3.zero);
        item.Star3.AddComponent<SpriteRenderer>();
        item.Equipped = Child(itemObject, "Equipped", Vector3.zero);
        item.Equipped.AddComponent<SpriteRenderer>();
        return item;
    }

    static BuggyConfiguration.EquipmentPiece[] Pieces(GameObject buggy, string slot, int count)
    {
        GameObject slotObject = Child(buggy, slot, Vector3.zero);
        var pieces = new BuggyConfiguration.EquipmentPiece[count];
        for (int i = 0; i < count; i++)
        {
            GameObject piece = Child(slotObject, slot + i, Vector3.zero);
            pieces[i].star = new GameObject[3];
            for (int s = 0; s < 3; s++)
            {
                // Three stars per piece, Star1 to Star3, one per upgrade level.
                pieces[i].star[s] = Shown(Child(piece, "Star" + (s + 1), Vector3.zero));
            }
        }
        return pieces;
    }

    /// <summary>
    /// The shop's screen panels: item stats, buggy stats, the buy and sell rows, money, players and prompts.
    /// </summary>
    static void MakeShopUi(GameObject canvas, ShopGarage garage, Bistro bistro)
    {
        GameObject shop = Ui("ShopUI", canvas);
        garage.ItemPanel = (RectTransform)Ui("ItemPanel", shop).transform;
        garage.ItemStatsPanel = (RectTransform)Ui("ItemStatsPanel", garage.ItemPanel.gameObject).transform;
        garage.BuggyStatsPanel = (RectTransform)Ui("BuggyStatsPanel", shop).transform;
        garage.TopRightPanel = (RectTransform)Ui("TopRightPanel", shop).transform;
        garage.BottomLeftPanel = (RectTransform)Ui("BottomLeftPanel", shop).transform;

        // Four rows must cover the longest stat list in Items, which is currently two.
        const int rows = 4;
        garage.ItemStatsRows = new GameObject[rows];
        garage.ItemStatsText = new Text[rows];
        garage.ItemStatsNumbers = new Text[rows];
        garage.ItemTrendsText = new Text[rows];
        garage.ItemStatsTendency = new GameObject[rows];
        for (int i = 0; i < rows; i++)
        {
            GameObject row = Ui("StatRow" + i, garage.ItemStatsPanel.gameObject);
            garage.ItemStatsRows[i] = row;
            garage.ItemStatsText[i] = Label(row, "Stat", "");
            garage.ItemStatsNumbers[i] = Label(row, "Value", "");
            garage.ItemTrendsText[i] = Label(row, "Trend", "");
            garage.ItemStatsTendency[i] = Ui("TrendArrow", row);
            garage.ItemStatsTendency[i].AddComponent<Image>();
        }
        garage.BuggyStatsTendency = new ShopStatsBar[4];
        string[] bars = { "Damage", "Armor", "Pressure", "PressureBalance" };
        for (int i = 0; i < bars.Length; i++)
        {
            GameObject bar = Ui("Bar" + bars[i], garage.BuggyStatsPanel.gameObject);
            ShopStatsBar statsBar = bar.AddComponent<ShopStatsBar>();
            statsBar.CurrentBar = Ui("Current", bar).AddComponent<Image>();
            statsBar.TrendBar = Ui("Trend", bar).AddComponent<Image>();
            statsBar.CurrentBar_Negative = Ui("CurrentNegative", bar).AddComponent<Image>();
            statsBar.TrendBar_Negative = Ui("TrendNegative", bar).AddComponent<Image>();
            // Only the last bar, PressureBalance, uses the tendency style.
            statsBar.IsTendencyStyle = i == 3;
            garage.BuggyStatsTendency[i] = statsBar;
        }

        GameObject item = garage.ItemPanel.gameObject;
        garage.ItemBanner = Ui("ItemBanner", item);
        garage.ItemBanner.AddComponent<Image>();
        garage.ItemBanner.AddComponent<ShopItemBanner>().BannerImages = new[]
        {
            Art("BannerPrimary"), Art("BannerFront"), Art("BannerTop"), Art("BannerRear"), Art("BannerBottom"), Art("BannerArmor")
        };
        garage.DescriptionLabel = Ui("Description", item).AddComponent<TextMeshProUGUI>();
        garage.BuyRow = Ui("BuyRow", item);
        garage.BuyPrice = Label(garage.BuyRow, "BuyPrice", "");
        garage.BuyCoin = Icon(garage.BuyRow, "BuyCoin");
        garage.BuyKeyIcon = Ui("BuyKeyIcon", garage.BuyRow).AddComponent<Image>();
        garage.BuyLabel = Label(garage.BuyRow, "BuyLabel", "Buy").gameObject;
        garage.UpgradeLabel = Label(garage.BuyRow, "UpgradeLabel", "Upgrade").gameObject;
        garage.FullyUpgradedLabel = Label(garage.BuyRow, "FullyUpgradedLabel", "Fully upgraded").gameObject;
        garage.NotEnoughGoldLabel = Label(garage.BuyRow, "NotEnoughGoldLabel", "Not enough gold").gameObject;
        garage.EquipLabel = Label(garage.BuyRow, "EquipLabel", "Equip").gameObject;
        garage.DowngradeArmorLabel = Label(garage.BuyRow, "DowngradeArmorLabel", "Downgrade").gameObject;
        garage.SellRow = Ui("SellRow", item);
        garage.SellPriceText = Label(garage.SellRow, "SellPrice", "");
        garage.SellCoin = Icon(garage.SellRow, "SellCoin");
        garage.SellText = Label(garage.SellRow, "SellText", "Sell").gameObject;
        garage.SellDowngradeText = Label(garage.SellRow, "SellDowngradeText", "Sell upgrade").gameObject;

        GameObject topRight = garage.TopRightPanel.gameObject;
        garage.MoneyLabel = Label(topRight, "Money", "0");
        garage.CategoryUIText = Label(topRight, "Category", "");
        garage.PlayerOneImage = Icon(topRight, "PlayerOne");
        garage.PlayerTwoImage = Icon(topRight, "PlayerTwo");
        // Player two's marker stays hidden until a second player joins.
        garage.PlayerTwoImage.SetActive(false);
        garage.PlayerSwitchButton = Icon(topRight, "PlayerSwitchButton");
        garage.BackButton = ButtonWithLabel(garage.BottomLeftPanel.gameObject, "Back");
        garage.BackButton.onClick.AddListener(garage.BackButtonPressed);
        garage.StartGameButton = ButtonWithLabel(garage.BottomLeftPanel.gameObject, "StartGame");
        garage.StartGameButton.onClick.AddListener(garage.StartSelectedLevel);

        // Free play's Back question: Submit answers yes (back to the world map), Cancel no (the garage again).
        garage.QuitPrompt = Ui("QuitPrompt", shop);
        Label(garage.QuitPrompt, "Question", "Back to the world map?");
        Button quitYes = ButtonWithLabel(garage.QuitPrompt, "Yes");
        Button quitNo = ButtonWithLabel(garage.QuitPrompt, "No");
        quitYes.onClick.AddListener(bistro.BackFromGarage);
        // The listeners run in the order added: the prompt is hidden first, then garage input is
        // unlocked.
        quitNo.onClick.AddListener(() => garage.QuitPrompt.SetActive(false));
        quitNo.onClick.AddListener(() => garage.LockInput(false));
        foreach (Button answer in new[] { quitYes, quitNo })
        {
            ButtonAddInput key = answer.gameObject.AddComponent<ButtonAddInput>();
            // Yes answers to Submit and No to Cancel. Either player's input counts.
            key.rewiredButton = answer == quitYes ? "Submit" : "Cancel";
            key.IncludePlayerTwoInput = true;
        }
        // The prompt is built visible and hidden only once its buttons are wired.
        garage.QuitPrompt.SetActive(false);

        // Player two's refund question after a drop-in: Submit sells player two's items, Cancel keeps them.
        GameObject dropIn = Ui("DropInDialog", shop);
        dropIn.SetActive(false);
        Label(dropIn, "Hint", "Player 2 joined: take the refund or keep the buggy?");
        dropIn.AddComponent<DropInDialog>().Garage = garage;
        garage.DropInDialog = dropIn;
    }

    /// <summary>
    /// The world map (inactive until opened): 33 level points along the map, the cursor arrow, the
    /// level texts, the locked panel, the buttons, clouds and the highscore plate's prefab.
    /// </summary>
    static GameObject MakeWorldMap(Bistro bistro)
    {
        // The map has its own root Canvas, apart from HubCanvas, so it can be shown and hidden as
        // a whole.
        GameObject root = Ui("WorldMap", null);
        root.SetActive(false);
        root.AddComponent<Canvas>();
        GameObject frame = Ui("MapFrame", root);
        GameObject mapObject = Ui("Map", frame);
        mapObject.AddComponent<AudioSource>();
        WorldMapGUI map = mapObject.AddComponent<WorldMapGUI>();
        map.BistroObject = bistro;
        map.levelDotSelectionSoundClips = new[] { Clip("LevelDot") };

        GameObject plate = Ui("HighscorePlate", null);
        plate.SetActive(false);
        plate.AddComponent<HighscoreGUI>();
        EngineDriver.MakePrefab(plate);
        // The plate is set inactive again after MakePrefab so it stays inactive whatever that call
        // did.
        plate.SetActive(false);
        map.highscorePlatePrefab = plate;

        LevelInfoDatabase infos = ScriptableObject.CreateInstance<LevelInfoDatabase>();
        infos.name = "LevelInfoDatabase";
        infos.LevelInfos = new LevelInfoData[ProfileDataManager.NumberOfLevels];
        // Level infos and level points share one index and one length.
        map.LevelPoints = new GameObject[ProfileDataManager.NumberOfLevels];
        for (int i = 0; i < map.LevelPoints.Length; i++)
        {
            // i 0 gives riverbed1, i 11 castle1, i 32 underground11.
            string scene = sAreas[i / 11] + (i % 11 + 1);
            // riverbed1 states what its scene holds; the levels not built here keep placeholder totals.
            infos.LevelInfos[i] = new LevelInfoData { SceneName = scene, MaxGold = i == 0 ? Riverbed1Scene.GoldTotal : 500 + 50 * i, MaxEnemies = i == 0 ? Riverbed1Scene.EnemyCount : 20 + i, TruckGold = 50, CheckpointGold = 20, EnemyGold = 5 };
            GameObject pointObject = Ui("LevelPoint_" + scene, mapObject);
            ((RectTransform)pointObject.transform).anchoredPosition = new Vector2(120f * i, 0f);
            LevelPoint point = pointObject.AddComponent<LevelPoint>();
            point.TargetSceneName = scene;
            point.SelectedBackdrop = Ui("SelectedBackdrop", pointObject).AddComponent<Image>();
            point.SelectedBackdrop.gameObject.SetActive(false);
            point.EffectA = Icon(pointObject, "EffectA");
            point.EffectB = Icon(pointObject, "EffectB");
            point.EffectC = Icon(pointObject, "EffectC");
            point.Lock = Icon(pointObject, "Lock");
            point.Bronze = Icon(pointObject, "Bronze");
            point.Silver = Icon(pointObject, "Silver");
            point.Gold = Icon(pointObject, "Gold");
            foreach (GameObject marker in new[] { point.EffectA, point.EffectB, point.EffectC, point.Lock, point.Bronze, point.Silver, point.Gold })
            {
                // All markers start hidden; the level point shows what its progress earns.
                marker.SetActive(false);
            }
            map.LevelPoints[i] = pointObject;
        }
        map.LevelInfoData = infos;
        map.CurrentLevelArrow = (RectTransform)Icon(mapObject, "CurrentLevelArrow").transform;

        GameObject clouds = Ui("Clouds", frame);
        ((RectTransform)clouds.transform).sizeDelta = new Vector2(1920f, 300f);
        WorldmapClouds cloudScript = clouds.AddComponent<WorldmapClouds>();
        GameObject cloud = Ui("Cloud", null);
        cloud.AddComponent<Image>();
        cloudScript.CloudObjects = new[] { EngineDriver.MakePrefab(cloud) };
        // Eight clouds, each given a speed from 5 to 20 and a scale from 0.5 to 1.5.
        cloudScript.CloudCount = 8;
        cloudScript.CloudSpeedRange = new Vector2(5f, 20f);
        cloudScript.CloudSizeRange = new Vector2(0.5f, 1.5f);

        GameObject info = Ui("LevelInfoPanel", root);
        map.LevelInfoPanel = info;
        map.AreaLabel = Label(info, "Area", "");
        map.LevelNumber = Label(info, "LevelNumber", "");
        map.LevelName = Label(info, "LevelName", "");
        map.BestEnemyKills = Label(info, "BestEnemyKills", "");
        map.BestGoldCollected = Label(info, "BestGold", "");
        map.BestTime = Label(info, "BestTime", "");
        map.BestScore = Label(info, "BestScore", "");
        GameObject locked = Ui("LevelLockedPanel", root);
        locked.AddComponent<Image>();
        Label(locked, "Text", "");
        ((RectTransform)locked.transform).anchoredPosition = new Vector2(-500f, 0f);
        locked.SetActive(false);
        map.LevelLockedPanel = (RectTransform)locked.transform;
        map.FreeplayNotUnlocked_Panel = Ui("FreeplayNotUnlocked", root);
        map.highscoreButton = ButtonWithLabel(root, "Highscore").gameObject;
        map.playButton = ButtonWithLabel(root, "Play").gameObject;
        map.exitButton = ButtonWithLabel(root, "Exit").gameObject;
        map.prevLvlButton = ButtonWithLabel(root, "PreviousLevel").gameObject;
        map.nextLvlButton = ButtonWithLabel(root, "NextLevel").gameObject;
        return root;
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            // Passing false keeps the local values rather than the world ones, so the position set
            // next is relative to the parent.
            go.transform.SetParent(parent.transform, false);
        }
        // Without a parent the object is a scene root, and the local position is its world
        // position.
        go.transform.localPosition = localPosition;
        return go;
    }

    // A child object that shows something (a placeholder mesh) while active.
    static GameObject Shown(GameObject go)
    {
        go.AddComponent<MeshRenderer>();
        return go;
    }

    static GameObject Ui(string name, GameObject parent)
    {
        // A RectTransform is given at creation, which the casts to RectTransform elsewhere rely
        // on.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        return go;
    }

    static Text Label(GameObject parent, string name, string text)
    {
        Text label = Ui(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static GameObject Icon(GameObject parent, string name)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>();
        return go;
    }

    static Button ButtonWithLabel(GameObject parent, string name)
    {
        GameObject go = Icon(parent, name);
        // The button's caption is its object name, so "StartGame" shows as written.
        Label(go, "Label", name);
        return go.AddComponent<Button>();
    }

    static Sprite Art(string name)
    {
        // A blank 4×4 texture with a centered pivot, named so lookups by name find it.
        Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    static AudioClip Clip(string name)
    {
        // 22050 mono samples at 44100 Hz make half a second.
        return AudioClip.Create(name, 22050, 1, 44100, false);
    }
}
