/*
 * Holds one buggy's in-game state (pressure, health, gold, progress along the track) and, through
 * statics, the state shared by both players: the combo meter, the track-finished flag, and the
 * two-entry sector coordinate table. Init registers the instance in the playerOne or playerTwo
 * slot, and all the static helpers read those two slots. Each frame, Update refills pressure, runs
 * the low-pressure slowdown and records pressure used. UpdateAverageSectorCoords writes the
 * player's sector position into the shared table and marks the cached average dirty, so the static
 * position queries reflect the latest frame.
 */
using UnityEngine;
using System;

// This Script manages the ingame infos about one player, like how much pressure, health
// and gold he has, his progress on the track etc
public class PlayerInformation : MonoBehaviour
{

    /// <summary>
    /// The enum values double as indices into playerSectorCoords and as the PlayerID handed to
    /// input and turret; unset is -1, which UpdateAverageSectorCoords skips.
    /// </summary>
    public enum PlayerNumber 
    {
        unset = -1,
        one = 0,
        two = 1,
    }

    #region Static variables
    // normal score increments
    public static int TotalScore = 0;
    public static int LevelScore = 0;
    /// <summary>
    /// Shared by both players; it rises through IncreaseComboMeter up to cComboMeterMax and drops
    /// back to 1 when either player takes damage or the cooldown runs out.
    /// </summary>
    public static int ComboMeter = 1; // minimum combo is 1

    /// <summary>
    /// Used as the upward velocity of a repair collectable sent to the other player; the horizontal
    /// velocity is copied from the sender's rigidbody.
    /// </summary>
    public const float ADDITIONAL_VELOCITY_SPAWN_ON_OTHER = 20;

    /// <summary>
    /// Seconds left before the combo resets; IncreaseComboMeter sets it to cComboMeterCooldownTime
    /// and Update counts it down.
    /// </summary>
    private static float mComboMeterCooldown = 0;
    public static float ComboMeterCooldown { get { return mComboMeterCooldown; } }
    private const float cComboMeterCooldownTime = 5;
    private const int cComboMeterMax = 20;

    /// <summary>
    /// Set true by FinishTrack and false again by Init; it alone is enough to make GameEnd true.
    /// </summary>
    public static bool FinishedTrack = false;

    public static PlayerInformation playerOne;
    public static PlayerInformation playerTwo;
    #endregion

    [SerializeField]
    public PlayerNumber playerNumber = PlayerNumber.unset;
    public int playerNumberInt { get { return (int)playerNumber; } }

    public float MaxHealth;
    /// <summary>
    /// Level capacity plus upgrades; BuggyLevel 1 with 15 additional gives 120 + 15 = 135.
    /// </summary>
    public float MaxPressure { get { return BaseMaxPressure[BuggyLevel] + AdditionalMaxPressure; }   }
    /// <summary>
    /// Current pressure, kept within 0..MaxPressure by the clamps in Update and the Pressure
    /// setter; TryToConsumePressure and TransferPressure subtract from it directly.
    /// </summary>
    private float mPressure = 100f;
    private float AdditionalMaxPressure = 0;
    private ObscureFloat mGold = new ObscureFloat(0f);
    public bool EngineConsumesPressure = true;

    /// <summary>
    /// The game ends as soon as the track is finished; when both players are dead it waits until
    /// neither death animation is still running.
    /// </summary>
    public static bool GameEnd { get { return FinishedTrack || ( BothPlayersDead && !DeathCamInProgress );   }   }
    public static bool BothPlayersAlive { get { return PlayerOneAlive && PlayerTwoAlive; } }
    public static bool BothPlayersDead { get { return !PlayerOneAlive && !PlayerTwoAlive; } }
    public static bool DeathCamInProgress { get { return PlayerOneDeathCamInProgress || PlayerTwoDeathCamInProgress; } }
    public static bool OnePlayerAliveAndDeathCamInProgress { get { return (PlayerOneAlive && PlayerTwoDeathCamInProgress) || (PlayerTwoAlive && PlayerOneDeathCamInProgress); } }
    public static bool PlayerOneAlive { get { return playerOne != null && !playerOne.Dead; } }
    /// <summary>
    /// Reads playerDeath, so it requires Init to have run and found a PlayerDeath component on a
    /// dead registered player.
    /// </summary>
    public static bool PlayerOneDeathCamInProgress { get { return playerOne != null && playerOne.Dead && !playerOne.playerDeath.DeathAnimationFinished; } }
    public static bool PlayerTwoAlive { get { return playerTwo != null && !playerTwo.Dead; } }
    public static bool PlayerTwoDeathCamInProgress { get { return playerTwo != null && playerTwo.Dead && !playerTwo.playerDeath.DeathAnimationFinished; } }

    public bool FirstCheckpointPassed = false;

    private Rigidbody mRigidbody;
    public Rigidbody PlayerRigidBody { get { return mRigidbody; } }
    /// <summary>
    /// Updated only when the computed sector coordinate has no negative component, so it keeps the
    /// last on-map position while the player is off the sector map.
    /// </summary>
    private Vector2 mLastValidSectorCoord;
    /// <summary>
    /// Reads the shared table by this player's index, so an instance whose number is still unset
    /// (-1) must not read it.
    /// </summary>
    public Vector2 MapCoord { get { return PlayerSectorCoords[playerNumberInt]; } }
    public Vector2 LastValidMapCoord { get { return mLastValidSectorCoord; } }

