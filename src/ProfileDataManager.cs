#pragma warning disable 0647   // Obfuscator generates odd warning

using System;
using UnityEngine;
using System.Xml.Serialization;
using UnityEngine.Events;
using PlatformSteam;

/// <summary>
/// Can hold up to 5 profiles, with differing SaveData
/// You can get and modify SaveData after profile selection in GameSessionData
/// </summary>
public class ProfileDataManager : GenericSingletonBehaviour<ProfileDataManager> {
	/// <summary>
	/// Valid save slots are 0..NumberOfProfiles-1. The freeplay slot takes the next index, so each
	/// per-slot array holds NumberOfProfiles + 1 entries.
	/// </summary>
	public const int NumberOfProfiles = 5;
    private const int FreeplayProfileIndex = NumberOfProfiles;
    public const int NumberOfLevels = 33;
    public const int NumberOfPlayers = 2;

    /// <summary>
    /// Index 0-4 are disk slots and index 5 is freeplay. A null entry means the slot has no
    /// profile, either because it was never saved or because it failed to load.
    /// </summary>
    private ProfileData[] Data = new ProfileData[NumberOfProfiles + 1];
    /// <summary>
    /// A value of -1 means no profile is selected. Every accessor tests for it before indexing
    /// Data.
    /// </summary>
    private int CurrentProfileIndex = -1;
    private GlobalProfileData GlobalData;
    /// <summary>
    /// This is set once a load attempt for a slot has finished, whether it succeeded or failed. It
    /// tells "still loading" apart from "empty".
    /// </summary>
    private bool[] SlotsAlreadyChecked = new bool[NumberOfProfiles + 1];

    public delegate void SlotLoaded(int slotnumber, bool exists);
    /// <summary>
    /// The empty delegate lets the event be invoked without a null check when it has no
    /// subscribers.
    /// </summary>
    private event SlotLoaded OnSlotLoaded = delegate { };
    public event UnityAction OnGlobalProfileLoaded = delegate { };

    public override string GetName() {
        return "ProfileDataManager";
    }

    override protected void Awake () {
        // Need our data every frame, must not be destroyed
        DontDestroyOnLoad(gameObject);

        // Do a multicast delegate check so we only create our data once
        base.Awake();
        // A duplicate instance stops here. This keeps the real instance's loaded data and global
        // profile from being rebuilt.
        if (Instance != this)
            return;

        // Initialize empty global profile
        FlatBuffers.FlatBufferBuilder b = new FlatBuffers.FlatBufferBuilder(1);
        // ForceDefaults writes fields that equal their default values. Without it those fields
        // would be absent from the buffer and their Mutate calls would fail, since FlatBuffers can
        // only mutate fields that are physically present.
        b.ForceDefaults = true;     // yes yes we need this

        // An empty in-memory global profile exists from the start, so GlobalData is never null
        // before LoadGlobalProfileData replaces it.
        FlatBuffers.Offset<GlobalProfileData> globalProfile = CreateNewGlobalProfileData(b);
        GlobalProfileData.FinishGlobalProfileDataBuffer(b, globalProfile);
        GlobalData = GlobalProfileData.GetRootAsGlobalProfileData(b.DataBuffer);

        // Slot loading starts here, but LoadGlobalProfileData is not called here.
        LoadFromFileSystem();
    }

    void OnDisable () {
        // Always save current profile
        SaveCurrentProfile();
    }


    /// <summary>
    /// Get the index of the last played profile
    /// </summary>
    public int LastPlayedProfile {
        get {
            // This is -1 until a slot has been recorded, because CreateNewGlobalProfileData starts
            // it at -1.
            return GlobalData.LastSlotUsed;
        }
    }

    /// <summary>
    /// Do we have a saved profile with this index?
    /// </summary>
    public bool HasProfile(int slot) {
        // There is no bounds check. Valid slots are 0..NumberOfProfiles, including freeplay.
        return Data[slot] != null;
    }

    /// <summary>
    /// Freeplaymode. Creates an empty profile in the freeplay slot and selects it
    /// </summary>
    public void StartFreeplayMode() {
        // Initialize empty profile
        FlatBuffers.FlatBufferBuilder b = new FlatBuffers.FlatBufferBuilder(1);
        // This is required so that the defaulted fields can be mutated later.
        b.ForceDefaults = true;     // yes yes we need this

        FlatBuffers.Offset<ProfileData> profileOfs = CreateEmptyProfileData(b);
        ProfileData.FinishProfileDataBuffer(b, profileOfs);
        Data[FreeplayProfileIndex] = ProfileData.GetRootAsProfileData(b.DataBuffer);

        // The freeplay profile replaces any previous freeplay data and is never written to disk.
        CurrentProfileIndex = FreeplayProfileIndex;
    }

