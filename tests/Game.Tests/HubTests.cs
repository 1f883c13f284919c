using System.IO;
using Rewired;
using Rewired.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using P = PlayerInformation.PlayerNumber;

namespace Game.Tests
{
    // The hub as the game enters it: input, localization, the game mode and a new profile on the
    // given level, then scene "preLevel" built by the host.
    internal static class HubRig
    {
        /// <summary>
        /// The data folder of the fresh engine. Saves land under its steam_remote subfolder.
        /// </summary>
        public static string Folder;

        public static void Enter(GameMode mode, int currentLevel = 0, bool playerTwo = false, Bistro.BistroSubMenues start = Bistro.BistroSubMenues.Garage)
        {
            Folder = SavesFixture.FreshEngine(typeof(Bistro));
            Bistro.StartBistroWithSubMenueIndex = start;
            PressureInputManager.StopShakeController(0);
            PressureInputManager.StopShakeController(1);
            GameObject input = new GameObject("RewiredInputManager");
            // Kept inactive so all three components are attached before any of them wakes. It is
            // then made a prefab for the bootstrapper to instantiate.
            input.SetActive(false);
            input.AddComponent<Rewired.InputManager>();
            input.AddComponent<UserDataStore_PlayerPrefs>();
            input.AddComponent<PressureInputManager>();
            EngineDriver.MakePrefab(input);
            GameObject boot = new GameObject("Boot");
            // Inactive until PreloadPreloaderScene and the prefab are set, so the bootstrapper
            // wakes with them in place.
            boot.SetActive(false);
            RewiredBootstrapper bootstrapper = boot.AddComponent<RewiredBootstrapper>();
            bootstrapper.PreloadPreloaderScene = false;
            bootstrapper.RewiredInputManagerPrefab = input;
            boot.SetActive(true);
            // One frame lets the bootstrapper bring up input before player two can drop in.
            EngineDriver.RunFrame();
            if (playerTwo)
            {
                PressureInputManager.PlayerTwoDropIn(ReInputDriver.ConnectJoystick("XInput Gamepad"));
            }

            GameObject loc = new GameObject("LocalizationManager");
            // Activated only after the overrides are set, so the hub is in English whatever the OS
            // language.
            loc.SetActive(false);
            LocalizationManager localization = loc.AddComponent<LocalizationManager>();
            localization.OverrideFetchOSLanguage = true;
            localization.OverrideLanguage = Languages.en;
            loc.SetActive(true);

            GameManager.Instance.CurrentMode = mode;
            ProfileDataManager profiles = new GameObject("ProfileDataManager").AddComponent<ProfileDataManager>();
            int slots = 0;
            profiles.NotifyMeOfSlotLoading((slot, exists) => slots++);
            // Waits until every profile slot has reported, so the profile calls below act on
            // loaded slots.
            SavesFixture.RunUntil(() => slots >= ProfileDataManager.NumberOfProfiles);
            if (mode == GameMode.Freeplay)
            {
                profiles.StartFreeplayMode();
            }
            else
            {
                profiles.SelectProfile(0);
                profiles.CreateProfileIfEmpty(0);
            }
            // Every level below currentLevel gets bronze and currentLevel itself is current, in
            // both profile and global data. For example, 2 gives levels 0 and 1 bronze and level 2
            // current.
            for (int i = 0; i < currentLevel; i++)
            {
                ProgressData.SetLevelState(i, LevelCompleteRank.bronze);
                ProgressData.SetLevelStateGlobal(i, LevelCompleteRank.bronze);
            }
            ProgressData.SetLevelState(currentLevel, LevelCompleteRank.current);
            ProgressData.SetLevelStateGlobal(currentLevel, LevelCompleteRank.current);

            // Scenes must be registered before "preLevel" can load. Three frames let the hub
            // build.
            EngineDriver.RegisterScenes(Scenes.All);
            SceneManager.LoadScene("preLevel");
            EngineDriver.RunFrames(3);
        }

