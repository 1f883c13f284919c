/*
 * Spawns a player vehicle at this object's transform and equips it from that player's shop
 * inventory. Awake sets the static Mode from whether player two is active. It also stores a
 * WeaponDatabase in the static sWeaponDB, which the static EquipVehicle reads, so a spawner must
 * wake before EquipVehicle is called. The Start coroutine waits while WaitSpawning is set and
 * picks a prefab only when this spawner's Multiplayer flag matches Mode. It then turns the vehicle
 * round, initialises its PlayerInformation and equips it. A frame later, the player-zero spawner
 * eases in rubberband forces when player two is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired.Integration.UnityUI;
using Rewired;
using DG.Tweening;

public class PlayerSpawn : MonoBehaviour
{
    /// <summary>
    /// Must match Mode for this spawner to spawn anything: true spawns only in two-player sessions,
    /// false only in single-player ones.
    /// </summary>
    public bool Multiplayer;
    /// <summary>
    /// Cast to PlayerInformation.PlayerNumber in Start and used as the inventory id in
    /// EquipVehicle; the value 0 also makes this spawner the one that starts the rubberband.
    /// </summary>
    public int PlayerNumber;
    public enum PlayerMode
    {
        single,
        multi
    };
    /// <summary>
    /// Static, so every spawner reads the value written by whichever Awake ran last; all of them
    /// derive it from the same flag.
    /// </summary>
    public static PlayerMode Mode;

    public enum SessionMode
    {
        local,
        remote
    };

    /// <summary>
    /// Set by the first Awake that finds it null; once it is non-null, other spawners'
    /// weaponDatabase fields are ignored.
    /// </summary>
    public static WeaponDatabase sWeaponDB;

    public WeaponDatabase weaponDatabase;

    GameObject mSpawnedPlayer;

    /// <summary>
    /// While true, Start keeps yielding one frame at a time, so another script can hold back the
    /// spawn by setting this before Start runs and clearing it later.
    /// </summary>
    public bool WaitSpawning = false;

    public GameObject TESTINGPrefab;

    void Awake()
    {
        if (PressureInputManager.PlayerTwoActive)
        {
            Mode = PlayerMode.multi;
        }
        else
        {
            Mode = PlayerMode.single;
        }
        if(sWeaponDB == null)
        {
            sWeaponDB = weaponDatabase;
        }
    }

    IEnumerator Start()
    {
        while(WaitSpawning)
        {
            yield return null;
        }

        // The test prefab takes precedence over the buggy in single-player mode: its AI components
        // are destroyed, PlayerInformation and PlayerInputAbsWithReverse are added, and it is
        // registered as PlayerInformation.playerOne.
        if (TESTINGPrefab != null && PlayerSpawn.Mode == PlayerMode.single && Multiplayer == false)
        {
            mSpawnedPlayer = Instantiate(TESTINGPrefab, this.transform.position, this.transform.rotation) as GameObject;
            AIBase ai = mSpawnedPlayer.GetComponent<AIBase>();
            Destroy(ai);
            AIMovementKeys aiMovement = mSpawnedPlayer.GetComponent<AIMovementKeys>();
            Destroy(aiMovement);
            mSpawnedPlayer.AddComponent<PlayerInformation>();
            mSpawnedPlayer.GetComponent<PlayerInformation>().playerNumber = PlayerInformation.PlayerNumber.one;
            PlayerInformation.playerOne = mSpawnedPlayer.GetComponent<PlayerInformation>();
            mSpawnedPlayer.AddComponent<PlayerInputAbsWithReverse>();
        }
        //spawn all local sessions
        else if (PlayerSpawn.Mode == PlayerMode.single && Multiplayer == false)
        {
            mSpawnedPlayer = Instantiate(sWeaponDB.PlayerBuggy, this.transform.position, this.transform.rotation) as GameObject;
        }

        else if (PlayerSpawn.Mode ==  PlayerMode.multi && Multiplayer == true)
        {
            // In two-player mode only Multiplayer spawners create a vehicle, so single-player
            // spawners in the same scene stay idle; the reverse holds in single-player mode.
            GameObject player = Instantiate(sWeaponDB.PlayerBuggy, this.transform.position, this.transform.rotation) as GameObject;
            mSpawnedPlayer = player;
        }

        // Null when no branch matched, in which case nothing is initialised or equipped.
        if (mSpawnedPlayer != null)
        {
            // Turns the vehicle half a turn about the world up axis after it was placed with the
            // spawner's rotation.
            mSpawnedPlayer.transform.Rotate(Vector3.up, 180f);
            PlayerInformation info = mSpawnedPlayer.GetComponent<PlayerInformation>();
            info.Init((PlayerInformation.PlayerNumber)PlayerNumber);
            Debug.Log("Equipping player " + PlayerNumber);
            EquipVehicle(PlayerNumber, mSpawnedPlayer);
        }

        yield return null;

        // Only the player-zero spawner starts the rubberband, so it starts once per two-player
        // session rather than once per spawner, at least two frames after this vehicle spawned.
        if (PlayerNumber == 0 && PressureInputManager.PlayerTwoActive)
        {
            StartCoroutine(ActivateRubberband());
        }
    }

    IEnumerator ActivateRubberband()
    {
        yield return null;
        VehicleRubberband.EaseInRubberbandForces();
    }

    /// <summary>
    /// Equips weapons and armor on a vehicle from a shop inventory. An otherInventory of zero or
    /// above selects that inventory instead of playerID's. A slot index below zero leaves that slot
    /// empty. Otherwise the bought level picks LevelPrefabs[level - 1], so a level of 3 mounts
    /// LevelPrefabs[2], and the level must be at least 1.
    /// </summary>
    public static void EquipVehicle(int playerID, GameObject vehicle, int otherInventory = -1)
    {
        // The first world-map level in campaign mode gets no equipment at all, so the vehicle
        // keeps whatever its prefab carries.
        if (LevelInfo.Instance != null && LevelInfo.Instance.WorldMapLevelIndex == 0 && GameManager.Instance != null && GameManager.Instance.CurrentMode == GameMode.Campaign)
        {
            Debug.Log("Aborting player equipment because he is playing tutorial level in campaign.");
            return;
        }

        // Without a ProfileDataManager instance nothing is equipped and nothing is logged.
        if(ProfileDataManager.Instance != null)
        {
            VehicleControler vehicleControl = vehicle.GetComponent<VehicleControler>();
            BuggyArmorControl buggyArmor = vehicle.GetComponent<BuggyArmorControl>();

            PlayerShopData inventory;
            // Any exception from the inventory lookup, including one from a missing GameManager,
            // is logged and ends equipping before any slot is touched.
            try
            {
                // Replaying a campaign level uses the inventory stored for CurrentLevelIndex;
                // every other case, including a first campaign playthrough, uses the current shop
                // inventory.
                if (GameManager.Instance.CurrentMode != GameMode.Campaign || !GameManager.Instance.IsReplayingCampaignLevel)
                {
                    if(otherInventory >= 0)
                    {
                        inventory = ShopData.Inventories(otherInventory);
                    }
                    else
                    {
                        inventory = ShopData.Inventories(playerID);
                    }
                }
                else
                {
                    if (otherInventory >= 0)
                    {
                        inventory = ShopData.LevelInventories(otherInventory, GameManager.Instance.CurrentLevelIndex);
                    }
                    else
                    {
                        inventory = ShopData.LevelInventories(playerID, GameManager.Instance.CurrentLevelIndex);
                    }
                }
            }
            catch(System.Exception e)
            {
                Debug.LogError(e);
                return;
            }

            int level = 1;

            if (inventory.PrimaryWeaponEquipped >= 0)
            {
                level = (int)inventory.GetPrimaryWeaponsBought(inventory.PrimaryWeaponEquipped);
                // The log flags an out-of-range weapon index before the next line indexes the
                // array.
                Debug.Log("trying to equip primaryweapon " + inventory.PrimaryWeaponEquipped + " with level " + level + "\ninventory.PrimaryWeaponEquipped: " + inventory.PrimaryWeaponEquipped + ", sWeaponDB.PrimaryWeapons: " + sWeaponDB.PrimaryWeapons.Length + (sWeaponDB.PrimaryWeapons.Length <= inventory.PrimaryWeaponEquipped ? " out of range!" : ", LevelPrefabs.Length: " + sWeaponDB.PrimaryWeapons[inventory.PrimaryWeaponEquipped].LevelPrefabs.Length));
                vehicleControl.EquipWeapon(sWeaponDB.PrimaryWeapons[inventory.PrimaryWeaponEquipped].LevelPrefabs[level - 1], "GunMount", inventory.PrimaryWeaponEquipped, level);
            }

            // The four upgrade slots follow the primary weapon's pattern, each with its own mount
            // name and bought-level lookup.
            if (inventory.FrontSlotEquipped >= 0)
            {
                level = (int)inventory.GetFrontUpgradesBought(inventory.FrontSlotEquipped);
                Debug.Log("trying to equip frontslot " + inventory.FrontSlotEquipped + " with level " + level);
                vehicleControl.EquipWeapon(sWeaponDB.FrontSlot[inventory.FrontSlotEquipped].LevelPrefabs[level - 1], "FrontMount", inventory.FrontSlotEquipped, level);
            }
            if (inventory.TopSlotEquipped >= 0)
            {
                level = (int)inventory.GetTopUpgradesBought(inventory.TopSlotEquipped);
                Debug.Log("trying to equip topslot " + inventory.TopSlotEquipped + " with level " + level);
                vehicleControl.EquipWeapon(sWeaponDB.TopSlot[inventory.TopSlotEquipped].LevelPrefabs[level - 1], "TopMount", inventory.TopSlotEquipped, level);
            }
            if (inventory.RearSlotEquipped >= 0)
            {
                level = (int)inventory.GetRearUpgradesBought(inventory.RearSlotEquipped);
                Debug.Log("trying to equip rearslot " + inventory.RearSlotEquipped + " with level " + level);
                vehicleControl.EquipWeapon(sWeaponDB.RearSlot[inventory.RearSlotEquipped].LevelPrefabs[level - 1], "RearMount", inventory.RearSlotEquipped, level);
            }
            if (inventory.BottomSlotEquipped >= 0)
            {
                level = (int)inventory.GetBottomUpgradesBought(inventory.BottomSlotEquipped);
                Debug.Log("trying to equip bottomslot " + inventory.BottomSlotEquipped + " with level " + level);
                vehicleControl.EquipWeapon(sWeaponDB.BottomSlot[inventory.BottomSlotEquipped].LevelPrefabs[level - 1], "BottomMount", inventory.BottomSlotEquipped, level);
            }
            // GetComponentInParent checks the vehicle itself before its parents.
            PlayerInformation info = vehicle.GetComponentInParent<PlayerInformation>();
            if (info != null)
            {
                info.SetBuggyLevel(inventory.ArmorEquipped);
            }
            else
            {
                Debug.LogError("PlayerInformation component not found on Player Buggy!!");
            }

            if (buggyArmor != null)
            {
                // SetBuggyLevel gets the armor index as stored, while SetArmor gets it plus one,
                // so an ArmorEquipped of 0 becomes armor 1 here.
                buggyArmor.SetArmor(inventory.ArmorEquipped + 1);
            }
            else
            {
                Debug.LogError("BuggyArmorControl missing!");
            }

            if (info != null)
            {
                // Colors are refreshed last, after the buggy level and armor are set.
                info.UpdatePlayerColors();
            }
        }
    }
}