    private float mPlayerProgress = 0;
    /// <summary>
    /// Pressure at the end of the previous Update, used to measure how much the pressure fell
    /// during a frame.
    /// </summary>
    private float previousPressure=100;
    /// <summary>
    /// Counts down every frame and can go below zero; a positive value means the low-pressure
    /// slowdown is active.
    /// </summary>
    private float mRemainingSlowDown = 0;
    public bool IsSlowedDown { get { return mRemainingSlowDown > 0; } }

    public GameObject PressureTransferPrefab;
    public GameObject HealthTransferPrefab;
    public Collectable HealthCollectablePrefab;

    public AirIntake airIntake;
    public AirIntake airIntake2;
    /// <summary>
    /// Each present intake adds its RefillFactor to a base of 1, so two intakes with 0.25 each give
    /// 1.5; with none the factor stays 1.
    /// </summary>
    public float AirIntakePressureBonusFactor
    {
        get
        {
            float factor = 1f;
            factor += (airIntake == null)? 0: airIntake.RefillFactor;
            factor += (airIntake2 == null) ? 0 : airIntake2.RefillFactor;
            return factor;
        }
    }

    /// <summary>
    /// Pairs a renderer with replacement materials that Init puts on player two's buggy, slot by
    /// slot from index 0.
    /// </summary>
    [System.Serializable]
    public struct ColoredBuggyPart
    {
        public Renderer renderer;
        public Material[] blueMaterials;
    }

    public ColoredBuggyPart[] ColoredBuggyParts;
    public GameObject DriverMorgan;
    public GameObject DriverTiki;

    private VehicleControler mVehicle;
    public PlayerDeath playerDeath;

    /// <summary>
    /// Sums both players' kill counts from LevelInfo, or returns 0 with a warning when there is no
    /// LevelInfo instance.
    /// </summary>
    public static int TotalKillCount
    {
        get
        {
            int killCount = 0;
            if(LevelInfo.Instance == null)
            {
                Debug.LogWarning("LevelInfo.Instance == null, cannot get killCount!");
            }
            else
            {
                killCount += (LevelInfo.Instance == null) ? 0 : LevelInfo.Instance.KillCountP1;
                killCount += (LevelInfo.Instance == null) ? 0 : LevelInfo.Instance.KillCountP2;
            }
            
            return killCount;
        }
    }

    /// <summary>
    /// Seconds the buggy has been in the air in the current jump; FixedUpdate resets it on landing
    /// or death.
    /// </summary>
    private float airtimeTemporary = 0;


    #region BUGGYLEVEL
    /// <summary>
    /// Indexes PressureGain and BaseMaxPressure, which both have six entries, so it must stay in
    /// 0..5; SetBuggyLevel stores its argument plus one.
    /// </summary>
    private int BuggyLevel = 0;

    private static readonly float TRANSFER_PRESSURE_AMOUNT = 10f;
    private static readonly float TRANSFER_HEALTH_AMOUNT = 10f;
    /// <summary>
    /// Pressure refilled per second at each buggy level, rising by PressureGainPerLevel from
    /// StartPressureGain.
    /// </summary>
    public static readonly float[] PressureGain = new float[] { 30f, 33.5f, 37f, 40.5f, 44f, 47.5f };
    public static readonly float[] BaseMaxPressure = new float[] { 100f, 120f, 140f, 160f, 180, 200f };
    public const float BasePressurePerLevel = 20f;
    private const float SlowDownTimeOnLowPressure = 3f;
    private const float StartPressureGain = 30f;
    private const float PressureGainPerLevel = 3.5f;
    private const float StartBasePressure = 100f;
    #endregion
    #region HEALTHTRANSFER
    [NonSerialized]
    public float healthTransferQueue = 0;
    #endregion

    /// <summary>
    /// One sector coordinate per player, indexed by playerNumberInt, shared by every instance and
    /// exposed through PlayerSectorCoords.
    /// </summary>
    static Vector2[] playerSectorCoords = new Vector2[] { Vector2.zero, Vector2.zero };
    /// <summary>
    /// Set by every UpdateAverageSectorCoords call and cleared once AveragePlayerSectorCoords has
    /// recomputed the cached value.
    /// </summary>
    static bool averagePlayerSectorCoordsDirty = true;
    static Vector2 averagePlayerSectorCoords = Vector2.zero;
    void Awake()
    {
        // Runs before Init has assigned a slot; it does nothing unless a player number is already
        // set on the component and Health/Dead can read a Damageable.
        UpdateAverageSectorCoords();
    }