        public static T Find<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        public static void Press(string action, int player = 0, int frames = 2)
        {
            ReInputDriver.PressAction(action, player);
            EngineDriver.RunFrames(frames);
        }

        public static int Money(int player)
        {
            // Money is stored obscured, so reads unwrap it and SetMoney wraps the plain amount.
            return ((ObscureInt)ShopData.Inventories(player).Money).Value;
        }

        public static void SetMoney(int player, int money)
        {
            ShopData.Inventories(player).MutateMoney(new ObscureInt(money).ObscureValue);
        }

        // Opens the garage from the bistro (the garage spot is selected on entering) and waits for the camera.
        public static ShopGarage OpenGarage()
        {
            Press("Submit");
            // One second lets the camera reach the garage, after which the garage must accept
            // input.
            EngineDriver.RunSeconds(1f);
            ShopGarage garage = Find<ShopGarage>();
            Assert.False(garage.inputLocked());
            return garage;
        }
    }

    public class HubTests
    {
        [Fact]
        public void EnteringTheHubSetsTheEnvironmentAndSelectsTheGarageInTheCampaign()
        {
            // At level 15 the hub shows the castle environment rather than the riverbed.
            HubRig.Enter(GameMode.Campaign, 15);

            Bistro bistro = HubRig.Find<Bistro>();
            Assert.False(bistro.EnvRiverbed.activeSelf);
            Assert.True(bistro.EnvCastle.activeSelf);
            Assert.True(bistro.GarageSpot.activeSelf);
            Assert.Empty(EngineDriver.Exceptions);
        }
        [Fact]
        public void TheSelectorMovesBetweenTheSpotsAndCancelOpensTheExitMenuWhichSavesAndReturnsToTheMainMenu()
        {
            HubRig.Enter(GameMode.Campaign, 3);
            Bistro bistro = HubRig.Find<Bistro>();

            bistro.MoveSelectorRight();
            Assert.True(bistro.MapSpot.activeSelf);
            Assert.False(bistro.GarageSpot.activeSelf);
            // Holding the axis for two frames moves the selector one spot, from the map to the
            // bistro.
            ReInputDriver.SetActionAxis("Move Horizontal Menu", 1f);
            EngineDriver.RunFrames(2);
            ReInputDriver.SetActionAxis("Move Horizontal Menu", 0f);
            Assert.True(bistro.BistroSpot.activeSelf);
            Assert.False(bistro.MapSpot.activeSelf);

            HubRig.Press("Cancel");
            Assert.True(bistro.ExitPrompt.activeSelf);
            HubRig.Press("Submit");
            // The profile is written on worker threads, so the test waits for them before checking
            // the save file.
            U3D.Threading.Tasks.Task.WaitForWorkers();
            Assert.True(File.Exists(Path.Combine(HubRig.Folder, "steam_remote", "slot0.sav")));
            Assert.Equal("preloaderScene", SceneManager.GetActiveScene().name);
            Assert.Equal("MainMenu", ScenePreloader.sNextSceneName);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void FreePlayOpensTheMapAndSubmitLoadsTheChosenLevelThroughTheLoadingScreen()
        {
            HubRig.Enter(GameMode.Freeplay, 2, start: Bistro.BistroSubMenues.Map);
            Bistro bistro = HubRig.Find<Bistro>();
            Assert.True(bistro.WorldMap.activeSelf);
            WorldMapGUI map = bistro.WorldMap.GetComponentInChildren<WorldMapGUI>();

            // Levels 0 and 1 are ranked, 2 is open, 3 is locked: the cursor stops at 2.
            LevelPoint[] points = map.GetComponentsInChildren<LevelPoint>();
            Assert.True(points[0].Bronze.activeSelf);
            Assert.False(points[0].Gold.activeSelf);
            Assert.True(points[3].Lock.activeSelf);
            Assert.False(points[2].Lock.activeSelf);
            // Four steps are tried, but level 3 is locked, so the cursor stays on 2. The 0.3
            // seconds let each move finish.
            for (int i = 0; i < 4; i++)
            {
                map.NextLevel();
                EngineDriver.RunSeconds(0.3f);
            }
            Assert.Equal(2, map.CurrentLevel);
            Assert.Equal("riverbed3", map.GetSelectedLevelName());
            // The panel is shown for level 2, the open but unranked level.
            Assert.True(map.LevelLockedPanel.gameObject.activeSelf);

            // Submit in free play gives both players the gold of the earlier levels and opens the garage.
            HubRig.Press("Submit");
            EngineDriver.RunSeconds(1f);
            Assert.False(bistro.WorldMap.activeSelf);
            ShopGarage garage = HubRig.Find<ShopGarage>();
            Assert.False(garage.inputLocked());

            // Back asks first: Cancel answers no (the garage takes input again), Submit yes (the map).
            HubRig.Press("Cancel");
            Assert.True(garage.QuitPrompt.activeSelf);
            HubRig.Press("Cancel");
            Assert.False(garage.QuitPrompt.activeSelf);
            Assert.False(garage.inputLocked());
            // Cancel then Submit answers yes, which returns to the map.
            HubRig.Press("Cancel");
            HubRig.Press("Submit");
            Assert.False(garage.QuitPrompt.activeSelf);
            Assert.True(bistro.WorldMap.activeSelf);

            // Submit on the map opens the garage again and StartLevel leaves it. The level loads
            // through the preloader scene.
            HubRig.Press("Submit");
            EngineDriver.RunSeconds(1f);
            HubRig.Press("StartLevel");
            Assert.Equal("preloaderScene", SceneManager.GetActiveScene().name);
            Assert.Equal("riverbed3", ScenePreloader.sNextSceneName);
            Assert.Equal(2, Bistro.freeplayLastPlayedLevel);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void TheLockedPanelSlidesBackAfterBeingHiddenAndTheCastleBossKeepsTheCastle()
        {
            HubRig.Enter(GameMode.Freeplay, 22, start: Bistro.BistroSubMenues.Map);
            WorldMapGUI map = HubRig.Find<WorldMapGUI>();
            LevelInfoData level1 = map.LevelInfoData.LevelInfos[1];
            // Level 1 gets its full MaxGold, so it alone should hide the locked panel.
            ProgressData.GetGlobalLevelData(1).MutateBestGold((int)level1.MaxGold);

            // Level 0 is short of gold: the panel slides in; level 1 has it all: out; level 2: in again.
            EngineDriver.RunSeconds(1f);
            // The panel rests at x = 81 when in and x = -500 when out, checked to one decimal
            // place.
            Assert.Equal(81f, map.LevelLockedPanel.anchoredPosition.x, 1);
            map.NextLevel();
            EngineDriver.RunSeconds(1f);
            Assert.Equal(-500f, map.LevelLockedPanel.anchoredPosition.x, 1);
            map.NextLevel();
            EngineDriver.RunSeconds(1f);
            Assert.Equal(81f, map.LevelLockedPanel.anchoredPosition.x, 1);

            // Level 21 is the castle's boss: the hub shows the castle, as entering the hub does.
            for (int i = 0; i < 19; i++)
            {
                map.NextLevel();
                EngineDriver.RunSeconds(0.3f);
            }
            Assert.Equal(21, map.CurrentLevel);
            map.PlayLevel();
            Bistro bistro = HubRig.Find<Bistro>();
            Assert.True(bistro.EnvCastle.activeSelf);
            Assert.False(bistro.EnvUnderground.activeSelf);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void TheGarageBuysEquipsSellsAndSwitchesPlayersAndLeavingSavesTheProfile()
        {
            HubRig.Enter(GameMode.Campaign, 1, playerTwo: true);
            // What riverbed1 pays without the hornet's drop.
            HubRig.SetMoney(0, 30);
            HubRig.SetMoney(1, 50);
            ShopGarage garage = HubRig.OpenGarage();
            Assert.Equal("30", garage.MoneyLabel.text);

            // The first primary weapon: price 20, its stats shown.
            Assert.Equal("20", garage.BuyPrice.text);
            Assert.True(garage.BuyLabel.activeSelf);
            Assert.True(garage.ItemStatsText[0].enabled);
            HubRig.Press("Submit");
            // 30 - 20 = 10.
            Assert.Equal(10, HubRig.Money(0));
            Assert.Equal(1, ShopData.GetUpgradeStatus(P.one, VehicleSlot.Primary, 0));
            Assert.True(ShopData.GetEquipStatus(P.one, VehicleSlot.Primary, 0));
            Assert.Equal("10", garage.MoneyLabel.text);
            // The buggy shows the equipped weapon with one star.
            Assert.True(garage.BuggyConfig.PlayerSlots[0].PrimSlot[0].star[0].activeSelf);

            // The second weapon costs 40: refused.
            ReInputDriver.SetActionAxis("Move Horizontal Menu", 1f);
            EngineDriver.RunFrames(2);
            ReInputDriver.SetActionAxis("Move Horizontal Menu", 0f);
            Assert.Equal(1, garage.CurrentPanel.CurrentItemIndex);
            // The price of 40 exceeds the 10 left, so the label shows and Submit buys nothing.
            Assert.True(garage.NotEnoughGoldLabel.activeSelf);
            HubRig.Press("Submit");
            Assert.Equal(10, HubRig.Money(0));
            Assert.Equal(0, ShopData.GetUpgradeStatus(P.one, VehicleSlot.Primary, 1));

            // Sell the first one back (75% on normal difficulty): money back, the slot empty.
            garage.CurrentPanel.SelectItem(0);
            HubRig.Press("Secondary Menu");
            // 10 + 75% of 20 = 25.
            Assert.Equal(25, HubRig.Money(0));
            Assert.Equal(0, ShopData.GetUpgradeStatus(P.one, VehicleSlot.Primary, 0));
            Assert.False(ShopData.SlotEquipped(VehicleSlot.Primary, P.one));
            Assert.False(garage.BuggyConfig.PlayerSlots[0].PrimSlot[0].star[0].activeSelf);

            // The next category and back: the shelf's page-turn events show the new page and free the input.
            EngineDriver.RunSeconds(0.3f);
            HubRig.Press("Right Trigger");
            // Input stays locked while the page turns. The 0.6 seconds let the turn's events
            // unlock it.
            Assert.True(garage.inputLocked());
            EngineDriver.RunSeconds(0.6f);
            Assert.Equal(VehicleSlot.Front, garage.CurrentPanel.CurrentItem.EquipmentType);
            Assert.Equal("Shop_CategoryFront", garage.CurrentCategoryText.text);
            HubRig.Press("Left Trigger");
            EngineDriver.RunSeconds(0.6f);
            Assert.Equal(VehicleSlot.Primary, garage.CurrentPanel.CurrentItem.EquipmentType);
            Assert.False(garage.inputLocked());

            // Player two's money and buggy.
            HubRig.Press("Primary Menu");
            Assert.Equal(P.two, garage.CurrentPlayer);
            Assert.Equal("50", garage.MoneyLabel.text);
            Assert.True(garage.Buggies[1].activeSelf);

            HubRig.Find<Bistro>().ExitGarage();
            U3D.Threading.Tasks.Task.WaitForWorkers();
            Assert.True(File.Exists(Path.Combine(HubRig.Folder, "steam_remote", "slot0.sav")));
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void TheDropInDialogSellsPlayerTwosItemsOrKeepsThem()
        {
            HubRig.Enter(GameMode.Campaign, 1, playerTwo: true);
            ProfileDataManager.Instance.SetProfileDropIn(true);
            // With player two at 0 money, the 20 after selling is the weapon's full price, not the
            // 75% a garage sale pays.
            HubRig.SetMoney(1, 0);
            ShopData.BuyItem(P.two, VehicleSlot.Primary, 0);
            ShopData.EquipItem(P.two, VehicleSlot.Primary, 0);
            ShopGarage garage = HubRig.OpenGarage();

            HubRig.Press("Primary Menu");
            Assert.True(garage.DropInDialog.activeSelf);
            Assert.True(garage.inputLocked());
            // The dialog is answered with player two's Submit, and the drop-in flag is cleared.
            HubRig.Press("Submit", 1);
            Assert.False(garage.DropInDialog.activeSelf);
            Assert.Equal(20, HubRig.Money(1));
            Assert.Equal(0, ShopData.GetUpgradeStatus(P.two, VehicleSlot.Primary, 0));
            Assert.False(ProfileDataManager.Instance.GetProfileDropIn());

            // Kept: a later drop-in leaves player two's items alone.
            ShopData.BuyItem(P.two, VehicleSlot.Front, 0);
            ProfileDataManager.Instance.SetProfileDropIn(true);
            // Player two switches back to player one, and player one switches to player two again.
            // With drop-in set once more, the dialog reappears.
            HubRig.Press("Primary Menu", 1);
            HubRig.Press("Primary Menu");
            Assert.True(garage.DropInDialog.activeSelf);
            HubRig.Press("Cancel", 1);
            Assert.False(garage.DropInDialog.activeSelf);
            Assert.Equal(1, ShopData.GetUpgradeStatus(P.two, VehicleSlot.Front, 0));
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void TheBistroSpotQueuesAGossipLineThatDisappearsAfterItsTime()
        {
            HubRig.Enter(GameMode.Campaign, 3);
            Bistro bistro = HubRig.Find<Bistro>();
            bistro.SelectBistro();
            HubRig.Press("Submit");
            DialogueSystem dialogue = DialogueSystem.Instance;
            EngineDriver.RunSeconds(1f);
            // The text must be a real line, neither empty nor the "INVALID" text.
            Assert.NotEqual("", dialogue.DialogueTextField.text);
            Assert.NotEqual("INVALID", dialogue.DialogueTextField.text);
            Assert.Equal(Vector3.one, dialogue.SpeechBubble.localScale);
            Assert.NotNull(dialogue.DialogueImage.sprite);

            EngineDriver.RunSeconds(6f);
            Assert.Equal(Vector3.zero, dialogue.SpeechBubble.localScale);

            // Queued lines show one after another; finishing the front shows the next; clearing empties the queue.
            int first = dialogue.QueueDialogue(StringIdentifier.Tutorial_Message_1, "ED1", 100f);
            dialogue.QueueDialogue(StringIdentifier.Tutorial_Message_7, "ED2", 100f);
            EngineDriver.RunFrames(2);
            string firstText = dialogue.DialogueTextField.text;
            dialogue.FinishDialogue(first);
            EngineDriver.RunFrames(2);
            Assert.NotEqual(firstText, dialogue.DialogueTextField.text);
            Assert.Equal("ED2", dialogue.DialogueImage.sprite.name);
            dialogue.ClearDialogueQueue();
            dialogue.HideDialogueCompletely();
            EngineDriver.RunSeconds(1f);
            Assert.Equal(Vector3.zero, dialogue.SpeechBubble.localScale);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void TheShopCheatKeysDoNothingWithoutDebugMode()
        {
            HubRig.Enter(GameMode.Campaign, 1);
            HubRig.SetMoney(0, 100);
            HubRig.OpenGarage();
            // Without debug mode no ShopCheat exists, so Ctrl+Shift+Home leaves the 100 untouched.
            Assert.Null(HubRig.Find<ShopCheat>());
            EngineDriver.PressKey(KeyCode.LeftControl);
            EngineDriver.PressKey(KeyCode.LeftShift);
            EngineDriver.PressKey(KeyCode.Home);
            EngineDriver.RunFrames(2);
            Assert.Equal(100, HubRig.Money(0));
            Assert.Empty(EngineDriver.Exceptions);
        }
    }
}
