/*
 * Fires fans of Missle objects while shooting is held. Shoot starts ShootCoroutine, which waits
 * for pressure from PlayerInformation when there is one, calls ProduceBullet and then waits out
 * the reload before looping. ProduceBullet spreads the shots across a fan, and CreateMissle spawns
 * each one with its owner, launcher, target and sideways sector offset. mShootLock keeps a single
 * loop running, and the Set* power-up methods change the prefab, period, pressure cost or spread
 * that the loop uses.
 */
using UnityEngine;
using System.Collections;

public class MissleLauncher : IAbstractGun {

    public GameObject MisslePrefab;
    public GameObject MisslePrefab_DD;
    public GameObject MisslePrefab_ST;
    public int MisslePerShot = 1;
    public float ShootPeriod;
    public float ConsumePressure = 20;
    public float FanAngle;
    public LayerMask TargetLayers;
    public Animator GunAnimator;
    public string GunAnimationTrigger;
    public float ParallelOffsetFactor = 1;

    [HideInInspector]
    public bool Shooting;

    /// <summary>
    /// Rapid fire halves this, which lowers the pressure each volley costs.
    /// </summary>
    private float consumePressureFactor = 1;

    private bool mShootLock;

    [HideInInspector]
    public Vector3 TargetPosition;

    [HideInInspector]
    public Damageable OwnerDamagable;

    public AudioClip ShootingSound;
    public AudioClip ShootingSoundDD;

    private AudioSource mAudio;

    private GameObject mCurrentMissle;

    private bool mSplitMode;

    private Animator mMissiles;

    public Damageable.DamageType GunOwner;

    public Vector3 BulletOffset;

    private PlayerInformation mInfo;
    public Transform MissleTarget;  // transform of target (AI missiles)
    public PlayerTurret Turret;     // Player turret (Player missiles)

    /// <summary>
    /// StopAllCoroutines skips the coroutine's own lock release, so the lock is cleared here to let
    /// shooting start again after re-enabling.
    /// </summary>
    void OnDisable() {
        this.StopAllCoroutines();
        mShootLock = false;
        this.Shooting = false;
        if (Turret == null) {
            Turret = GetComponentInParent<PlayerTurret>();
        }
        if (Turret != null) {
            Turret.DontTransformTurret = false;
        }
    }

    void Awake() {
        mCurrentMissle = MisslePrefab;
        mAudio = GetComponent<AudioSource>();
        mMissiles = GetComponent<Animator>();
    }

    void Start() {
        mInfo = GetComponentInParent<PlayerInformation>();
        Turret = GetComponentInParent<PlayerTurret>();
    }

    /// <summary>
    /// A press while a loop still holds the lock only sets Shooting, and the running loop carries
    /// on.
    /// </summary>
    public override void Shoot(bool shoot) {
        if (shoot && !this.Shooting) {
            this.Shooting = true;
            if (!mShootLock) {
                StartCoroutine(ShootCoroutine());
            }
        }
        else if (!shoot) {
            this.Shooting = false;
        }
    }


    public override void StartShooting() {
        StartCoroutine(ShootCoroutine());
    }

    public override bool ShootingState() {
        return this.Shooting;
    }

    public override void SetShootingState(bool state)
    {
        this.Shooting = state;
    }

    public override void SetGunOwner(Damageable.DamageType owner, Damageable ownerDamageable) {
        GunOwner = owner;
        OwnerDamagable = ownerDamageable;
    }

    void ProduceBullet() {
        // Split fire triples the count and widens the fan to at least 45 degrees. For example, one
        // missile per shot with FanAngle 30 gives three missiles at -30, 0 and 30 degrees.
        var shotCount = mSplitMode ? MisslePerShot * 3 : MisslePerShot;
        var bulletAngle = mSplitMode ? Mathf.Max(FanAngle * 2, 45) : FanAngle;
        var currentAngle = -0.5f * bulletAngle;
        float angleIncrement = shotCount > 1 ? bulletAngle / (shotCount - 1) : 0;
        for (int i = 0; i < shotCount; ++i) {
            this.CreateMissle(currentAngle, 0);
            currentAngle += angleIncrement;
        }
        
        if (this.GunAnimator != null) {
            GunAnimator.SetTrigger(GunAnimationTrigger);
        }
        if (mAudio != null) {
            float pitch = UnityEngine.Random.Range(0.95f, 1.05f);
            mAudio.pitch = pitch;
            mAudio.Play();
        }
    }