    /// <summary>
    /// Compares squared distances on the XZ plane and ignores height; on an exact tie it returns
    /// player two. With inclusiveDeathAnimation set, a player whose death animation is still
    /// playing counts as present.
    /// </summary>
    public static PlayerInformation GetNearestPlayer(Vector3 position, bool inclusiveDeathAnimation = true)
    {
        // This branch uses both players' transforms, which the alive or death-cam checks guarantee
        // are registered.
        if (BothPlayersAlive || (inclusiveDeathAnimation && OnePlayerAliveAndDeathCamInProgress))
        {
            float distanceX = position.x - playerOne.transform.position.x;
            float distanceZ = position.z - playerOne.transform.position.z;
            float distancePlayer1 = distanceX * distanceX + distanceZ * distanceZ;
            distanceX = position.x - playerTwo.transform.position.x;
            distanceZ = position.z - playerTwo.transform.position.z;
            float distancePlayer2 = distanceX * distanceX + distanceZ * distanceZ;
            if (distancePlayer1 < distancePlayer2)
                return playerOne;
            else
                return playerTwo;
        }
        else if(PlayerOneAlive || (inclusiveDeathAnimation && PlayerOneDeathCamInProgress))
        {
            return playerOne;
        }
        else if(PlayerTwoAlive || (inclusiveDeathAnimation && PlayerTwoDeathCamInProgress))
        {
            return playerTwo;
        }
        return null;
    }

    /// <summary>
    /// Picks the player with the lower sector y (less progress along the track); on equal y it
    /// returns player two, and it returns null when neither player counts as present.
    /// </summary>
    public static PlayerInformation GetBackmostPlayer(bool inclusiveDeathAnimation = true)
    {
        if (BothPlayersAlive || (inclusiveDeathAnimation && OnePlayerAliveAndDeathCamInProgress))
        {
            Vector2 position = playerOne.MapCoord;
            if (position.y < playerTwo.MapCoord.y)
                return playerOne;
            else
                return playerTwo;
        }
        else if (PlayerOneAlive || (inclusiveDeathAnimation && PlayerOneDeathCamInProgress))
        {
            return playerOne;
        }
        else if (PlayerTwoAlive || (inclusiveDeathAnimation && PlayerTwoDeathCamInProgress))
        {
            return playerTwo;
        }
        return null;
    }

    /// <summary>
    /// Mirror of GetBackmostPlayer using the higher sector y; ties also go to player two.
    /// </summary>
    public static PlayerInformation GetFrontmostPlayer(bool inclusiveDeathAnimation = true)
    {
        if (BothPlayersAlive || (inclusiveDeathAnimation && OnePlayerAliveAndDeathCamInProgress))
        {
            Vector2 position = playerOne.MapCoord;
            if (position.y > playerTwo.MapCoord.y)
                return playerOne;
            else
                return playerTwo;
        }
        else if (PlayerOneAlive || (inclusiveDeathAnimation && PlayerOneDeathCamInProgress))
        {
            return playerOne;
        }
        else if (PlayerTwoAlive || (inclusiveDeathAnimation && PlayerTwoDeathCamInProgress))
        {
            return playerTwo;
        }
        return null;
    }

    /// <summary>
    /// Sends up to TRANSFER_PRESSURE_AMOUNT to the other player as a spawned PressureTransfer
    /// object carrying the amount, source and target.
    /// </summary>
    public void TransferPressure()
    {
        // Nothing is sent when the other player is dead, when this player has less than the full
        // amount, or when the target is within 1 of its capacity.
        if (OtherPlayer == null || OtherPlayer.Dead)
            return;

        if (mPressure < TRANSFER_PRESSURE_AMOUNT)
            return;
        
        if (OtherPlayer.mPressure > OtherPlayer.MaxPressure - 1.0f)
            return;

        // Only fills the target up to its capacity: a target at 95 of 100 receives 5, and this
        // player loses just those 5.
        float transferAmount = Mathf.Min(TRANSFER_PRESSURE_AMOUNT, OtherPlayer.MaxPressure - OtherPlayer.mPressure);        
        mPressure -= transferAmount;

        GameObject transferObject = GameObject.Instantiate(PressureTransferPrefab, transform.position, Quaternion.identity) as GameObject;
        PressureTransfer pt = transferObject.GetComponent<PressureTransfer>();
        pt.PressureAmount = transferAmount;
        pt.SourcePlayer = transform;
        pt.TargetPlayer = OtherPlayer.transform;
    }

    public void TransferHealth()
    {
        // Health is only shared while this player's fraction is at or above the GUI's low-health
        // threshold, and only in full TRANSFER_HEALTH_AMOUNT portions.
        float healthFraction = Health / MaxHealth;
        if (healthFraction < PlayerInfoGUI.HEALTH_LOW_THRESHOLD)
            return;

        if (OtherPlayer == null || OtherPlayer.Dead)
            return;

        if (Health < TRANSFER_HEALTH_AMOUNT)
            return;

        // Health already queued is added to the target's health, so repeated calls in quick
        // succession cannot overfill it.
        if (OtherPlayer.Health + healthTransferQueue > OtherPlayer.MaxHealth - 1.0f)
            return;

        // Target at 80 of 100 with 15 already queued leaves room for 5, so 5 is taken from this
        // player instead of 10.
        float transferAmount = Mathf.Min(TRANSFER_HEALTH_AMOUNT, OtherPlayer.MaxHealth - OtherPlayer.Health - healthTransferQueue);
        Damageable thisDamagable = gameObject.GetComponent<Damageable>();
        thisDamagable.Health -= transferAmount;

        GameObject transferObject = GameObject.Instantiate(HealthTransferPrefab, transform.position, Quaternion.identity) as GameObject;
        HealthTransfer pt = transferObject.GetComponent<HealthTransfer>();
        pt.HealthAmount = transferAmount;
        pt.SourcePlayer = transform;
        pt.TargetPlayer = OtherPlayer.transform;        
        // The queue grows here; this method never shrinks it.
        healthTransferQueue += transferAmount;

        if (mVehicle != null && mVehicle.vehiclePlayerSoundSystem != null)
        {
            mVehicle.vehiclePlayerSoundSystem.PlayRepairSendSound();
        }
    }    

