/*
 * Tracks gameplay events for up to two players and turns them into achievement unlocks reported
 * through AchievementAdapter. Gameplay code calls the public On... handlers as events happen;
 * these update per-player counters and timers held in two-element arrays, and some of them unlock
 * at once. OnLevelCompleted runs the end-of-level checks and then stores stats, while
 * OnLevelLoaded clears the per-level state. The Achievements list is filled asynchronously by
 * Start; until it arrives every unlock check is skipped, though some per-level counters still
 * accumulate. Each unlock is reported at most once because TriggerAchievement marks it in the
 * loaded data.
 */
using PlatformSteam;
using UnityEngine;

public class AchievementManager : GenericSingletonBehaviour<AchievementManager>
{

    //These variables contain the number of kills(overall or by weapons) a player has to reach in order to gain an AchievementManager
    const int TheEndless20_barnReq = 20;
    const int SplosionBuggy_explosionsReq = 20;
    const int Hitman_hornetDamageCountReq = 10;
    const int PopThePinata_pressurePillsReq = 10;
    const int MakeItCount_killsReq = 20;
    const float SpaRodeo_timeReq = 30.0f;
    const float LetsFlyAKite_timeReq = 15.0f;
    const int BFFs_enemiesReq = 5;
    const int WallOfLove_enemiesReq = 10;
    const int Ramalamadingdong_killsReq = 100;
    const int DemolitionMaster_killsReq = 5;
    /// <summary>
    /// Window in seconds, counted from the first kill of a streak, within which
    /// DemolitionMaster_killsReq kills must land.
    /// </summary>
    const float DemolitionMaster_timeLimit = 0.3f;
    const int killsForAlltimeKills = 1000;

    /// <summary>
    /// Loaded data indexed by (int)AchievementTypes; it stays null until the query in Start
    /// completes, so every check method tests it for null before indexing.
    /// </summary>
    private AchievementData[] Achievements = null;

    // These variables are used to check whether the player's current progress satisfies one of the achievement requirements.
    // Most of these variables are reset each time a level is loaded.
    private int friendlyVehicleCount = 0; //How many friendly vehicles are in the level
    private int friendlyVehicleCountReachGoal = 0; //How many friendly vehicles have reached the destination
    /// <summary>
    /// In each per-player array index 0 is player one and index 1 is player two; ResetAllVars
    /// clears all of them at level load.
    /// </summary>
    private int[] SplosionBuggy_explosionsTriggered = new int[2]; //How many explosions the player has triggered
    private int[] Hitman_hornetDamageCount = new int[2]; //How many times the hornet has been damaged by the player's railgun
    private bool[] playerRanOutOfPressure = new bool[2]; //Whether the player ran out of pressure
    private int[] MakeItCount_kills = new int[2]; //How many enemies the player has killed while having a powerup active
    private float[] SpaRodeo_hookTime = new float[2]; //How long the player has been attached to a Spa tank
    private float[] LetsFlyAKite_airTime = new float[2]; //How long the player has been flying after a jump
    private int[] DemolitionMaster_simulataneousKills = new int[2]; //How many kills the player has accumulated in a time threshold, for the Demolition Master
    /// <summary>
    /// Holds the Time.time at which the current kill streak began, not that of the latest kill; a
    /// zero count in DemolitionMaster_simulataneousKills marks it as unset.
    /// </summary>
    private float[] DemolitionMaster_timeFirstKill = new float[2]; //The time passed since the last DemolitionMaster kill


    public override string GetName() { return "AchievementManager"; }

    protected override void Awake()
    {
        // Keeps the manager alive across scene loads, so lifetime counters and the loaded
        // Achievements survive; per-level fields therefore have to be cleared through
        // OnLevelLoaded.
        DontDestroyOnLoad(gameObject);
        base.Awake();
    }