    /// <summary>
    /// Gets the name of a formerly saved slot.
    /// </summary>
    public string GetProfileName(int slot) {
        // The result has one of three forms: a completed summary with the total score, "Level N -
        // difficulty - timestamp", or an error text for an empty slot.
        if (Data[slot] != null) {
            if (GetCurrentLevel(slot) >= NumberOfLevels) {
                int exScore = 0;
                // This sums BestScore over levels 0..NumberOfLevels-2, so the last level's score
                // is left out. It assumes every level entry exists.
                for (int i = 0; i < NumberOfLevels - 1; i++) {
                    LevelItemData level = Data[slot].GetLevelProgress(i);
                    exScore += level.BestScore;
                }
                string txtCompleted = GenericSingletonBehaviour<LocalizationManager>.Instance
                 .GetLocalizedString(StringIdentifier.Profile_Completed);
                string txtScore = GenericSingletonBehaviour<LocalizationManager>.Instance
                    .GetLocalizedString(StringIdentifier.UICompleteScreen_Score);
                return txtCompleted + " - " + txtScore + ": " + exScore;
            } else {
                // Time holds a DateTime.ToBinary value written by SaveCurrentProfile or
                // CreateEmptyProfileData.
                DateTime datetime = DateTime.FromBinary(Data[slot].Time);
                int cur = GetCurrentLevel(slot);
                string strDifficulty = GenericSingletonBehaviour<LocalizationManager>.Instance
                    .GetLocalizedString(StringIdentifier.MainMenu_DifficultyNormal);

                // Any difficulty value other than Easy or Hard is shown as Normal.
                byte difficulty = Data[slot].Difficulty;
                if (difficulty == (byte) Difficulty.Easy) {
                    strDifficulty = GenericSingletonBehaviour<LocalizationManager>.Instance
                        .GetLocalizedString(StringIdentifier.MainMenu_DifficultyEasy);
                }
                if (difficulty == (byte) Difficulty.Hard) {
                    strDifficulty = GenericSingletonBehaviour<LocalizationManager>.Instance
                        .GetLocalizedString(StringIdentifier.MainMenu_DifficultyHard);
                }
                // The level is displayed 1-based. For example, index 4 is shown as "Level 5".
                return string.Format(
                        GenericSingletonBehaviour<LocalizationManager>.Instance
                        .GetLocalizedString(StringIdentifier.MainMenu_Level) +" {0} - {1} - {2}", 
                        (cur + 1).ToString(), strDifficulty, datetime.ToString("yyyy-MM-dd HH:mm")
                );
            }
        } else {
            return "ERR: NO DATA";
        }
    }

    /// <summary>
    /// Gets the current level set in a profile. Note that this does not mean that this level is the one
    /// to be loaded. See GetLevelProgress() for that.
    /// </summary>
    public int GetCurrentLevel(int slot) {
        if (Data[slot] != null) {
            // A bronze, silver or gold rank on the last level counts as the whole game being
            // completed. The method then returns NumberOfLevels, which is one past the last valid
            // index.
            if (Data[slot].GetLevelProgress(NumberOfLevels - 1) != null &&
                (Data[slot].GetLevelProgress(NumberOfLevels - 1).CompleteRank == LevelCompleteRank.bronze ||
                 Data[slot].GetLevelProgress(NumberOfLevels - 1).CompleteRank == LevelCompleteRank.silver ||
                 Data[slot].GetLevelProgress(NumberOfLevels - 1).CompleteRank == LevelCompleteRank.gold)) {
                return NumberOfLevels;
            }
            // Is current level even set? If not (0), return first (tutorial)
            int lvl = 0;
            // No break follows a match, so if several levels are marked current, the highest index
            // wins. If none is marked, the result is 0.
            for (int i = 0; i < NumberOfLevels; i++) {
                if (Data[slot].GetLevelProgress(i) != null && Data[slot].GetLevelProgress(i).CompleteRank == LevelCompleteRank.current) {
                    lvl = i;
                }
            }
            return lvl;
        } else {
            // An empty slot reports level 0, just like a profile with no current level.
            return 0;
        }
    }