    /// <summary>
    /// Spawns a health collectable at this player's position that flies toward the other player and
    /// carries repairAmount; unlike TransferHealth, it takes no health from the sender.
    /// </summary>
    public void SendRepairToOtherPlayer(float repairAmount)
    {
        if (OtherPlayer == null || OtherPlayer.Dead)
            return;
        
        if (OtherPlayer.Health > OtherPlayer.MaxHealth - 1.0f)
            return;

        Collectable repair = Instantiate(HealthCollectablePrefab) as Collectable;
        repair.transform.position = this.transform.position;
        // Needs mRigidbody, so Init must have run before this is called.
        Vector3 velo = mRigidbody.velocity;
        velo.y = ADDITIONAL_VELOCITY_SPAWN_ON_OTHER;
        repair.Init(velo, OtherPlayer.transform);
        repair.HealthValue = repairAmount;

        if (mVehicle != null && mVehicle.vehiclePlayerSoundSystem != null)
        {
            mVehicle.vehiclePlayerSoundSystem.PlayRepairSendSound();
        }
    }

    /// <summary>
    /// Any instance other than player one, including an unregistered one, gets player one back.
    /// </summary>
    public PlayerInformation OtherPlayer
    {
        get
        {
            if (this == playerOne)
                return playerTwo;
            else
                return playerOne;
        }
    }

    public float Speed
    {
        get
        {
            if (mVehicle != null)
                return mVehicle.CurrentSpeed;
            else
                return 0f;
        }
    }

    /// <summary>
    /// Must run before the other instance methods, since it caches the Rigidbody, VehicleControler
    /// and PlayerDeath components and claims a static slot.
    /// </summary>
    public void Init(PlayerNumber playerNum = PlayerNumber.unset)
    {
        FinishedTrack = false;

        mRigidbody = GetComponent<Rigidbody>();
        mVehicle = GetComponent<VehicleControler>();
        playerDeath = GetComponent<PlayerDeath>();

        playerNumber = playerNum;
        // With no number given, the first free slot is taken; if both slots are already filled,
        // the player stays unset and its input and turret receive ID -1.
        if (playerNumber == PlayerNumber.unset)
        {
            if (playerOne == null)
            {
                playerOne = this;
                playerNumber = PlayerNumber.one;
                Debug.Log("Player one set");
            }
            else if (playerTwo == null)
            {
                playerTwo = this;
                playerNumber = PlayerNumber.two;
                Debug.Log("Player two set");
            }
        }
        else
        {
            // With an explicit number, the slot is filled only if it is empty, but playerNumber
            // keeps the requested value even when the slot already belongs to another instance.
            if (playerNumber == PlayerNumber.one && playerOne == null)
            {
                Debug.Log("Player one set (B)");
                playerOne = this;
            }
            else if (playerNumber == PlayerNumber.two && playerTwo == null)
            {
                Debug.Log("Player two set (B)");
                playerTwo = this;
            }
        }

        // Input and turret take the number the player ends up with, so an unset one gets its slot's.
        PlayerInputAbs inputAbs = gameObject.GetComponent<PlayerInputAbsWithReverse>();
        inputAbs.PlayerID = (int)playerNumber;

        PlayerTurret pt = gameObject.GetComponentInChildren<PlayerTurret>();
        pt.PlayerID = (int)playerNumber;

        // Capacity uses the current BuggyLevel, so calling SetBuggyLevel later refills pressure to
        // the new capacity.
        mPressure = MaxPressure;
        AdditionalMaxPressure = 0;
        Damageable damagable = GetComponent<Damageable>();
        MaxHealth = damagable.InitialHealth;
        // Any damage to this player resets the shared combo meter for both players.
        damagable.mOnDamage.AddListener(ResetCombometer);
        // Resets the shared level score whenever either player initialises.
        LevelScore = 0;

        if (playerNumber == PlayerNumber.two)
        {
            DriverMorgan.SetActive(false);
            DriverTiki.SetActive(true);

            for (int i = 0; i < ColoredBuggyParts.Length; i++)
            {
                // Renderer.materials returns a copy of the array, so the edited array has to be
                // assigned back on the next lines for the change to show.
                Material[] mats = ColoredBuggyParts[i].renderer.materials;
                // Replaces the renderer's first slots in order, so blueMaterials must not have
                // more entries than the renderer has materials.
                for (int m = 0; m < ColoredBuggyParts[i].blueMaterials.Length; m++)
                {
                    mats[m] = ColoredBuggyParts[i].blueMaterials[m];
                }
                ColoredBuggyParts[i].renderer.materials = mats;
            }
        }

        if(GenericSingletonBehaviour<ProfileDataManager>.Instance != null)
        {
            try
            {
                // The profile flag chooses whether Money is read through the ObscureInt cast or
                // used directly before being stored as gold.
                bool obscureFlag = GenericSingletonBehaviour<ProfileDataManager>.Instance.GetObfuscatedFlag();
                if(playerNumber == PlayerNumber.one && playerOne != null)
                {
                    float val = obscureFlag ? (int)(ObscureInt)GenericSingletonBehaviour<ProfileDataManager>.Instance.GetShopData(0).Money : GenericSingletonBehaviour<ProfileDataManager>.Instance.GetShopData(0).Money;
                    mGold.Value = val;
                    
                }
                else if(playerNumber == PlayerNumber.two && playerTwo != null)
                {
                    float val = obscureFlag ? (int)(ObscureInt)GenericSingletonBehaviour<ProfileDataManager>.Instance.GetShopData(1).Money : GenericSingletonBehaviour<ProfileDataManager>.Instance.GetShopData(1).Money;
                    mGold.Value = val;
                }

                // Needs LevelInfo.Instance; any exception from the profile reads is logged and
                // Init carries on.
                TotalScore = GenericSingletonBehaviour<ProfileDataManager>.Instance.GetScoreEarnedUntilLevel(LevelInfo.Instance.WorldMapLevelIndex);
            }
            catch(Exception e)
            {
                Debug.LogError(e);
            }
        }
        
    }