    void CreateMissle(float initialAngle , float offset) {

        Vector3 bulletOffsetRot = transform.TransformDirection(BulletOffset);
        // Rotating by |angle| around the signed up axis is the same as rotating by the signed
        // angle around up.
        GameObject missle = mCurrentMissle.Spawn(transform.position + bulletOffsetRot+ transform.right*offset, transform.rotation * Quaternion.AngleAxis(Mathf.Abs(initialAngle), (initialAngle<0?-1:1) * transform.up));
        Missle missileComponent = missle.GetComponent<Missle>();
        missileComponent.MissleOwner = GunOwner;
        missileComponent.MyLauncher = this;
        // Launch velocity follows the launcher's forward, not the fanned heading. This must come
        // after MyLauncher is set, because InitialVelocity reads its turret.
        missileComponent.InitialVelocity(transform.forward);
        missileComponent.MissleTarget = MissleTarget;
        // For example, angle 30 with ParallelOffsetFactor 1 shifts the target sectormap x by
        // 30/360 ≈ 0.083.
        missileComponent.sectormap_x_offset = ParallelOffsetFactor * initialAngle / 360f ;

        // Launchers with no PlayerInformation above them keep their missiles out of stats.
        if (mInfo == null) {
            missileComponent.DontCountToStats = true;
        }
        else {
            missileComponent.DontCountToStats = false;
        }
    }

    IEnumerator ShootCoroutine() {
        mShootLock = true;

        while (this.Shooting) {
            if (mInfo != null) {
                while (!mInfo.TryToConsumePressure(ConsumePressure * consumePressureFactor) ) {
                    yield return new WaitForSeconds(ShootPeriod * 0.5f);
                }
            }


            ProduceBullet();
            if (mMissiles != null) {
                mMissiles.SetTrigger("shoot");
            }
            // A volley takes 2·ShootPeriod−0.3 s, or 2.5·ShootPeriod−0.3 s when slowed;
            // ShootPeriod 1 gives 1.7 s or 2.2 s.
            yield return new WaitForSeconds(ShootPeriod - 0.3f);
            if (mInfo == null || !mInfo.IsSlowedDown) {
                yield return new WaitForSeconds(ShootPeriod-0.3f);
            } else {
                yield return new WaitForSeconds(ShootPeriod*1.5f - 0.3f);
            }
            if (mMissiles != null) {
                mMissiles.SetTrigger("reload");
            }
            yield return new WaitForSeconds(0.3f);
        }

        mShootLock = false;
        yield return null;
    }

    public override void SetDoubleDamage(bool active) {
        // Falls back to MisslePrefab when the double-damage prefab is null. This and
        // SetStickyBullets both write mCurrentMissle, so the later call decides.
        mCurrentMissle = active ? MisslePrefab_DD ?? MisslePrefab : MisslePrefab;
        if (mAudio != null && ShootingSoundDD != null) {
            mAudio.clip = !active ? ShootingSound : ShootingSoundDD;
        }
    }

    public override void SetRapidFire(bool active) {
        // There is no state check, so calls must alternate true and false to return to the
        // original period.
        ShootPeriod *= active? 0.5f : 2;
        consumePressureFactor = active ? 0.5f : 1;
    }

    public override void SetSplitFire(bool active) {
        mSplitMode = active;
    }

    public override void SetStickyBullets(bool active)
    {
        this.mCurrentMissle = active ? MisslePrefab_ST ?? MisslePrefab : MisslePrefab; ;
    }

    /// <summary>
    /// The owner changes only when a value other than unknown is passed.
    /// </summary>
    public override void SetFriendly(bool friendly, Damageable.DamageType GunOwner = Damageable.DamageType.unknown) {
        if (GunOwner != Damageable.DamageType.unknown) {
            this.GunOwner = GunOwner;
        }
    }
}