    /// <summary>
    /// Returns true if all levels with the flag LevelsCompleteRank.Complete have been completed
    /// </summary>
    public bool GetAllLevelsCompleted() {
        return GetProfileCurrentLevel() >= NumberOfLevels;
    }

    /// <summary>
    /// Returns true if all levels with the flag LevelsCompleteRank.Complete have been completed
    /// of the last played savegame
    /// </summary>
    public bool GetAllLevelsCompletedLastPlayed() {
        // -1 means no slot has been played yet. Values above NumberOfProfiles would index past
        // Data.
        if (GlobalData.LastSlotUsed < 0) {
            return false;
        }
        return GetCurrentLevel(GlobalData.LastSlotUsed) >= NumberOfLevels;
    }

    /// <summary>
    /// Returns the total amount of score earned of the last played savegame
    /// </summary>
    public int GetScoreLastPlayed() {
        int slotIndex = GlobalData.LastSlotUsed;
        // The freeplay index is rejected here, so freeplay scores never count as "last played".
        if (slotIndex < 0 || slotIndex >= NumberOfProfiles || Data[slotIndex] == null) {
            return 0;
        }
        int score = 0;
        // Like GetProfileName, this sum leaves out the last level.
        for (int i = 0; i < NumberOfLevels - 1; i++) {
            LevelItemData level = Data[slotIndex].GetLevelProgress(i);
            score += level.BestScore;
        }
        return score;
    }
		
	/// <summary>
	/// Gets the current index of the global highest level
	/// </summary>
	/// <returns>The current level global.</returns>
	public int GetCurrentLevelGlobal (){
		int level = 0;
		// Is current level even set? If not (0), return first (tutorial)
		for (int i=0; i < NumberOfLevels; i++) {
			// If several levels are marked current, the highest wins. If none is, the result is 0.
			if (GlobalData.GetLevelProgress(i) != null && GlobalData.GetLevelProgress(i).CompleteRank == LevelCompleteRank.current){
				level = i;
			}
		}
		return level;
	}
    
    /// <summary>
    /// Sets the global last played savefile slot to current slot. Only call when you are sure the savefile is at least NumberOfLevelsBare old.
    /// </summary>
    public void SetLastProfileUsedGlobalToCurrent()
    {
        try
        {
            SetLastProfileUsedGlobal(this.CurrentProfileIndex);
        }
        catch (Exception e)
        {
            // Only the message is kept, so the inner stack trace is lost.
            throw new Exception("Exception in SetLastProfileUsedGlobalToCurrent(), message:\n" + e.Message);
        }
    }
		
	/// <summary>
	/// Sets the global last played savefile slot. Only call when you are sure the savefile is at least NumberOfLevelsBare old.
	/// </summary>
	/// <param name="lastUsedProfileIndex">Last used profile index.</param>
	public void SetLastProfileUsedGlobal(int lastUsedProfileIndex){
		// The last profile used is saved in global profile
		GlobalData.MutateLastSlotUsed(lastUsedProfileIndex);
		// The global profile is written straight away, so the last-slot choice persists even if
		// the slot itself is not saved.
		SaveGlobalProfileData();
	}
	
	/// <summary>
	/// Gets the drop in flag of current profile
	/// </summary>
	public bool GetProfileDropIn() {
		return CurrentProfileIndex != -1 && Data[CurrentProfileIndex] != null && Data[CurrentProfileIndex].PlayerTwoDroppedIn;
	}

	public void SetProfileDropIn(bool dropIn) {
		if (CurrentProfileIndex != -1 && Data[CurrentProfileIndex] != null) {
			Data[CurrentProfileIndex].MutatePlayerTwoDroppedIn(dropIn);
		}
	}
	
	/// <summary>
	/// Gets the current level of the current profile
	/// </summary>
	public int GetProfileCurrentLevel() {
		if (CurrentProfileIndex != -1 && Data[CurrentProfileIndex] != null) {
			return GetCurrentLevel(CurrentProfileIndex);
		}
		return 0;
	}

	/// <summary>
	/// Gets coop mode of current profile
	/// </summary>
	public bool GetProfileCoopMode() {
		return CurrentProfileIndex != -1 && Data[CurrentProfileIndex] != null && Data[CurrentProfileIndex].CoopMode;
	}

	public void SetProfileCoopMode(bool coopMode) {
		if (CurrentProfileIndex != -1 && Data[CurrentProfileIndex] != null) {
			Data[CurrentProfileIndex].MutateCoopMode(coopMode);
		}
	}
	