    /// <summary>
    /// MaxHealth and the Damageable's bonus armor both change by value, while current health goes
    /// up only for a positive value. A negative value lowers the cap but leaves current health as
    /// it is.
    /// </summary>
    public void ChangeMaxHealthByValue(float value)
    {
        MaxHealth += value;
        Damageable dmg = GetComponent<Damageable>();
        dmg.BonusHealthArmor += value;

        float newHealth = dmg.Health + value;
        if (newHealth > dmg.Health)
        {
            dmg.Health = newHealth;
        }
    }

    /// <summary>
    /// Capacity is raised first so the Pressure setter clamps against the new maximum; adding 20 at
    /// 100 of 100 gives 120 of 120.
    /// </summary>
    public void ChangePressureCapacityByValue(float value)
    {
        AdditionalMaxPressure += value;
        Pressure += value;
    }

    /// <summary>
    /// Level 0 is stored as BuggyLevel 1, giving capacity 120 and a gain of 33.5 per second;
    /// arguments from -1 to 4 stay within the six-entry tables.
    /// </summary>
    public void SetBuggyLevel(int level)
    {
        level++;
        BuggyLevel = level;
        mPressure = MaxPressure;
        Debug.Log("Player " + playerNumber.ToString() + " Buggylevel was set to " + level);
    }

    /// <summary>
    /// Shared by both players: the first increase from 1 shows the combo GUI, every increase below
    /// the maximum adds one, and every call restarts the 5 second cooldown, even at the maximum.
    /// </summary>
    public static void IncreaseComboMeter()
    {
        if (ComboMeter == 1)
        {
            if (ComboMeterGUI.instance != null)
            {
                ComboMeterGUI.instance.UpdateCombo(ComboMeter);
                ComboMeterGUI.instance.Show();
            }
        }

        if (ComboMeter < cComboMeterMax)
        {
            ComboMeter++;

            if (ComboMeterGUI.instance != null)
            {
                ComboMeterGUI.instance.UpdateCombo(ComboMeter);
                ComboMeterGUI.instance.UpdateComboTimer(1f);
                ComboMeterGUI.instance.IncrementCombo();

                // LevelInfo's best combo is only updated while a ComboMeterGUI instance exists.
                if (ComboMeter > LevelInfo.Instance.HighestCombometer)
                {
                    LevelInfo.Instance.HighestCombometer = ComboMeter;
                }

                if(ComboMeter == cComboMeterMax)
                {
                    ComboMeterGUI.instance.PlayMaxComboSound();
                }
            }
        }

        mComboMeterCooldown = cComboMeterCooldownTime;
    }

    /// <summary>
    /// The damage argument lets this method be used as the damage listener; it is ignored. A meter
    /// already at 1 leaves the GUI untouched.
    /// </summary>
    public static void ResetCombometer(float damage = -1)
    {
        if (ComboMeter > 1)
        {
            ComboMeter = 1;

            if (ComboMeterGUI.instance != null)
            {
                ComboMeterGUI.instance.Reset();
            }
        }
    }

