using UnityEngine;
using System;

/// <summary>
/// This takes care of fetching data from ProfileDataManager
/// and modifing it in a in-game-secure and partially simplified manner.
/// Prevents modification of score and other data which the player should not know about.
/// </summary>
public static class ProgressData {

	/// <summary>
	/// Retrieves LevelItemData from ProfileDataManager.
	/// </summary>
	/// <returns>The level data.</returns>
	public static LevelItemData GetLevelData(int levelIndex) {
		return ProfileDataManager.Instance.GetLevelData(levelIndex);
	}

	/// <summary>
	/// Retrieves LevelItemData from global savegame within ProfileDataManager.
	/// </summary>
	/// <returns>The level data.</returns>
	public static LevelItemData GetGlobalLevelData(int levelIndex) {
		return ProfileDataManager.Instance.GetLevelDataGlobal(levelIndex);
	}

	/// <summary>
	/// Sets the level complete rank - note that we also mark the next level as current, if @normallyCompleted
	/// </summary>
	public static void SetLevelState(int levelIndex, LevelCompleteRank rank) {
		// Set our level to new rank
		ProfileDataManager.Instance.GetLevelData(levelIndex).MutateCompleteRank(rank);
		
		// There is no next level after the last one
		if (levelIndex < ProfileDataManager.NumberOfLevels - 1) {
            // Only a finishing rank unlocks the next level. A level that is already current or
            // further along is left unchanged.
            if (rank != LevelCompleteRank.locked && rank != LevelCompleteRank.current) {
                // Now setting next level to current, as long as it's locked
                LevelItemData nextLvl = ProfileDataManager.Instance.GetLevelData(levelIndex + 1);
                if (nextLvl.CompleteRank == LevelCompleteRank.locked) {
                    ProfileDataManager.Instance.GetLevelData(levelIndex + 1).MutateCompleteRank(LevelCompleteRank.current);
                }
            }
		}
	}
	
	/// <summary>
	/// Sets the level complete rank globally - only sets it if the index is greater than the last one - i.e. if we have a new highest level!
	/// </summary>
	public static void SetLevelStateGlobal(int levelIndex, LevelCompleteRank rank) {
		// Set our level to new rank
        LevelItemData levelItemData = ProfileDataManager.Instance.GetLevelDataGlobal(levelIndex);
        // This comparison relies on the enum order. The rank only rises and is never downgraded.
        if (levelItemData.CompleteRank < rank) {
			levelItemData.MutateCompleteRank(rank);
        }
	}
	
	/// <summary>
	/// Gets the level rank.
	/// </summary>
	/// <returns>The level rank.</returns>
	/// <param name="levelIndex">Level index.</param>
	public static LevelCompleteRank GetLevelRank(int levelIndex) {
        LevelCompleteRank rank;
        try {
            rank = ProfileDataManager.Instance.GetLevelData(levelIndex).CompleteRank;
        }
        catch (Exception e) {
            Debug.LogWarning("ProgressData GetLevelRank() exception:\n" + e);
            // Without a profile, this fallback makes every level look completed, so levels show as
            // unlocked.
            rank = LevelCompleteRank.bronze; // show levels unlocked and not achieve fake Hard mode when there is no profile (happened in cross-play comp)
        }
		return rank;
	}

	/// <summary>
	/// Gets the global level rank.
	/// </summary>
	/// <returns>The level rank.</returns>
	/// <param name="levelIndex">Level index.</param>
	public static LevelCompleteRank GetGlobalLevelRank(int levelIndex) {
        LevelCompleteRank rank;
        try {
            rank = ProfileDataManager.Instance.GetLevelDataGlobal(levelIndex).CompleteRank;
            return rank;
        }
        catch(Exception e) {
           Debug.LogError(e);
           // If the global data cannot be read, the level is treated as locked.
           return LevelCompleteRank.locked;
        }
	}