	public int GetProfileDifficulty() {
		if(CurrentProfileIndex != -1 && Data[CurrentProfileIndex] != null) {
			return Data[CurrentProfileIndex].Difficulty;
		}
		// This defaults to 1 when there is no profile.
		return 1;
	}
	
	public void SetProfileDifficulty(int difficulty) {
		if (CurrentProfileIndex != -1 && Data[CurrentProfileIndex] != null) {
			// Only the low four bits are stored. For example, 17 becomes 1.
			Data[CurrentProfileIndex].MutateDifficulty((byte)(difficulty & 15));
		}
	}

	/// <summary>
	/// Gets the obfuscated flag of current profile
	/// </summary>
	public bool GetObfuscatedFlag() {
		return CurrentProfileIndex != -1 && Data[CurrentProfileIndex] != null && Data[CurrentProfileIndex].Obfuscated;
	}

	/// <summary>
	/// Gets current score of the current profile
	/// </summary>
	public int GetCurrentScore() {
		if(CurrentProfileIndex != -1 && Data[CurrentProfileIndex] != null) {
			// Because GetScoreEarnedUntilLevel sums the levels before the current one, the
			// argument here has no effect on the result.
			return GetScoreEarnedUntilLevel(NumberOfLevels - 1);
		} else {
			throw new Exception("No current profile set!");
		}
	}
	
	/// <summary>
	/// Gets the current state of the shop. Do NOT modify it in any way, because it cannot be saved
	/// </summary>
	public PlayerShopData GetShopData(int playerNumber) {
		if (CurrentProfileIndex != -1 && Data[CurrentProfileIndex] != null) {
			return Data[CurrentProfileIndex].GetShopData(playerNumber);
		}
		else {
			throw new Exception("No current profile set!");
		}
	}

	public PlayerShopData GetShopDataForLevel(int playerNumber, int level) {
		if (CurrentProfileIndex != -1 && Data[CurrentProfileIndex] != null) {
            // Profiles without per-level equipment have an empty vector. Indexing into it would
            // fail, so this throws a clear error instead.
            if (Data[CurrentProfileIndex].PlayerEquipInLevelLength == 0) {
                throw new Exception("No level equip data found! Is this an old savegame? (pre 25.09.2016)");
            }
			PlayerLevelEquipment equip = Data[CurrentProfileIndex].GetPlayerEquipInLevel(playerNumber);
			return equip.GetLevelEquipment(level);
		}
		else {
			throw new Exception("No current profile set!");
		}
	}

	/// <summary>
	/// Gets the current level state from current profile.
	/// Modify it and it will get passed to the current profile!
	/// </summary>
	public LevelItemData GetLevelData(int levelNumber) {
		if (CurrentProfileIndex != -1 && Data[CurrentProfileIndex] != null) {
			return Data[CurrentProfileIndex].GetLevelProgress(levelNumber);
		}
		else {
			throw new Exception("No current profile set!");
		}
	}

	/// <summary>
	/// Gets the current level state from profile manager global profile
	/// </summary>
	public LevelItemData GetLevelDataGlobal(int levelNumber) {
		return GlobalData.GetLevelProgress(levelNumber);
	}

    /// <summary>
    /// This is needed for import! Don't use for anything else!
    /// </summary>
    public void OverwriteShopData(int targetPlayerNumber, PlayerShopData newShopData) {
        if (CurrentProfileIndex != -1 && Data[CurrentProfileIndex] != null) {
            PlayerShopData shop = Data[CurrentProfileIndex].GetShopData(targetPlayerNumber);

            shop.MutateMoney(newShopData.Money);
            shop.MutateArmorEquipped(newShopData.ArmorEquipped);
            shop.MutatePrimaryWeaponEquipped(newShopData.PrimaryWeaponEquipped);
            shop.MutateRearSlotEquipped(newShopData.RearSlotEquipped);
            shop.MutateBottomSlotEquipped(newShopData.BottomSlotEquipped);
            shop.MutateFrontSlotEquipped(newShopData.FrontSlotEquipped);
            shop.MutateTopSlotEquipped(newShopData.TopSlotEquipped);

            // Only as many entries are copied as the target vectors already hold. FlatBuffer
            // vectors cannot grow, so a longer source is cut short, and a shorter source is read
            // past its end.
            for (int i = 0; i < shop.ArmorBoughtLength; i++) {
                shop.MutateArmorBought(i, newShopData.GetArmorBought(i));
            }
            for (int i = 0; i < shop.PrimaryWeaponsBoughtLength; i++) {
                shop.MutatePrimaryWeaponsBought(i, newShopData.GetPrimaryWeaponsBought(i));
            }
            for (int i = 0; i < shop.RearUpgradesBoughtLength; i++) {
                shop.MutateRearUpgradesBought(i, newShopData.GetRearUpgradesBought(i));
            }
            for (int i = 0; i < shop.BottomUpgradesBoughtLength; i++) {
                shop.MutateBottomUpgradesBought(i, newShopData.GetBottomUpgradesBought(i));
            }
            for (int i = 0; i < shop.FrontUpgradesBoughtLength; i++) {
                shop.MutateFrontUpgradesBought(i, newShopData.GetFrontUpgradesBought(i));
            }
            for (int i = 0; i < shop.TopUpgradesBoughtLength; i++) {
                shop.MutateTopUpgradesBought(i, newShopData.GetTopUpgradesBought(i));
            }
        }
        else {
            throw new Exception("No current profile set!");
        }
    }
    