    void Update()
    {
        // Only one instance per frame ticks the shared cooldown: player one while alive, otherwise
        // player two, so the timer does not run down twice as fast.
        if ((this == playerOne && PlayerOneAlive) || (this == playerTwo && !PlayerOneAlive))
        {
            if (ComboMeter > 1)
            {
                if (mComboMeterCooldown <= 0)
                {
                    ResetCombometer();
                }
                else
                {
                    mComboMeterCooldown -= Time.deltaTime;
                    if (ComboMeterGUI.instance != null)
                    {
                        // The GUI receives the remaining fraction, so 2.5 seconds left shows as
                        // 0.5.
                        ComboMeterGUI.instance.UpdateComboTimer(mComboMeterCooldown / cComboMeterCooldownTime);
                    }
                }
            }
        }

        mRemainingSlowDown -= Time.deltaTime;
        // Falling below 5% of capacity starts a 3 second slowdown and triggers the achievement
        // callback once per slowdown, not every frame.
        if (mRemainingSlowDown <= 0 && mPressure < MaxPressure * 0.05f)
        {
            mRemainingSlowDown = SlowDownTimeOnLowPressure;

            // notify acievement manager
            GenericSingletonBehaviour<AchievementManager>.Instance.OnPlayerOutOfPressure(this);

            if (LowPressureParticles != null)
            {
                ParticleSystem.EmissionModule emission = LowPressureParticles.emission;
                if (emission.enabled == false)
                {
                    emission = LowPressureParticles.emission;
                    emission.enabled = true;
                }
            }
        }

        // Refill happens after the slowdown check. At level 0 (30 per second, capacity 100),
        // pressure that starts at 5 reaches the 90 release mark in about 2.8 seconds, so the
        // slowdown ends just before its 3 seconds run out.
        mPressure += PressureGain[BuggyLevel] * Time.deltaTime;
        mPressure = Mathf.Clamp(mPressure, 0, MaxPressure);

        if (IsSlowedDown && mPressure > MaxPressure * 0.9f)
        {
            mRemainingSlowDown = 0;
        }

        // The low-pressure particles are switched off again whenever no slowdown is active.
        if (!IsSlowedDown)
        {
            if (LowPressureParticles != null)
            {
                if (LowPressureParticles.emission.enabled)
                {
                    ParticleSystem.EmissionModule emission = LowPressureParticles.emission;
                    emission.enabled = false;
                }
            }
        }

        // Only net drops are recorded: a frame that consumes 12 and refills 0.5 adds 11.5 to the
        // statistics, and frames where pressure rises add nothing.
        if (mPressure < previousPressure)
        {
            if (playerNumber == PlayerNumber.one)
            {
                LevelInfo.Instance.PressureUsedP1 += (previousPressure - mPressure);
            }
            if (playerNumber == PlayerNumber.two)
            {
                LevelInfo.Instance.PressureUsedP2 += (previousPressure - mPressure);
            }
        }
        previousPressure = mPressure;

        // Also called from FixedUpdate and Awake, so the shared coordinates stay current at both
        // update rates.
        UpdateAverageSectorCoords();
    }

    public ParticleSystem LowPressureParticles;

    /// <summary>
    /// Makes the player invincible, sets the static finish flag that ends the game, removes input,
    /// and cuts throttle, boost and shooting.
    /// </summary>
    public void FinishTrack(float dragModDelay = 0f)
    {
        Damageable dmg = GetComponent<Damageable>();
        if(dmg != null)
        {
            dmg.SetInvincible(true);
        }

        FinishedTrack = true;
        DisableControl();
        if (dragModDelay > 0f)
        {
            // Invoke calls ModifyDrag by name, so renaming that method breaks the delayed call
            // without any compile error.
            Invoke("ModifyDrag", dragModDelay);
        }
        else
        {
            ModifyDrag();
        }
        mVehicle.AccelerateWithThrottle(0);
        mVehicle.DisableBoost();
        mVehicle.Shoot(false);
    }

    /// <summary>
    /// A boosting buggy gets a higher drag modifier so it slows down harder; UpdateDrag applies the
    /// new values.
    /// </summary>
    private void ModifyDrag()
    {
        if (mVehicle.IsBoosting == true)
        {
            mVehicle.DragModifier = 4f;
            mVehicle.DefaultDrag = 3f; 
        }
        else
        {
            mVehicle.DragModifier = 2f;
            mVehicle.DefaultDrag = 3f;  
        }

        mVehicle.UpdateDrag();
    }

    private void DisableControl()
    {
        PlayerInputAbsWithReverse playerInput = GetComponent<PlayerInputAbsWithReverse>();
        if (playerInput != null)
        {
            // The input component is destroyed so that it no longer drives the vehicle; Steer and
            // Accelerate below also clear any input already applied.
            GameObject.Destroy(playerInput);
        }

        mVehicle.Steer(0);
        mVehicle.Accelerate(false);
    }

    private void OpenMenu()
    {
        GameMenuInput.instance.ToggleGameMenu(false);
    }

    void FixedUpdate()
    {
        UpdateAverageSectorCoords();

        // Airtime counts toward the level statistics only after 0.5 seconds in the air, and the
        // first half second of each jump is never counted.
        if (mVehicle.isMidAir == true && Dead == false)
        {
            airtimeTemporary += Time.fixedDeltaTime * Time.timeScale;
            if (airtimeTemporary > 0.5f)
            {
                if (playerNumber == PlayerNumber.one)
                {
                    LevelInfo.Instance.AirtimeP1 += Time.fixedDeltaTime * Time.timeScale;
                }
                if (playerNumber == PlayerNumber.two)
                {
                    LevelInfo.Instance.AirtimeP2 += Time.fixedDeltaTime * Time.timeScale;
                }
            }
        }
        else
        {
            airtimeTemporary = 0;
        }
    }

