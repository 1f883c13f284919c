/*
 * Drives a boss that chases the players along z, fires phase-specific attacks and spawns helper
 * enemies. Each frame Update samples SpeedOverSignedDistance at the signed z distance to the
 * players plus mOffsetZ and mAdditionalOffset, then moves along -z by the result. The coroutines
 * change those offsets, so they steer the chase without touching the position directly.
 * ExecutePhase runs the attack for mCurrentPhase; TakeDamage moves the phase at health thirds, and
 * DamageBelt moves it past 2 when the shield belt breaks. An explosive hit in phases 0 and 1 stuns
 * the boss, and StunnedRoutine then restarts ExecutePhase on another rail or at the center. Die
 * stops everything and plays the explosions and the ending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class WellnesstrainMetalcount : MonoBehaviour
{
    /// <summary>
    /// Base offsets for the speed curve: StunnedRoutine lerps to the fall-behind or move-ahead
    /// value, and SwitchToCenter sets the phase-3 value.
    /// </summary>
    const float cDefaultOffsetZ = 15f;
    const float cFallBehindOffsetZ = -20f;
    const float cMoveAheadOffsetZ = 200f;
    const float cPhase3OffsetZ = 32f;

    /// <summary>
    /// Assigned in Awake, so any later Awake of another instance overwrites it.
    /// </summary>
    public static WellnesstrainMetalcount instance;

    [Header("Animations")]
    public AnimationCurve SpeedOverSignedDistance;
    public float StunnedTime;
    public float FallBehindTime;
    public float SpawnDelayTime = 10f;
    public float Speed
    {
        get { return mSpeed; }
    }
    public float LeftRailX;
    public float RightRailX;
    public Damageable DamageableBody;
    public FlashEffect FlashBody;

    [Header("Shield Belt")]
    public Transform Belt;
    public FlashEffect BeltFlash;
    public ParticleSystem BeltParticles;
    public ParticleSystem BeltDestroyParticles;
    public float BeltSpinningSpeed;
    public MeshRenderer IntactShield;
    public MeshRenderer DamagedShield;

    [Header("Guns Settings")]
    public VehicleGun Phase1Gun_L;
    public ParticleSystem Phase1GunParticles_L;
    public VehicleGun Phase1Gun_R;
    public ParticleSystem Phase1GunParticles_R;
    public VehicleGun Phase2Gun_L;
    public ParticleSystem Phase2GunParticles_L;
    public VehicleGun Phase2Gun_R;
    public ParticleSystem Phase2GunParticles_R;
    public VehicleGun BombDropper;
    public float[] BombDropperVelocities;
    public VehicleGun BulletGun;

    [Header("Shooting Patterns")]
    public QuencherStreamPatterns[] StreamPatterns;
    public BulletPattern[] BulletShootPatterns;

    [Header("Health Settings")]
    public float MaxHealth_Easy;
    public float MaxHealth_Medium;
    public float MaxHealth_Hard;
    /// <summary>
    /// mMaxHealth is the starting health chosen by difficulty; the two phase thresholds are two
    /// thirds and one third of it, e.g. 900 gives 600 and 300.
    /// </summary>
    float mMaxHealth;
    float mPhaseHealth_1;
    float mPhaseHealth_2;
    float mHealth;
    bool mDead;
    public Animator MetalcountAnimator;

    [Header("Stomping Final Phase")]
    public GameObject StompEffectPrefab;
    public Transform StompPosition;

    [Header("Death Explosion")]
    public GameObject ExplosionPrefab;
    public Transform[] ExplosionPosions;
    public GameObject EndCutscene;
    public Shredder ShredderVehicle;

    [Header("Enemy Spawning")]
    public GameObject HornetPrefab;
    public GameObject SpatankPrefab;
    public float ScreenRelSpawnFrontBack;
    GameObject mCurrentSpatank;
    GameObject mCurrentHornet_L;
    GameObject mCurrentHornet_R;
    /// <summary>
    /// True while an Invoke of SpawnEnemies is pending, which keeps CheckEnemySpawnState from
    /// queueing a second one.
    /// </summary>
    bool mSpawnInvokeFlag;

    /// <summary>
    /// Boss z minus target z; positive when the boss has higher z than the players' average point.
    /// </summary>
    float mDeltaZ;
    float mOffsetZ;
    /// <summary>
    /// Short-term nudge set by the attack coroutines and Die, added on top of mOffsetZ.
    /// </summary>
    float mAdditionalOffset;
    float mSpeed;
    bool mOnLeftRail;
    bool mStunned;
    Vector3 mTargetPos;

    /// <summary>
    /// 0 and 1 are rail phases, 2 is entered when health drops below one third, and 3 follows the
    /// belt breaking.
    /// </summary>
    int mCurrentPhase;
    int mPreviousPhase;
    BossBarGUI mBossBar;
    /// <summary>
    /// Hits the shield belt takes before it breaks; DamageBelt counts it down.
    /// </summary>
    int mBeltHealth = 5;

    [Header("Audio Settings")]
    public AudioClip[] StunnedAudioClips;
    public AudioSource StunnedSounds;
    public AudioClip[] ShieldDamageAudioClips;
    public AudioSource ShieldDamageSound;
    public AudioClip[] ShieldDestroyedAudioClips;
    public AudioSource ShieldDestroyedSound;
    public AudioClip[] BombsDropAudioClips;
    public AudioSource BombsDropSound;

    [Header("Last Phase Collider")]
    public GameObject Phase3Collider;

    /// <summary>
    /// Lets Update call StopAllCoroutines only once after both players are dead.
    /// </summary>
    bool stoppedAllCoroutines;
    /// <summary>
    /// While true, OnTriggerEnter ignores explosives; set at the start of every ExecutePhase and
    /// cleared after 1.5 s only in rail phases.
    /// </summary>
    bool mBarrelProtection;

    #region Unity Callbacks
    /// <summary>
    /// Starts the attack for the current phase and schedules the first enemy wave; the flag marks
    /// that wave as pending.
    /// </summary>
    void OnEnable()
    {
        mOffsetZ = cDefaultOffsetZ;
        mOnLeftRail = true;
        StartCoroutine(ExecutePhase(mCurrentPhase));
        Invoke("SpawnEnemies", SpawnDelayTime);
        mSpawnInvokeFlag = true;
    }

    void Awake()
    {
        instance = this;

        // Reset to false when phase 2 starts and set back to true in OnDisable.
        WellnesstrainBarrelHolderSwitch.SpawnBarrelHolders = true;
    }

    void Start()
    {
        // Any setting other than easy and normal uses the hard value.
        switch (LevelInfo.Instance.Difficulty)
        {
            case LevelInfo.DifficultySetting.easy:
                mHealth = MaxHealth_Easy;
                break;
            case LevelInfo.DifficultySetting.normal:
                mHealth = MaxHealth_Medium;
                break;
            default:
                mHealth = MaxHealth_Hard;
                break;
        }

        mMaxHealth = mHealth;
        // Thresholds are fixed here from the starting health, so TakeDamage compares against
        // constant values.
        mPhaseHealth_1 = 2f * mHealth / 3f;
        mPhaseHealth_2 = mHealth / 3f;
        mBossBar = BossBarGUI.instance;
        mBossBar.EnableHud();
    }

    void Update()
    {
        if (PlayerInformation.BothPlayersDead)
        {
            if (!stoppedAllCoroutines)
            {
                StopAllCoroutines();
                stoppedAllCoroutines = true;
            }
            return;
        }

        // Target is the horizontal middle of the sector map at the players' average front/back
        // position.
        mTargetPos = Sectormap.instance.SectormapToWorld(new Vector2(0.5f, PlayerInformation.AveragePlayerFrontBack));

        mDeltaZ = transform.position.z - mTargetPos.z;
        // E.g. boss at z 110, target at z 100, default offset 15 and no extra offset: the curve is
        // sampled at 25, and a positive result moves the boss toward lower z.
        mSpeed = SpeedOverSignedDistance.Evaluate(mDeltaZ + mOffsetZ + mAdditionalOffset);
        transform.position += -Vector3.forward * mSpeed * Time.deltaTime;

        UpdateBeltMovement();
        UpdateAiming();
    }

    void OnTriggerEnter(Collider other)
    {
        // Explosives have no effect from phase 2 on or during the barrel-protection window.
        if (mCurrentPhase >= 2 || mBarrelProtection == true)
        {
            return;
        }

        Explosive explosive = other.gameObject.GetComponent<Explosive>();
        if (explosive != null && !mStunned)
        {
            explosive.Explode();

            // mStunned blocks further stuns until StunnedRoutine clears it; StopAllCoroutines ends
            // the running phase attack and any offset lerp before the stun sequence starts.
            mStunned = true;
            StopAllCoroutines();
            StopAllGuns();
            StartCoroutine(StunnedRoutine());
        }
    }

    /// <summary>
    /// Silences only the four rail guns; the bomb dropper and bullet gun are handled by their own
    /// routines.
    /// </summary>
    void StopAllGuns()
    {
        Phase1Gun_L.Shoot(false);
        Phase1Gun_R.Shoot(false);
        Phase2Gun_L.Shoot(false);
        Phase2Gun_R.Shoot(false);
    }
    #endregion

    /// <summary>
    /// Sequence: flash, sound and stun animation; after 0.8 s the body can be damaged for
    /// StunnedTime seconds; the offset then lerps over about one second (to -20 in rail phases, 200
    /// otherwise). After FallBehindTime the body is invincible again, and the boss moves to the
    /// other rail or to the center, which restarts ExecutePhase.
    /// </summary>
    IEnumerator StunnedRoutine()
    {
        FlashBody.FlashUp(2f);
        StunnedSounds.clip = StunnedAudioClips[UnityEngine.Random.Range(0, StunnedAudioClips.Length)];
        StunnedSounds.Play();
        // Clears any pending turn triggers so they do not play after the stun animation.
        MetalcountAnimator.ResetTrigger("turn_right");
        MetalcountAnimator.ResetTrigger("turn_left");
        MetalcountAnimator.SetTrigger("stunned");

        yield return new WaitForSeconds(0.8f);
        DamageableBody.SetInvincible(false);

        yield return new WaitForSeconds(StunnedTime);

        if (mCurrentPhase < 2)
            LerpOffsetOverTime(mOffsetZ, cFallBehindOffsetZ);
        else
            LerpOffsetOverTime(mOffsetZ, cMoveAheadOffsetZ);

        yield return new WaitForSeconds(FallBehindTime);

        DamageableBody.SetInvincible(true);

        mStunned = false;

        if (mCurrentPhase < 2)
        {
            if (mOnLeftRail)
            {
                SwitchToRightRail();
            }
            else
            {
                SwitchToLeftRail();
            }
        }
        else
        {
            SwitchToCenter();
        }

        if (mCurrentPhase < 2)
        {
            // Snaps back to the default offset only in rail phases; at the center SwitchToCenter
            // has already set the phase-3 offset.
            mOffsetZ = cDefaultOffsetZ;
        }
    }

    IEnumerator ExecutePhase(int phase)
    {
        // Raised for every phase; only the rail branch lowers it again.
        mBarrelProtection = true;

        if (phase < 2)
        {
            yield return new WaitForSeconds(1.5f);

            mBarrelProtection = false;

            // Each loop is one volley: turn toward the other side, wait 1 s, stream for the
            // pattern's duration, then pause 3 s.
            while (!mStunned)
            {
                // The gun on the side facing away from the current rail is used: the right gun on
                // the left rail. Phase 0 uses the Phase1 guns and any other phase the Phase2 guns.
                // mCurrentPhase is read on every volley, so a phase change from damage switches
                // guns on the next one.
                VehicleGun currentGun = mCurrentPhase == 0
                    ? mOnLeftRail
                    ? Phase1Gun_R
                    : Phase1Gun_L
                    : mOnLeftRail
                    ? Phase2Gun_R
                    : Phase2Gun_L
                    ;

                QuencherStreamPatterns pattern = StreamPatterns[Random.Range(0, StreamPatterns.Length)];

                if (mOnLeftRail)
                {
                    MetalcountAnimator.SetTrigger("turn_right");
                }
                else
                {
                    MetalcountAnimator.SetTrigger("turn_left");
                }

                yield return new WaitForSeconds(1f);

                float elapsedTime = 0f;
                currentGun.Shoot(true);
                while (elapsedTime < pattern.duration)
                {
                    float xOffset = pattern.XOffsetOverTime.Evaluate(elapsedTime);
                    // Lateral velocity follows the pattern curve over elapsed time, with its sign
                    // flipped on the left rail so the sweep mirrors between rails; z is set to
                    // -mSpeed, the boss's own motion along z.
                    currentGun.NoOwnerRigidbodyVelocity = new Vector3(mOnLeftRail
                        ? -xOffset
                        : xOffset,
                        currentGun.NoOwnerRigidbodyVelocity.y,
                        -mSpeed
                    );

                    elapsedTime += Time.deltaTime;
                    yield return null;
                }
                currentGun.Shoot(false);
                MetalcountAnimator.SetTrigger("stop_shooting");

                yield return new WaitForSeconds(3f);
            }
        }
        else if (mCurrentPhase == 2)
        {
            // Turns barrel holder spawning off; OnDisable turns it back on.
            WellnesstrainBarrelHolderSwitch.SpawnBarrelHolders = false;
            yield return new WaitForSeconds(3f);

            // Repeats three bomb runs and then a bullet volley until the phase changes; DamageBelt
            // stops this coroutine when the belt breaks.
            while (mCurrentPhase == 2)
            {
                for (int i = 0; i < 3; i++)
                {
                    // The offset is 0 while bombs drop and -2 for the second after, which lowers
                    // the sampled curve value for that time.
                    mAdditionalOffset = 0;

                    MetalcountAnimator.SetTrigger("shoot");
                    yield return new WaitForSeconds(0.3f);
                    BombsDropSound.clip = BombsDropAudioClips[Random.Range(0, BombsDropAudioClips.Length)];
                    BombsDropSound.Play();

                    yield return new WaitForSeconds(0.05f);

                    // Each run picks one lateral bomb velocity at random from
                    // BombDropperVelocities.
                    BombDropper.NoBulletProjectileVelocity = new Vector3
                        (BombDropperVelocities[Random.Range(0, BombDropperVelocities.Length)]
                        , 0f
                        , 0f);
                    BombDropper.Shoot(true);

                    yield return new WaitForSeconds(0.5f);
                    BombDropper.Shoot(false);
                    yield return new WaitForSeconds(1f);

                    mAdditionalOffset = -2;
                    yield return new WaitForSeconds(1f);
                }

                yield return StartCoroutine(ShootBullets());
            }
        }
        else
        {
            // Loop: wait 0.5 s, set the offset to -15 for 1 s, trigger the stomp, reset the offset
            // after 0.5 s, then fire a bullet volley. It ends once mDead is set; Die also stops
            // all coroutines.
            while (mCurrentPhase > 2 && !mDead)
            {
                yield return new WaitForSeconds(0.5f);
                mAdditionalOffset = -15f;
                yield return new WaitForSeconds(1f);
                MetalcountAnimator.SetTrigger("stomp");
                yield return new WaitForSeconds(0.5f);
                mAdditionalOffset = 0f;
                yield return StartCoroutine(ShootBullets());
            }
        }
    }

    /// <summary>
    /// Picks one pattern and fires a salvo for each of its angles in order. A pattern with three
    /// angles takes 1 + 3 × (ShootPeriod + 0.8) + 2 seconds.
    /// </summary>
    IEnumerator ShootBullets()
    {
        yield return new WaitForSeconds(1f);
        BulletPattern pattern = BulletShootPatterns[Random.Range(0, BulletShootPatterns.Length)];
        foreach (float angle in pattern.angles)
        {
            yield return new WaitForSeconds(BulletGun.ShootPeriod);
            yield return StartCoroutine(ShootSalve(angle));
        }
        yield return new WaitForSeconds(2f);
    }

    IEnumerator ShootSalve(float angle)
    {
        // Fixed pitch of 345 degrees with the yaw set to the pattern angle; the barf animation is
        // triggered 0.1 s before the gun fires for 0.2 s.
        BulletGun.transform.localRotation = Quaternion.Euler(345f, angle, 0f);
        MetalcountAnimator.SetTrigger("barf");
        yield return new WaitForSeconds(0.1f);
        BulletGun.Shoot(true);
        yield return new WaitForSeconds(0.2f);
        BulletGun.Shoot(false);
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Restarts the phase attack and moves only x, so height and z progress are kept.
    /// </summary>
    void SwitchToLeftRail()
    {
        StartCoroutine(ExecutePhase(mCurrentPhase));
        transform.position = new Vector3(LeftRailX, transform.position.y, transform.position.z);
        mOnLeftRail = true;
    }

    void SwitchToRightRail()
    {
        StartCoroutine(ExecutePhase(mCurrentPhase));
        transform.position = new Vector3(RightRailX, transform.position.y, transform.position.z);
        mOnLeftRail = false;
    }

    /// <summary>
    /// Moves the boss to x 0, 50 units below the target on z, sets the phase-3 base offset, and
    /// removes the helper enemies on the track.
    /// </summary>
    void SwitchToCenter()
    {
        StartCoroutine(ExecutePhase(mCurrentPhase));
        transform.position = new Vector3(0, transform.position.y, mTargetPos.z - 50);
        mOffsetZ = cPhase3OffsetZ;
        DestroyEnemiesOnTrack();
    }

    /// <summary>
    /// Spins the belt while stunned; otherwise it faces the target on the horizontal plane, using
    /// its own height for y so it does not tilt.
    /// </summary>
    void UpdateBeltMovement()
    {
        if (mStunned)
        {
            Belt.transform.Rotate(Vector3.up, Time.deltaTime * BeltSpinningSpeed);
        }
        else
        {
            Belt.LookAt
                (new Vector3(mTargetPos.x, Belt.transform.position.y, mTargetPos.z)
                , Vector3.up);
        }
    }

    /// <summary>
    /// Runs every frame, so each gun's projectiles get z velocity -mSpeed even between volleys.
    /// Particle start speed is 14 shifted by the gun's x velocity, added on the left and subtracted
    /// on the right, e.g. left x -3 gives 11. The bomb dropper keeps 94% of -mSpeed, and the bullet
    /// gun's x and y are zeroed.
    /// </summary>
    void UpdateAiming()
    {
        Phase1Gun_L.NoOwnerRigidbodyVelocity = new Vector3(Phase1Gun_L.NoOwnerRigidbodyVelocity.x, Phase1Gun_L.NoOwnerRigidbodyVelocity.y, -mSpeed);
        Phase1GunParticles_L.startSpeed = 14f + Phase1Gun_L.NoOwnerRigidbodyVelocity.x;

        Phase1Gun_R.NoOwnerRigidbodyVelocity = new Vector3(Phase1Gun_R.NoOwnerRigidbodyVelocity.x, Phase1Gun_R.NoOwnerRigidbodyVelocity.y, -mSpeed);
        Phase1GunParticles_R.startSpeed = 14f - Phase1Gun_R.NoOwnerRigidbodyVelocity.x;

        Phase2Gun_L.NoOwnerRigidbodyVelocity = new Vector3(Phase2Gun_L.NoOwnerRigidbodyVelocity.x, Phase2Gun_L.NoOwnerRigidbodyVelocity.y, -mSpeed);
        Phase2GunParticles_L.startSpeed = 14f + Phase2Gun_L.NoOwnerRigidbodyVelocity.x;

        Phase2Gun_R.NoOwnerRigidbodyVelocity = new Vector3(Phase2Gun_R.NoOwnerRigidbodyVelocity.x, Phase2Gun_R.NoOwnerRigidbodyVelocity.y, -mSpeed);
        Phase2GunParticles_R.startSpeed = 14f - Phase2Gun_R.NoOwnerRigidbodyVelocity.x;

        BombDropper.NoOwnerRigidbodyVelocity = new Vector3(BombDropper.NoOwnerRigidbodyVelocity.x, BombDropper.NoOwnerRigidbodyVelocity.y, (-mSpeed + mSpeed * 0.06f));

        BulletGun.NoOwnerRigidbodyVelocity = new Vector3(0, 0, -mSpeed);
    }

    /// <summary>
    /// Bands by remaining health: above two thirds nothing changes; between the thresholds the
    /// phase becomes 1; below one third a rail-phase boss moves to phase 2. Coins drop only when
    /// the phase value actually changes. Die is reached only in the lowest band. E.g. with
    /// thresholds 600 and 300, health 650 hit for 100 falls to 550 and enters phase 1.
    /// </summary>
    public void TakeDamage(float damage)
    {
        if (PlayerInformation.BothPlayersDead) return;

        mHealth -= damage;

        if (mHealth < mPhaseHealth_1)
        {
            if (mHealth < mPhaseHealth_2)
            {
                if (mCurrentPhase < 2)
                {
                    // Disables this object's collider, so OnTriggerEnter no longer runs for it;
                    // Phase3Collider is enabled in its place.
                    Collider collider = GetComponent<Collider>();
                    if (collider != null)
                    {
                        collider.enabled = false;
                    }

                    mPreviousPhase = mCurrentPhase;
                    mCurrentPhase = 2;

                    if (mPreviousPhase != mCurrentPhase)
                    {
                        if (mCurrentPhase == 2)
                        {
                            Phase3Collider.SetActive(true);
                        }

                        SpawnCoins();
                    }

                    // The body goes invincible on entering phase 2; it becomes damageable again
                    // only when the belt breaks in DamageBelt.
                    DamageableBody.SetInvincible(true);
                }

                if (mHealth <= 0)
                {
                    Die();
                }
            }
            else
            {
                mPreviousPhase = mCurrentPhase;
                mCurrentPhase = 1;

                if (mPreviousPhase != mCurrentPhase)
                {
                    SpawnCoins();
                }
            }
        }

        // Runs after every hit, e.g. 550 of 900 shows about 61%.
        mBossBar.SetBossHealthPercentage(mHealth / mMaxHealth);
    }

    /// <summary>
    /// Each hit plays effects, takes one belt point and deals 70 to health through TakeDamage.
    /// Starting from 5, the second hit swaps to the damaged shield and drops coins, and the fifth
    /// breaks the belt. The break makes the body damageable at half damage factor, stops all
    /// coroutines, raises the phase and restarts ExecutePhase. A break during phase 2 leads to
    /// phase 3, after which calls return at the top.
    /// </summary>
    public void DamageBelt()
    {
        if (mCurrentPhase > 2)
        {
            return;
        }

        BeltParticles.Play();

        // Flashes only while the belt object is active; it is deactivated when the belt breaks.
        if (BeltFlash.gameObject.activeSelf)
        {
            BeltFlash.FlashUp(0.5f);
        }

        ShieldDamageSound.clip = ShieldDamageAudioClips[Random.Range(0, ShieldDamageAudioClips.Length)];
        ShieldDamageSound.Play();

        mBeltHealth--;
        TakeDamage(70f);

        if (mBeltHealth <= 3)
        {
            IntactShield.enabled = false;
            DamagedShield.enabled = true;

            if (mBeltHealth == 3)
            {
                SpawnCoins();
            }
        }

        if (mBeltHealth <= 0)
        {
            BeltDestroyParticles.Play();
            BeltFlash.gameObject.SetActive(false);
            DamageableBody.SetInvincible(false);
            DamageableBody.DamageFactor = 0.5f;
            StopAllCoroutines();
            BombDropper.Shoot(false);
            mAdditionalOffset = -10;
            mCurrentPhase++;
            StartCoroutine(ExecutePhase(mCurrentPhase));

            ShieldDestroyedSound.clip = ShieldDestroyedAudioClips[Random.Range(0, ShieldDestroyedAudioClips.Length)];
            ShieldDestroyedSound.Play();

            SpawnCoins();
            Phase3Collider.SetActive(false);
        }
    }

    /// <summary>
    /// Spawns the stomp effect at StompPosition using the Spawn method called on the prefab.
    /// </summary>
    public void Stomp()
    {
        StompEffectPrefab.Spawn(StompPosition.position);
    }

    void Die()
    {
        // Guards against repeated hits below zero running the death sequence again.
        if (mDead)
        {
            return;
        }

        LevelInfo.Instance.LevelFinished = true;

        SpawnCoins();
        MetalcountAnimator.SetTrigger("die");
        DamageableBody.SetInvincible(true);
        StopAllCoroutines();

        mDead = true;

        // A positive extra offset shifts the speed-curve sample while the explosions play.
        mAdditionalOffset = 12f;
        ShredderVehicle.BackOff();

        StartCoroutine(Explode_CR());

        // Each player present with a Damageable is made invincible, so the players cannot die
        // during the ending.
        if (PlayerInformation.playerOne != null)
        {
            Damageable playerDamageable = PlayerInformation.playerOne.gameObject.GetComponent<Damageable>();
            if (playerDamageable != null)
            {
                playerDamageable.SetInvincible(true);
            }
        }

        if (PlayerInformation.playerTwo != null)
        {
            Damageable playerDamageable = PlayerInformation.playerTwo.gameObject.GetComponent<Damageable>();
            if (playerDamageable != null)
            {
                playerDamageable.SetInvincible(true);
            }
        }
    }

    /// <summary>
    /// One explosion at each position, 0.3 to 0.5 s apart, then after 1.5 s the game and score UI,
    /// combo meter and boss bar are hidden and the end cutscene starts.
    /// </summary>
    IEnumerator Explode_CR()
    {
        foreach (Transform pos in ExplosionPosions)
        {
            ExplosionPrefab.Spawn(pos.position);
            yield return new WaitForSeconds(Random.Range(0.3f, 0.5f));
        }

        yield return new WaitForSeconds(1.5f);

        GameConsole.instance.ShowPlayerGameUI(false);
        GameConsole.instance.ShowScoreUI(false);
        ComboMeterGUI.instance.Reset();
        mBossBar.DisableHud();
        EndCutscene.SetActive(true);
    }

    void LerpOffsetOverTime(float from, float to, float speed = 1f)
    {
        StartCoroutine(LerpOffsetOverTime_CR(from, to, speed));
    }

    /// <summary>
    /// t grows by deltaTime × speed, so speed 1 takes about one second. E.g. from 15 to -20, half a
    /// second in the offset is about -2.5. Lerp clamps t at 1, which ends the loop, and the last
    /// line snaps to the exact target, including when both values are equal.
    /// </summary>
    IEnumerator LerpOffsetOverTime_CR(float fromValue, float toValue, float speed)
    {
        mOffsetZ = fromValue;
        float t = 0f;

        if (fromValue > toValue)
        {
            while (mOffsetZ > toValue)
            {
                mOffsetZ = Mathf.Lerp(fromValue, toValue, t);
                t += Time.deltaTime * speed;
                yield return null;
            }
        }
        else if (fromValue < toValue)
        {
            while (mOffsetZ < toValue)
            {
                mOffsetZ = Mathf.Lerp(fromValue, toValue, t);
                t += Time.deltaTime * speed;
                yield return null;
            }
        }

        mOffsetZ = toValue;
    }

    /// <summary>
    /// Queues one delayed wave when the current phase's enemies are gone and none is pending: both
    /// hornets in phase 0, the spa tank in phase 1.
    /// </summary>
    void CheckEnemySpawnState()
    {
        if (mCurrentPhase == 0 && mCurrentHornet_L == null && mCurrentHornet_R == null && mSpawnInvokeFlag == false)
        {
            mSpawnInvokeFlag = true;
            Invoke("SpawnEnemies", SpawnDelayTime);
        }
        else if (mCurrentPhase == 1 && mCurrentSpatank == null && mSpawnInvokeFlag == false)
        {
            mSpawnInvokeFlag = true;
            Invoke("SpawnEnemies", SpawnDelayTime);
        }
    }

    /// <summary>
    /// Clears the pending flag first; phases above 1 spawn nothing.
    /// </summary>
    void SpawnEnemies()
    {
        mSpawnInvokeFlag = false;

        if (mCurrentPhase == 0)
        {
            SpawnHornets();
        }
        else if (mCurrentPhase == 1)
        {
            SpawnSpaTank();
        }
    }

    void SpawnSpaTank()
    {
        // ScreenRelSpawnFrontBack is turned into an absolute sector map position; the tank spawns
        // at the horizontal middle, turned 180 degrees.
        float absoluteFrontBack = Sectormap.instance.GetAbsoluteFrontBack(ScreenRelSpawnFrontBack);
        Vector3 sectorMapLoc = new Vector3(0.5f, absoluteFrontBack);
        Vector3 spawnLocation = Sectormap.instance.SectormapToWorld(sectorMapLoc);

        mCurrentSpatank = SpatankPrefab.Spawn(spawnLocation, Quaternion.Euler(0, 180, 0));
        Damageable spatank = mCurrentSpatank.GetComponent<Damageable>();
        if (spatank != null)
        {
            // The death listener clears the reference and schedules the next wave.
            spatank.mOnDeath.AddListener(OnSpaTankDestroyed);
        }
    }

    void SpawnHornets()
    {
        float absoluteFrontBack = Sectormap.instance.GetAbsoluteFrontBack(ScreenRelSpawnFrontBack);

        // The two hornets spawn side by side at 0.4 and 0.6 across the sector map.
        Vector3 sectorMapLoc_L = new Vector3(0.4f, absoluteFrontBack);
        Vector3 sectorMapLoc_R = new Vector3(0.6f, absoluteFrontBack);
        Vector3 spawnLocation_L = Sectormap.instance.SectormapToWorld(sectorMapLoc_L);
        Vector3 spawnLocation_R = Sectormap.instance.SectormapToWorld(sectorMapLoc_R);

        mCurrentHornet_L = HornetPrefab.Spawn(spawnLocation_L, Quaternion.Euler(0, 180, 0));
        Damageable hornet_L = mCurrentHornet_L.GetComponent<Damageable>();
        if (hornet_L)
        {
            hornet_L.mOnDeath.AddListener(OnHornetDestroyed_L);
        }

        mCurrentHornet_R = HornetPrefab.Spawn(spawnLocation_R, Quaternion.Euler(0, 180, 0));
        Damageable hornet_R = mCurrentHornet_R.GetComponent<Damageable>();
        if (hornet_R)
        {
            hornet_R.mOnDeath.AddListener(OnHornetDestroyed_R);
        }
    }

    void OnSpaTankDestroyed()
    {
        Damageable spatank = mCurrentSpatank.GetComponent<Damageable>();
        if (spatank != null)
        {
            spatank.mOnDeath.RemoveListener(OnSpaTankDestroyed);
        }
        mCurrentSpatank = null;

        // Schedules the next tank after SpawnDelayTime and marks it pending.
        Invoke("SpawnEnemies", SpawnDelayTime);
        mSpawnInvokeFlag = true;
    }

    void OnHornetDestroyed_L()
    {
        Damageable hornet_L = mCurrentHornet_L.GetComponent<Damageable>();
        if (hornet_L != null)
        {
            hornet_L.mOnDeath.RemoveListener(OnHornetDestroyed_L);
        }
        mCurrentHornet_L = null;

        // A new pair is scheduled only when both hornets are gone, whichever dies last.
        if (mCurrentHornet_R == null)
        {
            Invoke("SpawnEnemies", SpawnDelayTime);
            mSpawnInvokeFlag = true;
        }
    }

    void OnHornetDestroyed_R()
    {
        Damageable hornet_R = mCurrentHornet_R.GetComponent<Damageable>();
        if (hornet_R != null)
        {
            hornet_R.mOnDeath.RemoveListener(OnHornetDestroyed_R);
        }
        mCurrentHornet_R = null;

        if (mCurrentHornet_L == null)
        {
            Invoke("SpawnEnemies", SpawnDelayTime);
            mSpawnInvokeFlag = true;
        }
    }

    /// <summary>
    /// Listeners are removed before DieSimple, so these forced deaths do not schedule new waves.
    /// </summary>
    void DestroyEnemiesOnTrack()
    {
        if (mCurrentHornet_L != null)
        {
            Damageable hornet_L = mCurrentHornet_L.GetComponent<Damageable>();
            hornet_L.mOnDeath.RemoveListener(OnHornetDestroyed_L);
            hornet_L.DieSimple();
            mCurrentHornet_L = null;
        }

        if (mCurrentHornet_R != null)
        {
            Damageable hornet_R = mCurrentHornet_R.GetComponent<Damageable>();
            hornet_R.mOnDeath.RemoveListener(OnHornetDestroyed_R);
            hornet_R.DieSimple();
            mCurrentHornet_R = null;
        }

        if (mCurrentSpatank != null)
        {
            Damageable spatank = mCurrentSpatank.GetComponent<Damageable>();
            spatank.mOnDeath.RemoveListener(OnSpaTankDestroyed);
            spatank.DieSimple();
            mCurrentSpatank = null;
        }
    }

    /// <summary>
    /// Drops collectables toward the nearest player; nothing happens without a dropper component or
    /// a player.
    /// </summary>
    void SpawnCoins()
    {
        CollectableDropper coinDropper = GetComponent<CollectableDropper>();

        PlayerInformation player = PlayerInformation.GetNearestPlayer(transform.position, true);
        if (player != null && coinDropper != null)
        {
            coinDropper.SpawnCollectables(player.transform);
        }
    }

    void OnDisable()
    {
        WellnesstrainBarrelHolderSwitch.SpawnBarrelHolders = true;
    }

    #region Struct Declarations
    /// <summary>
    /// duration is in seconds; XOffsetOverTime is sampled at elapsed seconds and gives the stream's
    /// lateral velocity.
    /// </summary>
    [System.Serializable]
    public struct QuencherStreamPatterns
    {
        public float duration;
        public AnimationCurve XOffsetOverTime;
    }

    [System.Serializable]
    public struct BulletPattern
    {
        /// <summary>
        /// Yaw angles fired one salvo each, in array order.
        /// </summary>
        public float[] angles;
    }
    #endregion
}