    /// <summary>
    /// Saves current profile to the file system
    /// </summary>
    public void SaveCurrentProfile() {
		//This would only create pointless overhead
		if (CurrentProfileIndex == FreeplayProfileIndex) {
			// The freeplay profile is never written to disk.
			Debug.LogWarning("In freeplay mode there is nothing to save!");
			return;
		}
		
        // dbgStep records how far saving got, and the rethrown message reports it.
        int dbgStep = 0;
        try {
			if (CurrentProfileIndex >= 0 && Data[CurrentProfileIndex] != null) {
				dbgStep = 1;
				// The timestamp is changed in place before the bytes are read, so the saved file
				// carries the save time.
				Data[CurrentProfileIndex].MutateTime(DateTime.Now.ToBinary());	//modify time to current time

				dbgStep = 2;
				// A FlatBuffer's contents run from Position to the end of the backing array. Only
				// that range is written.
				byte[] buf = Data[CurrentProfileIndex].ByteBuffer.Data;
				dbgStep = 3;
				int pos = Data[CurrentProfileIndex].ByteBuffer.Position;
				dbgStep = 4;
				int len = Data[CurrentProfileIndex].ByteBuffer.Length - pos;
				dbgStep = 5;
				PlatformFileAccess.SaveSlotData(buf, CurrentProfileIndex, pos, len);
				dbgStep = 6;
			}
        }
        catch (Exception e) {
            throw new Exception("Exception in SaveCurrentProfile() - debug step " + dbgStep + ", message:\n" + e.Message);
        }
    }
    
    /// <summary>
    /// Selects given savefile slot and checks its state: New, Old, Damaged
    /// </summary>
    public PlayerProfileGUI.SavgameStates SelectProfile(int index) {
        // The index is selected even when the slot is not loaded yet. A later CreateProfileIfEmpty
        // would then write into that slot.
        this.CurrentProfileIndex = index;

        // Slotstatus is checked in the beginning, can be old or new
        if (this.SlotsAlreadyChecked[index]) {
            if (Data[index] == null) {
                return PlayerProfileGUI.SavgameStates.New;
            }
            else {
                // A BestTime of 0 on level 0 means the tutorial was never finished, since
                // UpdateBestScore treats 0 as "no time recorded".
                if (Data[index].LevelProgressLength > 0 && Data[index].GetLevelProgress(0).BestTime == 0) {
                    return PlayerProfileGUI.SavgameStates.TutorialNotFinisched;
                }
                return PlayerProfileGUI.SavgameStates.Old;
            }
        }
        // User hit continue to fast after selecting the ProfileMenu
        else {
            Debug.LogWarning(string.Format("Selected Profile with index {0} not Loaded. LoadSlotsAsync is still in progress!", index));
			return PlayerProfileGUI.SavgameStates.NotYetLoaded;
        }
    }

	/// <summary>
	/// Profile will be instantiated (with all data) if it hasn't yet been instantiated.
	/// Does nothing if already instantiated.
	/// </summary>
	/// <param name="index"></param>
	public void CreateProfileIfEmpty (int index){
		// Data is checked at the given index, and the new profile is stored at that same index.
		if (Data[index] == null) {
			// make a new profile, as said in the GUI
			FlatBuffers.FlatBufferBuilder b = new FlatBuffers.FlatBufferBuilder(1);
			b.ForceDefaults = true;
			FlatBuffers.Offset<ProfileData> profile = CreateEmptyProfileData(b);
			ProfileData.FinishProfileDataBuffer(b, profile);
			Data[index] = ProfileData.GetRootAsProfileData(b.DataBuffer);
		}
	}