    public void UpdateAverageSectorCoords()
    {
        // A dead player keeps updating while any death animation is playing, which keeps its
        // coordinate current for the death camera.
        if (Dead && !DeathCamInProgress)
            return;

        averagePlayerSectorCoordsDirty = true;

        // An unset player (-1) has no entry in the two-slot table and is skipped.
        if (playerNumberInt >= 0)
        {
            playerSectorCoords[playerNumberInt] = Sectormap.instance.WorldToSectormap(transform.position);
            
            // A negative component means the position is off the sector map; the player is then
            // placed at the nearest navmesh point, and the last valid coordinate is kept.
            if(PlayerSectorCoords[playerNumberInt].x >= 0 && PlayerSectorCoords[playerNumberInt].y >= 0)
            {
                mLastValidSectorCoord = PlayerSectorCoords[playerNumberInt];
            }
            else
            {
                Vector3 nearestPosOnNavmesh = Sectormap.instance.TryToGetNearestPosOnNavmesh(transform.position);
                PlayerSectorCoords[playerNumberInt] = Sectormap.instance.WorldToSectormap(nearestPosOnNavmesh);
                if(PlayerSectorCoords[playerNumberInt].x < 0)
                {
                    Debug.LogError("Invalid Sector coordinates generated!! nearestPosOnNavmesh: " + nearestPosOnNavmesh + " originalPosition: " + transform.position);
                }
            }
        }
    }

    /// <summary>
    /// The larger Progress of the registered players; it is 0 when neither is registered.
    /// </summary>
    public static float HighestProgress
    {
        get
        {
            float progress = 0;
            if (playerTwo != null)
                progress = playerTwo.Progress;
            if (playerOne != null)
            {
                if (playerOne.Progress > progress)
                    progress = playerOne.Progress;
            }
            return progress;
        }
    }

    /// <summary>
    /// Reading this moves the stored progress up to the current sector y, so the value never
    /// decreases until ResetPlayerProgressBoth sets it back to 0.
    /// </summary>
    public float Progress
    {
        get
        {
            if (mPlayerProgress < PlayerSectorCoords[playerNumberInt].y)
                mPlayerProgress = PlayerSectorCoords[playerNumberInt].y;
            return mPlayerProgress;
        }
    }

    public static void ResetPlayerProgressBoth()
    {
        if (playerOne != null)
            playerOne.mPlayerProgress = 0;
        if (playerTwo != null)
            playerTwo.mPlayerProgress = 0;
    }

    /// <summary>
    /// Returns the shared array itself, so callers that write into it change the table every
    /// instance uses.
    /// </summary>
    public static Vector2[] PlayerSectorCoords
    {
        get
        {
            return playerSectorCoords;
        }
    }

    /// <summary>
    /// The result is cached and recomputed only after some UpdateAverageSectorCoords call has
    /// marked it dirty. If neither player counts as present, the previous value is kept.
    /// </summary>
    public static Vector2 AveragePlayerSectorCoords
    {
        get
        {
            if (playerOne == null && playerTwo == null)
                return Vector2.zero;

            if (averagePlayerSectorCoordsDirty)
            {
                if (BothPlayersAlive || OnePlayerAliveAndDeathCamInProgress)
                {                    
                    // Forward position is the midpoint capped at 3 meters ahead of the trailing
                    // player. With ys 10 and 30 and a factor of 1, the midpoint is 20 and the cap
                    // is 13, so 13 is used.
                    float avgFB = Mathf.Lerp(PlayerSectorCoords[0].y, PlayerSectorCoords[1].y, 0.5f);
                    float simpleFB = Mathf.Min(PlayerSectorCoords[0].y, PlayerSectorCoords[1].y) + 3 * Sectormap.instance.MeterToPathUnitFactor;
                    averagePlayerSectorCoords.y = Mathf.Min(simpleFB, avgFB);                    
                    averagePlayerSectorCoords.x = Mathf.Lerp(PlayerSectorCoords[0].x, PlayerSectorCoords[1].x, 0.5f);
                }
                else if(PlayerOneAlive || PlayerOneDeathCamInProgress)
                {
                    averagePlayerSectorCoords = PlayerSectorCoords[0];
                }
                else if (PlayerTwoAlive || PlayerTwoDeathCamInProgress)
                {
                    averagePlayerSectorCoords = PlayerSectorCoords[1];
                }
                averagePlayerSectorCoordsDirty = false;
            }
            return averagePlayerSectorCoords;
        }
    }

    public static float AveragePlayerFrontBack
    {
        get { return AveragePlayerSectorCoords.y; }
    }

