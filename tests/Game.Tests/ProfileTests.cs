using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Task = U3D.Threading.Tasks.Task;
using P = PlayerInformation.PlayerNumber;

public class ProfileTests
{
    // A new run of the game on the given data folder: the manager wakes and reads every slot.
    static ProfileDataManager StartGame(string dir, List<KeyValuePair<int, bool>> slotReports = null)
    {
        Task.WaitForWorkers();
        EngineDriver.Reset();
        EngineDriver.SetDataFolder(dir);
        ProfileDataManager manager = new GameObject("ProfileDataManager").AddComponent<ProfileDataManager>();
        List<KeyValuePair<int, bool>> reports = slotReports ?? new List<KeyValuePair<int, bool>>();
        manager.NotifyMeOfSlotLoading((slot, exists) => reports.Add(new KeyValuePair<int, bool>(slot, exists)));
        SavesFixture.RunUntil(() => reports.Count >= ProfileDataManager.NumberOfProfiles);
        return manager;
    }

    static ProfileDataManager NewProfile(string dir, int slot)
    {
        ProfileDataManager manager = StartGame(dir);
        // The slot must be empty for CreateProfileIfEmpty to make a profile.
        Assert.Equal(PlayerProfileGUI.SavgameStates.New, manager.SelectProfile(slot));
        manager.CreateProfileIfEmpty(slot);
        return manager;
    }

    static string SlotFile(string dir, int slot)
    {
        // Profiles are saved through the Steam file access, so slot files sit under steam_remote.
        return Path.Combine(dir, "steam_remote", "slot" + slot + ".sav");
    }

    [Fact]
    public void NewProfileIsSavedToItsSlot()
    {
        string dir = SavesFixture.FreshEngine();
        ProfileDataManager manager = NewProfile(dir, 1);
        Assert.True(manager.HasProfile(1));
        manager.SaveCurrentProfile();
        Task.WaitForWorkers();
        Assert.True(File.Exists(SlotFile(dir, 1)));

        manager = StartGame(dir);
        Assert.True(manager.HasProfile(1));
        Assert.False(manager.HasProfile(0));
        // Level 0 has no best time yet: the tutorial is not finished.
        Assert.Equal(PlayerProfileGUI.SavgameStates.TutorialNotFinisched, manager.SelectProfile(1));
    }

    [Fact]
    public void SavedProfileLoadsBack()
    {
        string dir = SavesFixture.FreshEngine();
        ProfileDataManager manager = NewProfile(dir, 2);
        manager.SetProfileDifficulty((int)Difficulty.Hard);
        manager.SetProfileCoopMode(true);
        manager.SaveCurrentProfile();
        manager.SetLastProfileUsedGlobalToCurrent();
        Task.WaitForWorkers();
        // The frame lets the global profile write started above complete before progress changes.
        EngineDriver.RunFrame();
        // The tutorial level is finished.
        ProgressData.SetLevelState(0, LevelCompleteRank.silver);
        ProgressData.UpdateBestScore(0, 95, 12, 40, 1500);
        // This save is not waited for here; StartGame drains the workers first.
        manager.SaveCurrentProfile();

        List<KeyValuePair<int, bool>> reports = new List<KeyValuePair<int, bool>>();
        manager = StartGame(dir, reports);
        Assert.Contains(new KeyValuePair<int, bool>(2, true), reports);
        // Slot 0 was never saved, so it is reported missing.
        Assert.Contains(new KeyValuePair<int, bool>(0, false), reports);
        bool globalLoaded = false;
        manager.OnGlobalProfileLoaded += () => globalLoaded = true;
        manager.LoadGlobalProfileData();
        SavesFixture.RunUntil(() => globalLoaded);
        Assert.Equal(2, manager.LastPlayedProfile);

        Assert.Equal(PlayerProfileGUI.SavgameStates.Old, manager.SelectProfile(2));
        Assert.Equal((int)Difficulty.Hard, manager.GetProfileDifficulty());
        Assert.True(manager.GetProfileCoopMode());
        // With level 0 finished, the current level is 1.
        Assert.Equal(1, manager.GetProfileCurrentLevel());
        Assert.Equal(LevelCompleteRank.silver, ProgressData.GetLevelRank(0));
        Assert.Equal(1500, manager.GetCurrentScore());
    }

    [Fact]
    public void DeletedProfileIsGone()
    {
        string dir = SavesFixture.FreshEngine();
        ProfileDataManager manager = NewProfile(dir, 3);
        manager.SaveCurrentProfile();
        Task.WaitForWorkers();

        manager = StartGame(dir);
        manager.SelectProfile(3);
        bool done = false;
        manager.DeleteProfile(() => done = true);
        // Deleting runs its callback before it returns, and the file is gone at once.
        Assert.True(done);
        Assert.False(File.Exists(SlotFile(dir, 3)));
        // The slots are read again, so the slot has to be empty on disk too.
        manager.LoadFromFileSystem();
        Assert.Equal(PlayerProfileGUI.SavgameStates.New, manager.SelectProfile(3));
    }

