/*
 * Drains pressure at a fixed interval from the nearest target in range and turns the total into a
 * reward when it dies. Update picks a mode from mFriendly. Unfriendly mode subtracts SuckAmount
 * from the nearest player's Pressure. Friendly mode damages the nearest enemy found through
 * Turret. Each successful suck increments mPressureSucked and spawns a pill aimed from the victim
 * back to this transform. OnEnable resets the counter and timer, so a pooled instance starts
 * fresh, and SpawnSuckerReward converts the counter into dropped pressure collectables near the
 * nearest player.
 */
using UnityEngine;

public class Sucker : IAbstractGun
{
    public GameObject SuckedPressurePillPrefab;
    public Collectable SpawnedPressurePrefab;
    public EnemyTurret Turret;
    public float SuckingInterval = 1f;
    public float SuckAmount = 5f;
    public float SuckingDistance = 22f;

    /// <summary>
    /// Number of pressure, the very sucker has sucked.
    /// </summary>
    int mPressureSucked;

    PlayerInformation mCurrentPlayer;
    /// <summary>
    /// Accumulates frame time; a suck is attempted on the first frame it exceeds SuckingInterval,
    /// and then it restarts at zero.
    /// </summary>
    float mIntervalTimer;
    /// <summary>
    /// Holds only the most recently spawned pill, because each suck overwrites it;
    /// SpawnSuckerReward recycles just that one.
    /// </summary>
    GameObject mCurrentPressurePill;
    /// <summary>
    /// Chooses enemy-draining mode in Update; set by SetFriendly and cleared again on every
    /// OnEnable.
    /// </summary>
    bool mFriendly;
    /// <summary>
    /// Read by ActivateSuckSound; only SuckFromPlayer changes it, so in friendly mode it keeps its
    /// last value.
    /// </summary>
    bool mSuckingActive;
    bool mLastSuckingState;
    AudioSource mSuckingAudioSource;

    /// <summary>
    /// The shooting interface members do nothing here; all behaviour runs from Update.
    /// </summary>
    public override void Shoot(bool shootState)
    {
    }

    public override void StartShooting()
    {
    }

    public override bool ShootingState()
    {
        return false;
    }

    public override void SetShootingState(bool state)
    {
    }

    public override void SetGunOwner(Damageable.DamageType owner, Damageable ownerDamageable)
    {
    }

    void Awake()
    {
        mSuckingAudioSource = GetComponent<AudioSource>();
    }

    void OnEnable()
    {
        // Resets per-life state so an instance reused from a pool reports only what it sucked
        // since being enabled.
        mFriendly = false;
        mPressureSucked = 0;
        mIntervalTimer = 0;
        mCurrentPressurePill = null;
    }
    // Update is called once per frame
    void Update()
    {
        if (mFriendly)
            SuckFromEnemy();
        else
            SuckFromPlayer();
    }

    void SuckFromPlayer()
    {
        // The nearest player is looked up every frame, so the timer carries over when the nearest
        // player changes.
        mCurrentPlayer = PlayerInformation.GetNearestPlayer(transform.position, false);

        if (mCurrentPlayer)
        {
            mIntervalTimer += Time.deltaTime;

            // Range is checked only when the interval elapses: with SuckingInterval 1, the timer
            // resets about every second whether or not the player is within SuckingDistance, and
            // mSuckingActive changes only at those moments.
            if (mIntervalTimer > SuckingInterval)
            {
                mIntervalTimer = 0;
                if (Vector3.Distance(mCurrentPlayer.transform.position, transform.position) < SuckingDistance)
                {
                    mSuckingActive = true;

                    //increase suck counter
                    mPressureSucked++;

                    // This mode has no cap on the counter; 10 sucks at SuckAmount 5 remove 50
                    // pressure and later drop 10 collectables.
                    mCurrentPlayer.Pressure -= SuckAmount;

                    mCurrentPressurePill = SuckedPressurePillPrefab.Spawn(mCurrentPlayer.transform.position);
                    var sucked = mCurrentPressurePill.GetComponent<SuckedPressure>();
                    sucked.Target = this.transform;
                    sucked.Origin = mCurrentPlayer.transform;
                }
                else
                {
                    mSuckingActive = false;
                }
            }
        }
        else
        {
            mSuckingActive = false;
        }
        // Runs every frame, even with no player, so the sound stops as soon as mSuckingActive
        // turns false.
        ActivateSuckSound();
    }

    void ActivateSuckSound()
    {
        // Play and Stop are called only on a change of state, so the clip is not restarted every
        // frame.
        if (mSuckingActive && !mSuckingAudioSource.isPlaying)
            mSuckingAudioSource.Play();
        else if (!mSuckingActive && mSuckingAudioSource.isPlaying)
            mSuckingAudioSource.Stop();
    }

    void SuckFromEnemy()
    {
        // Unlike player mode, the timer advances even when no enemy is found.
        mIntervalTimer += Time.deltaTime;

        var enemy = Turret.GetNearestEnemy();

        if (enemy != null)
        {
            var dmg = enemy.gameObject.GetComponent<Damageable>();

            if (mIntervalTimer > SuckingInterval)
            {
                mIntervalTimer = 0;
                // An enemy without a Damageable still uses up the interval but is not drained.
                if (dmg != null && Vector3.Distance(enemy.position, transform.position) < SuckingDistance)
                {

                    // Caps the count at 20 in this mode, which limits the later reward to 20
                    // collectables.
                    if (mPressureSucked < 20)
                    {
                        //increase suck counter
                        mPressureSucked++;
                    }

                    dmg.Damage(SuckAmount, Damageable.DamageType.unknown, false, true);

                    mCurrentPressurePill = SuckedPressurePillPrefab.Spawn(enemy.position);
                    var sucked = mCurrentPressurePill.GetComponent<SuckedPressure>();
                    sucked.Target = this.transform;
                    sucked.Origin = enemy;
                }
            }
        }
    }

    public void SpawnSuckerReward()
    {
        // The reward is spawned only when a player exists; the current pill is recycled either
        // way.
        var owner = PlayerInformation.GetNearestPlayer(transform.position, false);
        if (owner != null)
        {
            // The achievement receives the raw count that the drop below also uses.
            GenericSingletonBehaviour<AchievementManager>.Instance.OnSuckerKilled(mPressureSucked);

            CollectableDropper dropper = GetComponent<CollectableDropper>();
            // Replaces any configured drop list with one entry whose count is mPressureSucked and
            // factor is SuckAmount; 7 sucks at 5 give 7 pickups with factor 5.
            dropper.collectables = new CollectableDropper.SpawnProperty[1];
            dropper.collectables[0].prefab = SpawnedPressurePrefab;
            dropper.collectables[0].factor = SuckAmount;
            dropper.collectables[0].count = mPressureSucked;
            dropper.HitPos = transform.position;
            dropper.RandomDirections = true;
            dropper.InitVeloFactor = 12;
            dropper.SpawnCollectables(owner.transform);
        }

        if (mCurrentPressurePill != null)
            mCurrentPressurePill.Recycle();
    }

    public override void SetFriendly(bool friendly, Damageable.DamageType GunOwner = Damageable.DamageType.unknown)
    {
        // Switches mode only; the owner argument is not used.
        mFriendly = friendly;
    }
}