    /// <summary>
    /// Registers an observer to be notified once a slot was loaded.
    /// </summary>
    public void NotifyMeOfSlotLoading(SlotLoaded callback) {
        // We may have missed some notifications, so notify us now with the current status
        for (int i = 0; i < ProfileDataManager.NumberOfProfiles; i++) {
            // Slots that have already finished are replayed to the new callback, because their
            // events fired before it subscribed.
            if(SlotsAlreadyChecked[i])
                callback((i), Data[i] != null);
        }
        // After this, we still want to be notified of any changes
        this.OnSlotLoaded -= callback;
        this.OnSlotLoaded += callback;
    }

    /// <summary>
    /// Loads all slots, 0-4, from the file system subsequently.
    /// Two possible outcomes for each one:
    /// Data is existing, SlotsAlreadyChecked = true
    /// Data is non-existing or couldn't be loaded, SlotsAlreadyChecked = true
    /// </summary>
    private void loadSlotsAsync(int currentSlotIndex) {
        Debug.Log("loadSlotsAsync: loading " + currentSlotIndex);
        PlatformFileAccess.LoadSlotData(currentSlotIndex, (byte[] buffer) => {
            if (buffer == null) {
                Debug.LogError("loadSlotsAsync: buffer is null!?!");
                Data[currentSlotIndex] = null;
                SlotsAlreadyChecked[currentSlotIndex] = true;
                Debug.Log("loadSlotsAsync: " + currentSlotIndex + " didn't load.");
                OnSlotLoaded(currentSlotIndex, false);

                // Slots load one after another. Each completion, whether success, null or failure,
                // starts loading the next slot until NumberOfProfiles is reached. The freeplay
                // slot is never loaded.
                currentSlotIndex++;
                if (currentSlotIndex < ProfileDataManager.NumberOfProfiles) {
                    loadSlotsAsync(currentSlotIndex);
                }
            }
            else {
                // The bytes are wrapped without being validated. A corrupt file only fails when
                // its fields are read later.
                Data[currentSlotIndex] = ProfileData.GetRootAsProfileData(new FlatBuffers.ByteBuffer(buffer));
                SlotsAlreadyChecked[currentSlotIndex] = true;
                Debug.Log("loadSlotsAsync: " + currentSlotIndex + " loaded successfully.");
                OnSlotLoaded(currentSlotIndex, true);

                currentSlotIndex++;
                if (currentSlotIndex < ProfileDataManager.NumberOfProfiles) {
                    loadSlotsAsync(currentSlotIndex);
                }
            }
        }, () => {
            Data[currentSlotIndex] = null;
            SlotsAlreadyChecked[currentSlotIndex] = true;
            Debug.Log("loadSlotsAsync: " + currentSlotIndex + " didn't load.");
            OnSlotLoaded(currentSlotIndex, false);

            currentSlotIndex++;
            if (currentSlotIndex < ProfileDataManager.NumberOfProfiles) {
                loadSlotsAsync(currentSlotIndex);
            }
        });
    }
    
    /// <summary>
    /// Attempts to load all savefile slots from file system
    /// </summary>
    public void LoadFromFileSystem() {
        // reset loading flags
		for (int i = 0; i < ProfileDataManager.NumberOfProfiles; i++) {
			// Clearing the flags makes SelectProfile report NotYetLoaded until each slot has
			// reloaded.
			SlotsAlreadyChecked[i] = false;
		}
        this.loadSlotsAsync(0);
    }
    
    /// <summary>
    /// Deletes current profile from disk
    /// </summary>
    public void DeleteProfile(UnityAction deleteFinishedCallback) {
		// Freeplay and unselected states skip the disk delete but still invoke the callback. The
		// in-memory Data entry is left as it is.
		if (CurrentProfileIndex >= 0 && CurrentProfileIndex < ProfileDataManager.NumberOfProfiles) {
			// Do not delete the profile data if not in actual range, we can still do the callback.
            PlatformFileAccess.DeleteSlot(CurrentProfileIndex, deleteFinishedCallback);
		}
        else
            deleteFinishedCallback();
	}
	