	/// <summary>
	/// Gets the current level by searching for current beaten level.
	/// </summary>
	/// <returns>The current level.</returns>
	public static int GetCurrentLevel() {
		// The lowest level marked current is returned. If none is marked, for example after
		// completion, the result is -1.
		for (int i = 0; i < ProfileDataManager.NumberOfLevels; i++) {
			LevelItemData l = ProfileDataManager.Instance.GetLevelData(i);
			if (l.CompleteRank == LevelCompleteRank.current){
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Updates the score of a level to the specified data. API ensures that only better scores are recorded.
	/// </summary>
	public static void UpdateBestScore(int levelIndex, int time, int enemiesKilled, int goldCollected, int scoreEarned) {
		// During level editing, there is no profile data to update
		if (ProfileDataManager.Instance == null)
			return;

		// Save level progress in current savegame
		LevelItemData localData = GetLevelData(levelIndex);
		// Save level progress in meta data
		LevelItemData globalData = GetGlobalLevelData(levelIndex);
		Debug.Log("#### levelData.BestGold: " + localData.BestGold);
		Debug.Log("#### goldCollected: " + goldCollected);
		// A BestTime of 0 counts as no time recorded, so the first run always sets it. After that,
		// a lower time is better.
		if (localData.BestTime > time || localData.BestTime == 0) {
			localData.MutateBestTime(time);
		}
		
		if (globalData.BestTime > time || globalData.BestTime == 0) {
			globalData.MutateBestTime(time);
		}

		// Kills, gold and score each keep their maximum.
		if (localData.BestEnemiesKilled < enemiesKilled) {
			localData.MutateBestEnemiesKilled(enemiesKilled);
		}
		
		if (globalData.BestEnemiesKilled < enemiesKilled) {
			globalData.MutateBestEnemiesKilled(enemiesKilled);
		}

		if (localData.BestGold < goldCollected) {
			localData.MutateBestGold(goldCollected);
		}
		
		if (globalData.BestGold < goldCollected) {
			globalData.MutateBestGold(goldCollected);
		}
		
		if (localData.BestScore < scoreEarned) {
			localData.MutateBestScore(scoreEarned);
		}
		
		if (globalData.BestScore < scoreEarned) {
			globalData.MutateBestScore(scoreEarned);
		}
	
		// Only the global profile is saved here. The local slot changes persist when
		// SaveCurrentProfile next runs.
		ProfileDataManager.Instance.SaveGlobalProfileData();
	}

    /// <summary>
    /// Updates the level specific shop data for a certain player
    /// </summary>
    public static void UpdateLevelEquipForPlayer(int playerIndex, int levelIndex, PlayerShopData newLevelEquipData) {
        PlayerShopData levelEquip = ProfileDataManager.Instance.GetShopDataForLevel(playerIndex, levelIndex);

        // Update the upgrade values for all stats
        for (int i = 0; i < newLevelEquipData.PrimaryWeaponsBoughtLength; i++) {
            levelEquip.MutateBottomUpgradesBought(i, newLevelEquipData.GetBottomUpgradesBought(i));
            levelEquip.MutateFrontUpgradesBought(i, newLevelEquipData.GetFrontUpgradesBought(i));
            levelEquip.MutateTopUpgradesBought(i, newLevelEquipData.GetTopUpgradesBought(i));
            levelEquip.MutateRearUpgradesBought(i, newLevelEquipData.GetRearUpgradesBought(i));
            levelEquip.MutatePrimaryWeaponsBought(i, newLevelEquipData.GetPrimaryWeaponsBought(i));
        }

        for (int i = 0; i < newLevelEquipData.ArmorBoughtLength; i++) {
            levelEquip.MutateArmorBought(i, newLevelEquipData.GetArmorBought(i));
        }

        // Update equipment
        levelEquip.MutateArmorEquipped(newLevelEquipData.ArmorEquipped);
        levelEquip.MutateBottomSlotEquipped(newLevelEquipData.BottomSlotEquipped);
        levelEquip.MutateFrontSlotEquipped(newLevelEquipData.FrontSlotEquipped);
        levelEquip.MutateTopSlotEquipped(newLevelEquipData.TopSlotEquipped);
        levelEquip.MutateRearSlotEquipped(newLevelEquipData.RearSlotEquipped);
        levelEquip.MutatePrimaryWeaponEquipped(newLevelEquipData.PrimaryWeaponEquipped);

        // Save money
        levelEquip.MutateMoney(newLevelEquipData.Money);
    }
}