    /// <summary>
    /// Runs as a coroutine: the adapter is initialised first, and only after that finishes is the
    /// achievement list requested; the callback stores the list, which lets the null checks
    /// elsewhere start passing.
    /// </summary>
    System.Collections.IEnumerator Start()
    {
        Debug.Log("Achievement Manager started!");
        yield return AchievementAdapter.Init();
        yield return AchievementAdapter.GetAchievements((AchievementData[] achievements) => { Achievements = achievements; });
    }

    /// <summary>
    /// Reports the unlock and then marks it locally, so later calls for the same achievement do
    /// nothing. Callers check Achievements for null first because it is indexed here without a
    /// check.
    /// </summary>
    void TriggerAchievement(AchievementTypes achievement)
    {
        if (!Achievements[(int)achievement].Triggered)
        {
            Debug.Log("Achievement " + achievement + " triggered!");
            AchievementAdapter.AchievementTriggered(achievement);
            Achievements[(int)achievement].Triggered = true;
        }
    }

    /// <summary>
    /// Fans one kill out to the per-achievement handlers: every kill counts toward AlltimeKills,
    /// ram kills toward Ramalamadingdong, and kills whose damage type names a player count toward
    /// that player's DemolitionMaster streak and MakeItCount tally. Kills with any other damage
    /// type affect only the first two.
    /// </summary>
    public void OnEnemyKilled(bool killedByCollision, bool killedByRam, Damageable.DamageType damageType)
    {
        OnEnemyKilled_AlltimeKills();

        if (killedByRam)
           OnEnemyKilled_Ramalamadingdong();
        if (damageType == Damageable.DamageType.playerOne)
           OnEnemyKilled_DemolitionMaster(0);
        if (damageType == Damageable.DamageType.playerTwo)
           OnEnemyKilled_DemolitionMaster(1);
        if (damageType == Damageable.DamageType.playerOne)
           OnEnemyKilled_MakeItCount(0);
        if (damageType == Damageable.DamageType.playerTwo)
           OnEnemyKilled_MakeItCount(1);

    }

    public void OnLevelCompleted(int levelNumber)
    {
        // End-of-level checks run when there is no LevelInfo, when the level has a world map index
        // above 0, or when an EndlessModeManager exists; otherwise nothing is checked or stored.
        if (LevelInfo.Instance == null || LevelInfo.Instance.WorldMapLevelIndex > 0 || GenericSingletonBehaviour<EndlessModeManager>.hasInstance)
        {
            checkUnderPressure();
            checkGottaCatchemAll();
            checkBFFs();
            checkUntouchable();
            checkProgressAchievements(levelNumber);
            checkEquipmentAchievements();

            // Stats are stored once, after all checks, so the unlocks above are persisted
            // together.
            AchievementAdapter.StoreStats();
        }
    }
    public void OnLevelLoaded()
    {
        // Needed at every level load because the manager persists across scenes; without it the
        // previous level's counters would carry into this one.
        ResetAllVars();
    }

    /// <summary>
    /// Clears only per-level state; the Counter values inside Achievements, used for lifetime kills
    /// and ram kills, are left untouched.
    /// </summary>
    public void ResetAllVars()
    {
        friendlyVehicleCount = 0;
        friendlyVehicleCountReachGoal = 0;
        for (int indexPlayer = 0; indexPlayer < 2; indexPlayer++)
        {
            LetsFlyAKite_airTime[indexPlayer] = 0;
            DemolitionMaster_simulataneousKills[indexPlayer] = 0;
            DemolitionMaster_timeFirstKill[indexPlayer] = 0;
            SpaRodeo_hookTime[indexPlayer] = 0;
            MakeItCount_kills[indexPlayer] = 0;
            playerRanOutOfPressure[indexPlayer] = false;
            Hitman_hornetDamageCount[indexPlayer] = 0;
            SplosionBuggy_explosionsTriggered[indexPlayer] = 0;
        }
    }