    /// <summary>
    /// Calculates the total amount of score earned of the current profile savegame
	/// up to its current level
    /// </summary>
    public int GetScoreEarnedUntilLevel(int levelIndex) {
        int score = 0;
		if (CurrentProfileIndex >= 0 && CurrentProfileIndex < ProfileDataManager.NumberOfProfiles) {
            Debug.Log("GetScoreEarnedUntilLevel: CurrentProfileIndex is valid.");
            int currentLevelIndex = GetCurrentLevel(CurrentProfileIndex);

            // The score covers only the levels before the current one. After completion the
            // current level equals NumberOfLevels, so all levels are counted.
            for (int i = 0; i < currentLevelIndex; i++) {
                LevelItemData level = Data[CurrentProfileIndex].GetLevelProgress(i);
                score += level.BestScore;
            }
        }
        return score;
    }

    /// <summary>
    /// Loads global profile, shared among all profiles.
    /// Creates a new global profile if none is found
    /// </summary>
    public void LoadGlobalProfileData() {
		PlatformFileAccess.LoadGlobalProfileFromFile((byte[] buffer) => {
			// A null buffer, or one with no level progress, is handled like a missing file. A
			// fresh global profile is built and saved in its place.
			bool creatingNewGlobalData = buffer == null;
			if (buffer != null) {
				// if data was successfully loaded from file, parse it
				Debug.Log("Global profile found and loaded.");
				// GlobalData is replaced before the check below, so an invalid buffer is briefly
				// live until it is rebuilt.
				this.GlobalData = GlobalProfileData.GetRootAsGlobalProfileData(new FlatBuffers.ByteBuffer(buffer));
				if (GlobalData.LevelProgressLength == 0) {
					creatingNewGlobalData = true;
					Debug.Log("Global profile is old or corrupt, we have to create a new one");
				}
			}
			if (creatingNewGlobalData) {
				// We have to create a new global profile
				Debug.Log("No global Profile found, creating new one.");
				FlatBuffers.FlatBufferBuilder a = new FlatBuffers.FlatBufferBuilder(1);
				a.ForceDefaults = true;
				FlatBuffers.Offset<GlobalProfileData> globalProfile = CreateNewGlobalProfileData(a);
				GlobalProfileData.FinishGlobalProfileDataBuffer(a, globalProfile);
				GlobalData = GlobalProfileData.GetRootAsGlobalProfileData(a.DataBuffer);
				SaveGlobalProfileData();
			}
			// Observers are always notified of changes of the global profile data after this:
			OnGlobalProfileLoaded();
		}, () => {
			//Create a new global profile, because loading the old one failed (most likely because it didn't exist yet)
			Debug.Log("No global Profile found, creating new one.");
			FlatBuffers.FlatBufferBuilder a = new FlatBuffers.FlatBufferBuilder(1);
			a.ForceDefaults = true;
			FlatBuffers.Offset<GlobalProfileData> globalProfile = CreateNewGlobalProfileData(a);
			GlobalProfileData.FinishGlobalProfileDataBuffer(a, globalProfile);
			GlobalData = GlobalProfileData.GetRootAsGlobalProfileData(a.DataBuffer);
			SaveGlobalProfileData();

			// Observers are always notified of changes of the global profile data after this:
			OnGlobalProfileLoaded();
		});
	}

    /// <summary>
    /// Saves global profile data to the file system
    /// </summary>
    public void SaveGlobalProfileData() {
        // The same Position-to-end range rule applies here as in SaveCurrentProfile.
        byte[] bufdata = this.GlobalData.ByteBuffer.Data;
        int offset = this.GlobalData.ByteBuffer.Position;
        int buflen = this.GlobalData.ByteBuffer.Length - offset;

        PlatformFileAccess.SaveGlobalProfileToFile(bufdata, offset, buflen);
    }