    /// <summary>
    /// Picks the trailing player by world z but returns that player's sector y; it returns -1 when
    /// no active player counts as present.
    /// </summary>
    public static float LowestPlayerFrontback
    {
        get
        {
            bool player1Exists = (PlayerOneAlive || PlayerOneDeathCamInProgress) && playerOne.gameObject.activeSelf;
            bool player2Exists = (PlayerTwoAlive || PlayerTwoDeathCamInProgress) && playerTwo.gameObject.activeSelf;

            if (player1Exists && player2Exists)
            {
                if (playerOne.transform.position.z < playerTwo.transform.position.z)
                    return PlayerSectorCoords[0].y;
                else
                    return PlayerSectorCoords[1].y;
            }
            else
            {
                if (player1Exists)
                    return PlayerSectorCoords[0].y;
                else if (player2Exists)
                    return PlayerSectorCoords[1].y;
            }
            return -1;
        }
    }

    /// <summary>
    /// Midpoint of both present, active players, the single one's position, or Vector3.zero when
    /// there is none.
    /// </summary>
    public static Vector3 AveragePlayerPosition
    {
        get
        {
            bool player1Exists = (PlayerOneAlive || PlayerOneDeathCamInProgress) && playerOne.gameObject.activeSelf;
            bool player2Exists = (PlayerTwoAlive || PlayerTwoDeathCamInProgress) && playerTwo.gameObject.activeSelf;

            if (player1Exists && player2Exists)
            {
                return Vector3.Lerp(playerOne.transform.position, playerTwo.transform.position, 0.5f);
            }
            else
            {
                if (player1Exists)
                    return playerOne.transform.position;
                else if (player2Exists)
                    return playerTwo.transform.position;
            }
            return Vector3.zero;
        }
    }    

    /// <summary>
    /// Averages speed magnitudes rather than velocity vectors, so two players moving in opposite
    /// directions still give a positive value.
    /// </summary>
    public static float AveragePlayerVelocity
    {
        get
        {
            if (BothPlayersAlive || OnePlayerAliveAndDeathCamInProgress)
            {
                return (playerOne.PlayerRigidBody.velocity.magnitude + playerTwo.PlayerRigidBody.velocity.magnitude) / 2;
            }
            else if (PlayerOneAlive || PlayerOneDeathCamInProgress)
            {
                return playerOne.PlayerRigidBody.velocity.magnitude;
            }
            else if (PlayerTwoAlive || PlayerTwoDeathCamInProgress)
            {
                return playerTwo.PlayerRigidBody.velocity.magnitude;
            }
            else
            {
                return 0;
            }
        }
    }    

    /// <summary>
    /// Considers only living players; on equal health it returns player one, and it returns null
    /// when both are dead.
    /// </summary>
    public static PlayerInformation GetPlayerWithLowestHealth()
    {
        PlayerInformation info = null;
        if (BothPlayersAlive)
        {
            if (playerTwo.Health < playerOne.Health)
            {
                info = playerTwo;
            }
            else
            {
                info = playerOne;
            }
        }
        else if (PlayerOneAlive)
        {
            info = playerOne;
        }
        else if (PlayerTwoAlive)
        {
            info = playerTwo;
        }

        return info;
    }

    /// <summary>
    /// Without a Damageable, the getter reports 1 and the setter does nothing; the setter clamps to
    /// 0..MaxHealth.
    /// </summary>
    public float Health
    {
        get
        {
            Damageable d = GetComponent<Damageable>();
            if (d != null)
                return d.Health;
            else
                return 1;
        }
        set
        {
            Damageable d = GetComponent<Damageable>();
            if (d != null)
                d.Health = Mathf.Clamp(value, 0, MaxHealth);
        }
    }

    public bool Dead
    {
        get
        {
            Damageable d = GetComponent<Damageable>();
            // A missing Damageable counts as dead.
            return (d != null) ? d.isDead() : true;
        }
    }

    /// <summary>
    /// All or nothing: a request larger than the current pressure takes nothing and returns false.
    /// </summary>
    public bool TryToConsumePressure(float pressure)
    {
        if (mPressure >= pressure)
        {
            mPressure -= pressure;
            return true;
        }
        return false;
    }

    public bool HasEnoughPressure(float pressurNeeded)
    {
        if (mPressure >= pressurNeeded)
        {
            return true;
        }
        return false;
    }

    public float Pressure
    {
        get
        {
            return mPressure;
        }
        set
        {
            // Clamped to 0..MaxPressure, so raising capacity only adds usable pressure once the
            // value is set again or refilled.
            mPressure = Mathf.Clamp(value, 0, MaxPressure);
        }
    }

    public float Gold
    {
        get
        {
            return mGold.Value;
        } 
        set
        {
            mGold.Value = value;
        }
    }   

    public void UpdatePlayerColors()
    {
        // Passing true includes inactive children, so hidden parts also get the current player
        // number.
        IPlayerDiff[] playerDiffSystems = gameObject.GetComponentsInChildren<IPlayerDiff>(true);
        for (int i = 0; i < playerDiffSystems.Length; ++i)
        {
            playerDiffSystems[i].SetPlayer(playerNumber);
        }
    }

    public static int getMaxComboMeter()
    {
        return cComboMeterMax;
    }
}