    public void OnEndlessModeBarnReached(int barnIndex)
    {
        int TheEndless20_index = (int)AchievementTypes.TheEndless20;
        if (Achievements != null)
        {
            // Example: reaching barn 19 does nothing, barn 20 or any later barn unlocks.
            if (!Achievements[TheEndless20_index].Triggered && (barnIndex >= TheEndless20_barnReq))
                TriggerAchievement(AchievementTypes.TheEndless20);
        }
        else
            Debug.LogError("AchievementManager Array Achivements is null!");


        // Stats are stored on every barn, even when nothing unlocked or the list is missing.
        AchievementAdapter.StoreStats();
    }

    public void OnExplosionTriggered(PlayerInformation player)
    {
        // Only counts here; the total is compared with the requirement at level end in
        // checkEquipmentAchievements.
        if (player.playerNumber == PlayerInformation.PlayerNumber.one)
            SplosionBuggy_explosionsTriggered[0]++;
        if (player.playerNumber == PlayerInformation.PlayerNumber.two)
            SplosionBuggy_explosionsTriggered[1]++;

    }

    /// <summary>
    /// Runs at level end. Each loadout achievement unlocks if either player exists, is alive
    /// (Health above 0), and ShopData reports the listed slot and number pairs as equipped with
    /// upgrade status 3; SplosionBuggy also needs that same player's explosion count for this
    /// level.
    /// </summary>
    private void checkEquipmentAchievements()
    {
        if (Achievements == null)
            return;

        int FullPressure_index = (int)AchievementTypes.FullPressure;
        int MuffledUp_index = (int)AchievementTypes.MuffledUp;
        int TeslasMemorial_index = (int)AchievementTypes.TeslasMemorial;
        // FullPressure checks equip status on four slots but upgrade status on three; the Armor
        // pair only has to be equipped.
        if (!Achievements[FullPressure_index].Triggered)
        {
            //Basic components
            if ((PlayerInformation.playerOne != null && PlayerInformation.playerOne.Health > 0
                    && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Bottom, 4)
                    && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Rear, 4)
                    && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Top, 4)
                    && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Armor, 4)
                    && ShopData.GetUpgradeStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Bottom, 4) == 3
                    && ShopData.GetUpgradeStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Rear, 4) == 3
                    && ShopData.GetUpgradeStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Top, 4) == 3
                )
                    ||
                (PlayerInformation.playerTwo != null && PlayerInformation.playerTwo.Health > 0
                    && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Bottom, 4)
                    && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Rear, 4)
                    && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Top, 4)
                    && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Armor, 4)
                    && ShopData.GetUpgradeStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Bottom, 4) == 3
                    && ShopData.GetUpgradeStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Rear, 4) == 3
                    && ShopData.GetUpgradeStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Top, 4) == 3
                )
               )

                TriggerAchievement(AchievementTypes.FullPressure);
        }

        if (!Achievements[MuffledUp_index].Triggered)
        {
            //Quietus components
            if ((PlayerInformation.playerOne != null && PlayerInformation.playerOne.Health > 0
                && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Rear, 3)
                && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Top, 3)
                && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Armor, 4)
                && ShopData.GetUpgradeStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Rear, 3) == 3
                && ShopData.GetUpgradeStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Top, 3) == 3)
                    ||
                (PlayerInformation.playerTwo != null && PlayerInformation.playerTwo.Health > 0
                    && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Rear, 3)
                    && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Top, 3)
                    && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Armor, 4)
                    && ShopData.GetUpgradeStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Rear, 3) == 3
                    && ShopData.GetUpgradeStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Top, 3) == 3)
               )

                TriggerAchievement(AchievementTypes.MuffledUp);
        }

        if (!Achievements[TeslasMemorial_index].Triggered)
        {
            //Vaporizor components
            if ((PlayerInformation.playerOne != null && PlayerInformation.playerOne.Health > 0
                    && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Rear, 5)
                    && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Primary, 5)
                    && ShopData.GetUpgradeStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Rear, 5) == 3
                    && ShopData.GetUpgradeStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Primary, 5) == 3)
                ||
                (PlayerInformation.playerTwo != null && PlayerInformation.playerTwo.Health > 0
                    && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Rear, 5)
                    && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Primary, 5)
                    && ShopData.GetUpgradeStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Rear, 5) == 3
                    && ShopData.GetUpgradeStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Primary, 5) == 3)
               )
                TriggerAchievement(AchievementTypes.TeslasMemorial);

        }

        int SplosionBuggy_index = (int)AchievementTypes.SplosionBuggy;
        // Example: player one with 22 explosions this level and both required pairs at upgrade
        // status 3 unlocks; with 19 explosions nothing unlocks, whatever the loadout.
        if (!Achievements[SplosionBuggy_index].Triggered)
        {
            //Is equipped with proper components and has triggered more than 20 explosions
            if ((PlayerInformation.playerOne != null && PlayerInformation.playerOne.Health > 0 && SplosionBuggy_explosionsTriggered[0] >= SplosionBuggy_explosionsReq
                && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Rear, 1)
                && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Bottom, 2)
                && ShopData.GetUpgradeStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Rear, 1) == 3
                && ShopData.GetUpgradeStatus(PlayerInformation.PlayerNumber.one, VehicleSlot.Bottom, 2) == 3)
                ||
                (PlayerInformation.playerTwo != null && PlayerInformation.playerTwo.Health > 0 && SplosionBuggy_explosionsTriggered[1] >= SplosionBuggy_explosionsReq
                 && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Rear, 1)
                 && ShopData.GetEquipStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Bottom, 2)
                 && ShopData.GetUpgradeStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Rear, 1) == 3
                 && ShopData.GetUpgradeStatus(PlayerInformation.PlayerNumber.two, VehicleSlot.Bottom, 2) == 3)
               )
                TriggerAchievement(AchievementTypes.SplosionBuggy);
        }
    }

    /// <summary>
    /// Maps specific level numbers to story achievements; a negative number skips every check.
    /// Level 32 also grants the difficulty tiers when the game is in Campaign mode.
    /// </summary>
    private void checkProgressAchievements(int levelNumber)
    {
        if (levelNumber < 0 || Achievements==null)
            return;

        //Finish level 1-6
        if (levelNumber == 10)
        {
            int FinishedLayingPipes_index = (int)AchievementTypes.FinishedLayingPipes;
            if (!Achievements[FinishedLayingPipes_index].Triggered)
                TriggerAchievement(AchievementTypes.FinishedLayingPipes);
        }

        //Finish level 2-1
        if (levelNumber == 21)
        {
            int FinalDestination_index = (int)AchievementTypes.FinalDestination;
            if (!Achievements[FinalDestination_index].Triggered)
                TriggerAchievement(AchievementTypes.FinalDestination);
        }

        //Finish level 3-6
        if (levelNumber == 32)
        {
            int PlanBalked_index = (int)AchievementTypes.PlanBalked;
            if (!Achievements[PlanBalked_index].Triggered)
                TriggerAchievement(AchievementTypes.PlanBalked);

            // The difficulty is read from the profile, as LevelInfo.Difficulty does, so no LevelInfo is needed.
            if (GenericSingletonBehaviour<GameManager>.hasInstance && GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.Campaign)
            {
                // Tiers are cumulative: EasyNow on any difficulty, Respectable on normal or hard,
                // TheHardWay on hard only, so a hard finish of level 32 unlocks all three in one
                // call.
                LevelInfo.DifficultySetting difficulty = (LevelInfo.DifficultySetting)GenericSingletonBehaviour<ProfileDataManager>.Instance.GetProfileDifficulty();
                int EasyNow_index = (int)AchievementTypes.EasyNow;
                if (!Achievements[EasyNow_index].Triggered)
                    TriggerAchievement(AchievementTypes.EasyNow);

                if (difficulty == LevelInfo.DifficultySetting.normal || difficulty == LevelInfo.DifficultySetting.hard)
                {
                    int Respectable_index = (int)AchievementTypes.Respectable;
                    if (!Achievements[Respectable_index].Triggered)
                        TriggerAchievement(AchievementTypes.Respectable);
                }

                if (difficulty == LevelInfo.DifficultySetting.hard)
                {
                    int TheHardWay_index = (int)AchievementTypes.TheHardWay;
                    if (!Achievements[TheHardWay_index].Triggered)
                        TriggerAchievement(AchievementTypes.TheHardWay);
                }
            }
        }
    }

    /// <summary>
    /// A miss breaks the streak: that player's consecutive hornet hit count drops back to 0.
    /// </summary>
    public void OnRailgunMiss(PlayerInformation player)
    {
        if (player == PlayerInformation.playerOne)
            Hitman_hornetDamageCount[0] = 0;
        if (player == PlayerInformation.playerTwo)
            Hitman_hornetDamageCount[1] = 0;
    }

    /// <summary>
    /// Counts consecutive railgun hits on objects whose name contains the hornet marker; hits on
    /// other enemies neither add nor reset. Example: 9 hornet hits, a miss, then 10 more hits
    /// unlocks only on the tenth hit after the miss. Nothing is counted before the list loads or
    /// after the unlock.
    /// </summary>
    public void OnEnemyDamagedByRailgun(Damageable enemy, PlayerInformation player)
    {
        int Hitman_index = (int)AchievementTypes.Hitman;
        if (Achievements != null && !Achievements[Hitman_index].Triggered)
        {
            if (enemy.gameObject.name.Contains("hornet_lvl"))
            {
                if (player == PlayerInformation.playerOne)
                    Hitman_hornetDamageCount[0]++;
                if (player == PlayerInformation.playerTwo)
                    Hitman_hornetDamageCount[1]++;

                // Either player's streak can unlock it.
                if (Hitman_hornetDamageCount[0] >= Hitman_hornetDamageCountReq || Hitman_hornetDamageCount[1] >= Hitman_hornetDamageCountReq)
                    TriggerAchievement(AchievementTypes.Hitman);
            }
        }

    }

    /// <summary>
    /// EnemyCountFromSpawns must be above 0 so that a level with no spawned enemies does not unlock
    /// with zero kills.
    /// </summary>
    private void checkGottaCatchemAll()
    {
        int GottaCatchemAll_index = (int)AchievementTypes.GottaCatchemAll;
        if (Achievements!=null && !Achievements[GottaCatchemAll_index].Triggered && LevelInfo.Instance != null)
        {
            if (LevelInfo.Instance.EnemyCountFromSpawns> 0 && PlayerInformation.TotalKillCount >= LevelInfo.Instance.EnemyCountFromSpawns)
               TriggerAchievement(AchievementTypes.GottaCatchemAll);
        }
    }

    /// <summary>
    /// Decided per call from the count passed in, with no state kept: 10 or more pills unlocks, 9
    /// does not.
    /// </summary>
    public void OnSuckerKilled(int pressurePillsSucked)
    {
        int PopThePinata_index = (int)AchievementTypes.PopThePinata;
        if (Achievements != null && !Achievements[PopThePinata_index].Triggered)
        {
            if (pressurePillsSucked >= PopThePinata_pressurePillsReq)
                TriggerAchievement(AchievementTypes.PopThePinata);
        }
    }
    /// <summary>
    /// The flag stays set for the rest of the level, until ResetAllVars clears it.
    /// </summary>
    public void OnPlayerOutOfPressure(PlayerInformation player)
    {
        if (player == PlayerInformation.playerOne)
            playerRanOutOfPressure[0] = true;
        if (player == PlayerInformation.playerTwo)
            playerRanOutOfPressure[1] = true;
    }

    /// <summary>
    /// Unlocks unless a present player ran out of pressure this level; the flag of an absent player
    /// is ignored, so with no player two only player one's flag matters.
    /// </summary>
    private void checkUnderPressure()
    {
        int UnderPressure_index = (int)AchievementTypes.UnderPressure;
        if (Achievements!=null && !Achievements[UnderPressure_index].Triggered)
        {
            if (!(PlayerInformation.playerOne != null && playerRanOutOfPressure[0]) && !(PlayerInformation.playerTwo != null && playerRanOutOfPressure[1]))
                TriggerAchievement(AchievementTypes.UnderPressure);
        }
    }

    /// <summary>
    /// Ending a power-up restarts that player's MakeItCount tally at 0, so the 20 kills must fall
    /// within a single power-up; a null player is ignored.
    /// </summary>
    public void OnPowerupEnded(PlayerInformation player)
    {
        if (player == null)
            return;
        if (player == PlayerInformation.playerOne)
            MakeItCount_kills[0] = 0;
        if (player == PlayerInformation.playerTwo)
            MakeItCount_kills[1] = 0;
    }

    /// <summary>
    /// A kill counts only while the player object carries a PowerUp component.
    /// </summary>
    private void OnEnemyKilled_MakeItCount(int playerIndex)
    {
        int MakeItCount_index = (int)AchievementTypes.MakeItCount;
        if (Achievements != null && !Achievements[MakeItCount_index].Triggered)
        {
            if ((playerIndex == 0 && PlayerInformation.playerOne!=null && PlayerInformation.playerOne.GetComponent<PowerUp>()!=null)||
                (playerIndex == 1 && PlayerInformation.playerTwo!=null && PlayerInformation.playerTwo.GetComponent<PowerUp>()!=null))
            {
                MakeItCount_kills[playerIndex]++;
                if (MakeItCount_kills[playerIndex] >= MakeItCount_killsReq)
                    TriggerAchievement(AchievementTypes.MakeItCount);
            }
        }
    }

    //Called to start timing how long the player has been attached to a tank
    public void OnHookConnected(Damageable target, PlayerInformation playerInfo)
    {
        // Only objects whose name contains the spa tank marker start the timer; the stored value
        // is the Time.time of connection.
        if (target.gameObject.name.Contains("spatank_lvl"))
        {
            if (playerInfo.playerNumber == PlayerInformation.PlayerNumber.one)
                SpaRodeo_hookTime[0] = Time.time;
            if (playerInfo.playerNumber == PlayerInformation.PlayerNumber.two)
                SpaRodeo_hookTime[1] = Time.time;
        }
    }

    //Called when the hook is disconnected (for whatever reason) to determine whether the conditions for an achievement were met.
    public void OnHookDisconnected(PlayerInformation playerInfo)
    {
        // A stored start of 0.001 or less is treated as not hooked, so a disconnect without a
        // matching spa tank connect leaves elapsedTime at 0. Example: hooked at 100.0 and released
        // at 131.5 gives 31.5 s, which meets the 30 s requirement.
        int SpaRodeo_index = (int)AchievementTypes.SpaRodeo;
        if (Achievements != null && !Achievements[SpaRodeo_index].Triggered)
        {
            float elapsedTime = 0.0f;
            if (playerInfo.playerNumber == PlayerInformation.PlayerNumber.one && SpaRodeo_hookTime[0] > 0.001)
            {
                elapsedTime = Time.time - SpaRodeo_hookTime[0];
                // Cleared so a later disconnect cannot reuse the same start time.
                SpaRodeo_hookTime[0] = 0.0f;
            }
            if (playerInfo.playerNumber == PlayerInformation.PlayerNumber.two && SpaRodeo_hookTime[1] > 0.001)
            {
                elapsedTime = Time.time - SpaRodeo_hookTime[1];
                SpaRodeo_hookTime[1] = 0.0f;
            }
            if (elapsedTime >= SpaRodeo_timeReq)
                TriggerAchievement(AchievementTypes.SpaRodeo);
        }
    }

    //Called when the lifter beam is disconnected in order to determine whether the conditions for an achievement were met.
    public void OnPlayerLiftOff(PlayerInformation.PlayerNumber playerNumber)
    {
        // Records the Time.time of lift-off; OnPlayerTouchDown turns it into an air time.
        if (playerNumber == PlayerInformation.PlayerNumber.one)
            LetsFlyAKite_airTime[0] = Time.time;
        if (playerNumber == PlayerInformation.PlayerNumber.two)
            LetsFlyAKite_airTime[1] = Time.time;

    }

    //Called when the player is back on the ground after jumping on a lift beam;
    public void OnPlayerTouchDown(PlayerInformation.PlayerNumber playerNumber)
    {
        int LetsFlyAKite_index = (int)AchievementTypes.LetsFlyAKite;
        if (Achievements != null && !Achievements[LetsFlyAKite_index].Triggered)
        {
            float elapsedTime = 0.0f;
            // Same scheme as the spa hook timer: 15 s or more from lift-off to touch-down unlocks,
            // e.g. 12.0 to 27.5 gives 15.5 s.
            if (playerNumber == PlayerInformation.PlayerNumber.one && LetsFlyAKite_airTime[0] > 0.001)
            {
                elapsedTime = Time.time - LetsFlyAKite_airTime[0];
                LetsFlyAKite_airTime[0] = 0.0f;
            }
            if (playerNumber == PlayerInformation.PlayerNumber.two && LetsFlyAKite_airTime[1] > 0.001)
            {
                elapsedTime = Time.time - LetsFlyAKite_airTime[1];
                LetsFlyAKite_airTime[1] = 0.0f;
            }
            if (elapsedTime >= LetsFlyAKite_timeReq)
                TriggerAchievement(AchievementTypes.LetsFlyAKite);
        }
    }

    /// <summary>
    /// Unlocks only if both players' recorded damage for the level is exactly 0.
    /// </summary>
    private void checkUntouchable()
    {
        int Untouchable_index = (int)AchievementTypes.Untouchable;
        if (Achievements != null && !Achievements[Untouchable_index].Triggered &&  LevelInfo.Instance != null )
        {
            if (LevelInfo.Instance.DamageTakenP1 == 0 && LevelInfo.Instance.DamageTakenP2 == 0)
                TriggerAchievement(AchievementTypes.Untouchable);
        }
    }

    //Called when a friendly vehicle reaches the exit, and when the level is successfully completed to check whether the conditions for an achievement were met.
    public void checkBFFs()
    {
        // Never unlocks in endless mode; elsewhere at least 5 friendly vehicles must have reached
        // the goal this level.
        if (GenericSingletonBehaviour<GameManager>.Instance.CurrentMode == GameMode.EndlessMode)
            return;

        if (friendlyVehicleCountReachGoal < BFFs_enemiesReq)
            return;

        int BFFs_index = (int)AchievementTypes.BFFs;
        if (Achievements != null && !Achievements[BFFs_index].Triggered)//Not already triggered
            TriggerAchievement(AchievementTypes.BFFs);
    }

    //Called when an friendly enemy reaches the destination.
    public void OnLovetouchEnemyReachGoal()
    {
        // Only grows during a level; checkBFFs reads it and ResetAllVars clears it.
        friendlyVehicleCountReachGoal++;
    }

    //Called when an enemy is lovetouched.
    public void OnEnemyLovetouched()
    {
        // Incremented on each lovetouch without checking survivors; once it reaches 10 the scene
        // is recounted and the field is overwritten with the live number. Example: 10 lovetouches
        // with 3 friendlies since destroyed recounts to 7, so nothing unlocks and the next
        // lovetouch makes 8.
        friendlyVehicleCount++;

        int WallOfLove_index = (int)AchievementTypes.WallOfLove;
        if (Achievements != null && !Achievements[WallOfLove_index].Triggered) //Not already triggered
        { //Check the conditions to see if the achievement conditions have been met
            if (friendlyVehicleCount >= WallOfLove_enemiesReq)//some enemies may have been destroyed by other enemies after they first got lovetouched, so double check with the final number
                friendlyVehicleCount = countLoveTouchEnemies();
            if (friendlyVehicleCount >= WallOfLove_enemiesReq)
                TriggerAchievement(AchievementTypes.WallOfLove);
        }
    }

    /// <summary>
    /// Scans every AIBase in the scene, so it is only called once the cheap counter has reached the
    /// threshold; friendlies without a Damageable or with Health at 0 or below are not counted.
    /// </summary>
    private int countLoveTouchEnemies()
    {
        int count = 0;
        AIBase[] enemies = FindObjectsOfType<AIBase>();
        for (int i = 0; i < enemies.Length; i++)
        {
            Damageable damageableComponent = enemies[i].GetComponent<Damageable>();
            if (enemies[i].mFriendly && damageableComponent!=null && damageableComponent.Health > 0)
                count++;
        }
        return count;
    }

    //Called every time an enemy is killed. Checks to see if the player has destroyed 100 enemies using the JUUUMP action.
    private void OnEnemyKilled_Ramalamadingdong()
    {
        int Ramalamadingdong_index = (int)AchievementTypes.Ramalamadingdong;
        if (Achievements != null && !Achievements[Ramalamadingdong_index].Triggered)
        {
            // The Counter lives in the loaded data rather than in a per-level field, so ram kills
            // accumulate across levels; the adapter receives the new total and an increment of 1.
            Achievements[Ramalamadingdong_index].Counter++;
            AchievementAdapter.IncrementAchievementCounter(AchievementTypes.Ramalamadingdong, Achievements[Ramalamadingdong_index].Counter , 1);
            if (Achievements[Ramalamadingdong_index].Counter >= Ramalamadingdong_killsReq)
                TriggerAchievement(AchievementTypes.Ramalamadingdong);
        }
    }
    //Called every time an enemy is killed. Checks to see if the player has destroyed 5 enemies too quickly using the vibration force.
    private void OnEnemyKilled_DemolitionMaster(int playerIndex)
    {
        // A zero count starts a new streak at this kill's time; a later kill more than 0.3 s after
        // the streak start begins a fresh streak of 1 instead of adding. Example: kills at 10.00,
        // 10.05, 10.10, 10.20 and 10.28 reach 5 inside the window and unlock, while a kill at
        // 10.35 would restart the streak.
        if (DemolitionMaster_simulataneousKills[playerIndex] == 0)
        {
            DemolitionMaster_timeFirstKill[playerIndex] = Time.time;
        }
        else
        {
            if (Time.time - DemolitionMaster_timeFirstKill[playerIndex] > DemolitionMaster_timeLimit)
            {//We're beyond the time threshold limit
                DemolitionMaster_simulataneousKills[playerIndex] = 1;
                DemolitionMaster_timeFirstKill[playerIndex] = Time.time;
                return;
            }
        }

        // The streak is counted even when the list is missing or the achievement is already
        // unlocked; only the unlock check below depends on them.
        DemolitionMaster_simulataneousKills[playerIndex]++; //We're within the time threshold and simultaneous kills, so we increment

        int DemolitionMaster_index = (int)AchievementTypes.DemolitionMaster;
        if (Achievements != null && !Achievements[DemolitionMaster_index].Triggered)
        {
            if (DemolitionMaster_simulataneousKills[playerIndex] >= DemolitionMaster_killsReq)
                TriggerAchievement(AchievementTypes.DemolitionMaster);
        }
    }

    //Called every time an enemy is killed. Checks to see if the player has destroyed 1000 enemies at all levels.
    private void OnEnemyKilled_AlltimeKills()
    {
        // Same lifetime counter scheme as Ramalamadingdong, with the threshold at 1000 kills;
        // counting stops once it is unlocked.
        if (Achievements!=null && !Achievements[(int)AchievementTypes.AlltimeKills].Triggered)
        {
            Achievements[(int)AchievementTypes.AlltimeKills].Counter++;
            AchievementAdapter.IncrementAchievementCounter(AchievementTypes.AlltimeKills, Achievements[(int)AchievementTypes.AlltimeKills].Counter, 1);
            if (Achievements[(int)AchievementTypes.AlltimeKills].Counter >= killsForAlltimeKills)
                TriggerAchievement(AchievementTypes.AlltimeKills);
        }
    }
}