    /// <summary>
    /// Convenience function to easily create an empty profile.
    /// </summary>
    static private FlatBuffers.Offset<ProfileData> CreateEmptyProfileData(FlatBuffers.FlatBufferBuilder builder) {

		FlatBuffers.Offset<PlayerShopData>[] perLevelShopDataP1 = new FlatBuffers.Offset<PlayerShopData>[NumberOfLevels];
		FlatBuffers.Offset<PlayerShopData>[] perLevelShopDataP2 = new FlatBuffers.Offset<PlayerShopData>[NumberOfLevels];
		FlatBuffers.Offset<LevelItemData>[] lvlArr = new FlatBuffers.Offset<LevelItemData>[NumberOfLevels];
		// Every level gets an entry up front, because readers index all NumberOfLevels entries
		// without null checks.
		for (int i = 0; i < NumberOfLevels; i++) {
			lvlArr[i] = CreateEmptyLevelItemData(builder);
			perLevelShopDataP1[i] = CreateEmptyShopData(builder);
			perLevelShopDataP2[i] = CreateEmptyShopData(builder);
		}
		FlatBuffers.Offset<PlayerLevelEquipment>[] shopArr = new FlatBuffers.Offset<PlayerLevelEquipment>[NumberOfPlayers];
		// There is one vector of per-level equipment for each player. GetShopDataForLevel indexes
		// it by player and then by level.
		shopArr[0] = PlayerLevelEquipment.CreatePlayerLevelEquipment(builder, PlayerLevelEquipment.CreateLevelEquipmentVector(builder, perLevelShopDataP1));
		shopArr[1] = PlayerLevelEquipment.CreatePlayerLevelEquipment(builder, PlayerLevelEquipment.CreateLevelEquipmentVector(builder, perLevelShopDataP2));
		
		FlatBuffers.Offset<PlayerShopData>[] shopData = new FlatBuffers.Offset<PlayerShopData>[NumberOfPlayers];
		shopData[0] = CreateEmptyShopData(builder);
		shopData[1] = CreateEmptyShopData(builder);
		FlatBuffers.Offset<ProfileData> d;

		// Add data on when this profile was created for the first time
		FlatBuffers.VectorOffset shopPerLevelEquip = ProfileData.CreatePlayerEquipInLevelVector(builder, shopArr);
		// The value 1 passed here is labelled "first level", yet GetCurrentLevel derives the level
		// from the ranks. Every level starts locked, so a new profile reports level 0.
		d = ProfileData.CreateProfileData(builder, 
											DateTime.Now.ToBinary(), 
											1, // first level
											ProfileData.CreateLevelProgressVector(builder, lvlArr),
											ProfileData.CreateShopDataVector(builder, shopData),
											false, 0, false, shopPerLevelEquip, true); //set obfuscation flag to true
		return d;
    }

    /// <summary>
    /// Convenience function to easily create an empty LevelItemData.
    /// </summary>
    static private FlatBuffers.Offset<LevelItemData> CreateEmptyLevelItemData(FlatBuffers.FlatBufferBuilder builder) {
		// A new level starts locked with every best value at 0. A BestTime of 0 means no time
		// recorded.
		return LevelItemData.CreateLevelItemData(builder, LevelCompleteRank.locked, 0, 0, 0, 0);
    }

    /// <summary>
    /// Convenience function to easily create an empty PlayerShopData.
    /// </summary>
    static private FlatBuffers.Offset<PlayerShopData> CreateEmptyShopData(FlatBuffers.FlatBufferBuilder builder) {
        // Create empty shop contents
        ObscureInt money = new ObscureInt(0);

		FlatBuffers.Offset<PlayerShopData> d = PlayerShopData.CreatePlayerShopData(builder, 
                                                                                   money.ObscureValue, 
                                                                                   PlayerShopData.CreatePrimaryWeaponsBoughtVector(builder, new UpgradeStars[9]),
                                                                                   PlayerShopData.CreateFrontUpgradesBoughtVector(builder, new UpgradeStars[9]),
                                                                                   PlayerShopData.CreateTopUpgradesBoughtVector(builder, new UpgradeStars[9]),
                                                                                   PlayerShopData.CreateRearUpgradesBoughtVector(builder, new UpgradeStars[9]),
                                                                                   PlayerShopData.CreateBottomUpgradesBoughtVector(builder, new UpgradeStars[9]),
                                                                                   PlayerShopData.CreateArmorBoughtVector(builder, new bool[5]),
                                                                                   -1, -1, -1, -1, -1, -1);
		return d;
    }
    

    /// <summary>
    /// Convenience function to create a new global profile
    /// </summary>
    static private FlatBuffers.Offset<GlobalProfileData> CreateNewGlobalProfileData(FlatBuffers.FlatBufferBuilder builder) {
        FlatBuffers.Offset<LevelItemData>[] lvlArr = new FlatBuffers.Offset<LevelItemData>[NumberOfLevels];
        for (int i = 0; i < NumberOfLevels; i++) {
			lvlArr[i] = CreateEmptyLevelItemData(builder);
        }
        // LastSlotUsed starts at -1, which means no slot has been played.
        return GlobalProfileData.CreateGlobalProfileData(builder, -1, GlobalProfileData.CreateLevelProgressVector(builder, lvlArr));
    }

}