    [Fact]
    public void ProgressIsKeptInSlotAndGlobalProfile()
    {
        string dir = SavesFixture.FreshEngine();
        ProfileDataManager manager = NewProfile(dir, 0);
        ProgressData.SetLevelState(4, LevelCompleteRank.gold);
        ProgressData.SetLevelStateGlobal(4, LevelCompleteRank.gold);
        ProgressData.UpdateBestScore(4, 120, 30, 55, 2000);
        // A worse run keeps the best values.
        ProgressData.UpdateBestScore(4, 150, 10, 20, 900);
        // Index 1 is player two, the same player the shop calls below use.
        PlayerShopData equip = manager.GetShopData(1);
        ShopData.BuyItem(P.two, VehicleSlot.Front, 2);
        ShopData.EquipItem(P.two, VehicleSlot.Front, 2);
        // Player two's equipment is kept for level 4 separately from the slot inventory.
        ProgressData.UpdateLevelEquipForPlayer(1, 4, equip);
        manager.SaveCurrentProfile();
        manager.SaveGlobalProfileData();

        manager = StartGame(dir);
        bool globalLoaded = false;
        manager.OnGlobalProfileLoaded += () => globalLoaded = true;
        manager.LoadGlobalProfileData();
        SavesFixture.RunUntil(() => globalLoaded);
        manager.SelectProfile(0);
        foreach (LevelItemData level in new[] { ProgressData.GetLevelData(4), ProgressData.GetGlobalLevelData(4) })
        {
            Assert.Equal(LevelCompleteRank.gold, level.CompleteRank);
            Assert.Equal(120, level.BestTime);
            Assert.Equal(30, level.BestEnemiesKilled);
            Assert.Equal(55, level.BestGold);
            Assert.Equal(2000, level.BestScore);
        }
        // A gold rank on level 4 opens level 5 as current.
        Assert.Equal(LevelCompleteRank.current, ProgressData.GetLevelRank(5));
        PlayerShopData levelEquip = ShopData.LevelInventories(1, 4);
        Assert.Equal(UpgradeStars.OneStar, levelEquip.GetFrontUpgradesBought(2));
        Assert.Equal(2, levelEquip.FrontSlotEquipped);
    }

    [Fact]
    public void FreeplayProfileIsNeverWritten()
    {
        string dir = SavesFixture.FreshEngine();
        ProfileDataManager manager = StartGame(dir);
        manager.StartFreeplayMode();
        ShopData.BuyItem(P.one, VehicleSlot.Primary, 0);
        // Starting freeplay again drops the purchase made in the first one.
        manager.StartFreeplayMode();
        Assert.True(manager.HasProfile(5));
        Assert.Equal(UpgradeStars.NoStar, ShopData.Inventories(0).GetPrimaryWeaponsBought(0));
        manager.SaveCurrentProfile();
        // Leaving the game saves the current profile too.
        Object.Destroy(manager.gameObject);
        EngineDriver.RunFrame();
        Task.WaitForWorkers();
        Assert.False(File.Exists(SlotFile(dir, 5)));
    }

    [Fact]
    public void InventoryChangesPerPlayerAndSlotAreSaved()
    {
        string dir = SavesFixture.FreshEngine();
        ProfileDataManager manager = NewProfile(dir, 4);
        ShopData.Inventories(0).MutateMoney(new ObscureInt(500).ObscureValue);
        ShopData.BuyItem(P.one, VehicleSlot.Primary, 3);
        // Buying the same item twice raises it to upgrade status 2.
        ShopData.BuyItem(P.one, VehicleSlot.Primary, 3);
        ShopData.BuyItem(P.one, VehicleSlot.Armor, 1);
        ShopData.BuyItem(P.one, VehicleSlot.Rear, 0);
        ShopData.SellItem(P.one, VehicleSlot.Rear, 0);
        ShopData.EquipItem(P.one, VehicleSlot.Primary, 3);
        ShopData.EquipItem(P.one, VehicleSlot.Top, 1);
        ShopData.UnequipItem(P.one, VehicleSlot.Top);
        ShopData.BuyItem(P.two, VehicleSlot.Bottom, 5);
        // Player two's inventory is reset, which clears the bottom item and the money.
        ShopData.ResetInventory(1);
        manager.SaveCurrentProfile();

        manager = StartGame(dir);
        manager.SelectProfile(4);
        Assert.Equal(500, ((ObscureInt)ShopData.Inventories(0).Money).Value);
        Assert.Equal(2, ShopData.GetUpgradeStatus(P.one, VehicleSlot.Primary, 3));
        Assert.Equal(1, ShopData.GetUpgradeStatus(P.one, VehicleSlot.Armor, 1));
        Assert.Equal(0, ShopData.GetUpgradeStatus(P.one, VehicleSlot.Rear, 0));
        Assert.True(ShopData.GetEquipStatus(P.one, VehicleSlot.Primary, 3));
        Assert.False(ShopData.SlotEquipped(VehicleSlot.Top, P.one));
        Assert.Equal(0, ShopData.GetUpgradeStatus(P.two, VehicleSlot.Bottom, 5));
        Assert.Equal(0, ((ObscureInt)ShopData.Inventories(1).Money).Value);
    }
}
