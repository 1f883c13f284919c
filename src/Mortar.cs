/*
 * Runs a held mortar. While shooting, ShootCoroutine moves an aim marker forward each frame and
 * fires a shell every ImpactInterval, with two extra markers angled outward if split fire was on
 * at the start. FireMortar plays effects and, a tenth of a second later, spawns the current impact
 * prefab at each marker's ground height. Pressure is drawn per second, and running short slows the
 * firing instead of stopping it. Releasing, or the marker travelling 30 units, ends the run, and a
 * cooldown that grew with the hold time must pass before mShootLock allows a new one.
 */
using UnityEngine;
using System.Collections;

public class Mortar : IAbstractGun {
    public GameObject ImpactPrefab;
    public GameObject ImpactPrefab_DD;
    public GameObject ImpactPrefab_ST;
    private GameObject mCurrentImpact;

    public ParticleSystem[] Muzzle;

    public float AimSpeed;
    public float Cooldown;
    public float ImpactInterval;

    private bool mShooting;
    private bool mShootLock;

    public GameObject MortarAim;
    public GameObject MortarAim_L;
    public GameObject MortarAim_R;

    public Animator GunAnimator;
    public string GunAnimationTrigger;

    public Vector3 ImpactSpawnOffset;

    public LayerMask DownRaycastMask;

    public AudioClip ShootingSound;
    public AudioClip ShootingSoundDD;

    private AudioSource mAudio;

    private bool mRapid;
    private bool mSplit;

    public Damageable.DamageType GunOwner;

    public float ConsumePressurePerSecond = 40;

    private float consumePressureFactor = 1;

    private PlayerInformation mInfo;

    void Awake() {
        mCurrentImpact = ImpactPrefab;
        mAudio = GetComponent<AudioSource>();
    }

    void Start() {
        mInfo = GetComponentInParent<PlayerInformation>();
    }

    /// <summary>
    /// StopAllCoroutines skips the coroutine's cleanup, so the markers and the lock are reset here.
    /// </summary>
    void OnDisable() {
        this.StopAllCoroutines();
        mShooting = false;
        mShootLock = false;
        MortarAim.SetActive(false);
        MortarAim_L.SetActive(false);
        MortarAim_R.SetActive(false);
    }

    public override void Shoot(bool shoot) {
        if (shoot && !mShooting) {
            mShooting = true;
            if (!mShootLock) {
                StartCoroutine(ShootCoroutine());
            }
        }
        else if (!shoot) {
            mShooting = false;
        }
    }

    IEnumerator ShootCoroutine() {

        // Read once per run, so toggling split fire mid-hold only takes effect on the next run.
        bool split = mSplit;

        mShootLock = true;
        MortarAim.SetActive(true);
        MortarAim.transform.localPosition = ImpactSpawnOffset;

        if (split) {
            MortarAim_L.SetActive(true);
            MortarAim_L.transform.localPosition = ImpactSpawnOffset + Vector3.right * -0.2f;
            MortarAim_R.SetActive(true);
            MortarAim_R.transform.localPosition = ImpactSpawnOffset + Vector3.right * 0.2f;
        }
        Vector3 leftDir = Quaternion.AngleAxis(-20, Vector3.up) * Vector3.forward;
        Vector3 rightDir = Quaternion.AngleAxis(20, Vector3.up) * Vector3.forward;

        float distance = 0;
        // Starts at a fifth of Cooldown and grows by frame time, reaching about the full Cooldown
        // after 0.8·Cooldown seconds of holding.
        float dynamicCooldown = Cooldown * 0.2f;
        // Starting at 0.6 of the interval fires the first shell after 0.4·ImpactInterval.
        float impactTime = ImpactInterval * 0.6f;
        while (mShooting) {
            if(mInfo != null) {
                // Runs every frame while a player holds the mortar.
                LevelInfo.Instance.CountBullet(GunOwner, false, false);
            }
            if (dynamicCooldown < Cooldown) {
                dynamicCooldown += Time.deltaTime;
            }
            impactTime += Time.deltaTime;
            float slowdownFactor = 1;
            // Failing to pay this frame's pressure stretches the interval to 1.5 times for this
            // check.
            if (mInfo != null && !mInfo.TryToConsumePressure(ConsumePressurePerSecond * Time.deltaTime * consumePressureFactor) ) {
                slowdownFactor = 1.5f;
            }
            if (impactTime >= ImpactInterval * slowdownFactor) {
                StartCoroutine(FireMortar(split));
                impactTime = 0;
            }
            distance += Time.deltaTime * AimSpeed;
            MortarAim.transform.localPosition += Vector3.forward * Time.deltaTime * AimSpeed;
            if (split) {
                MortarAim_L.transform.localPosition += leftDir * Time.deltaTime * AimSpeed;
                MortarAim_R.transform.localPosition += rightDir * Time.deltaTime * AimSpeed;
            }
            // For example, AimSpeed 10 ends a held shot after three seconds.
            if (distance > 30f) {
                mShooting = false;
                break;
            }

            yield return null;
        }
        MortarAim.SetActive(false);
        MortarAim_L.SetActive(false);
        MortarAim_R.SetActive(false);
        yield return new WaitForSeconds(dynamicCooldown);
        mShootLock = false;
        mShooting = false;
        yield return null;
    }

    IEnumerator FireMortar(bool split) {
        GunAnimator.SetTrigger("shoot");
        if (mAudio != null) {
            mAudio.Play();
        }
        foreach (ParticleSystem ps in Muzzle) {
            ps.Play();
        }
        // Positions are read after this delay, so shells land where the markers have moved to by
        // then.
        yield return new WaitForSeconds(0.1f);


        Vector3 aimPosition = MortarAim.transform.position;
        Vector3 pos = new Vector3(aimPosition.x, GetHitHeight(MortarAim.transform.position), MortarAim.transform.position.z);
        var expl = mCurrentImpact.Spawn(pos, MortarAim.transform.rotation).GetComponent<Explosion>();
        if (expl != null) {
            expl.ExplosionOwner = GunOwner;
        }
        if (split) {
            Vector3 aimp_Lposition = MortarAim_L.transform.position;
            Vector3 leftPos = new Vector3(aimp_Lposition.x, GetHitHeight(MortarAim_L.transform.position), MortarAim_L.transform.position.z);
            Vector3 aimp_Rposition = MortarAim_R.transform.position;
            Vector3 rightPos = new Vector3(aimp_Rposition.x, GetHitHeight(MortarAim_R.transform.position), MortarAim_R.transform.position.z);
            expl = mCurrentImpact.Spawn(leftPos, MortarAim_L.transform.rotation).GetComponent<Explosion>();
            if(expl != null) {
                expl.ExplosionOwner = GunOwner;
            }
            expl = mCurrentImpact.Spawn(rightPos, MortarAim_R.transform.rotation).GetComponent<Explosion>();
            if (expl != null) {
                expl.ExplosionOwner = GunOwner;
            }
        }
    }

    float GetHitHeight(Vector3 position) {
        RaycastHit info;
        // Casts downward from 8 units above the marker over 16 units and ignores triggers, so it
        // finds ground within ±8 units; on a miss the marker height is kept.
        if(Physics.Raycast(position + Vector3.up * 8f, -1 * Vector3.up, out info, 16, DownRaycastMask, QueryTriggerInteraction.Ignore)) {

            return info.point.y;
        }
        return position.y;
    }

    public override void StartShooting() {
        StartCoroutine(ShootCoroutine());
    }

    public override void SetShootingState(bool state) {
        mShooting = state;
    }

    public override void SetGunOwner(Damageable.DamageType owner, Damageable ownerDamageable) {
        GunOwner = owner;
    }

    public override void SetDoubleDamage(bool active) {
        // Double damage and sticky both write mCurrentImpact, so the later call decides.
        mCurrentImpact = !active ? ImpactPrefab : ImpactPrefab_DD;
        if(mAudio != null && ShootingSoundDD != null) {
            mAudio.clip = !active ? ShootingSound : ShootingSoundDD;
        }
    }

    public override void SetRapidFire(bool active) {
        // The mRapid guard makes repeated calls a no-op. Rapid fire raises aim speed 1.2 times and
        // halves both cooldown and pressure cost.
        if (mRapid != active) {
            mRapid = active;
            AimSpeed *= active ? 1.2f : 1 / 1.2f;
            Cooldown *= active ? 0.5f : 2;
            consumePressureFactor = active ? 0.5f : 1;
        }
    }

    public override void SetSplitFire(bool active) {
        mSplit = active;
    }

    public override void SetStickyBullets(bool active) {
        this.mCurrentImpact = !active ? ImpactPrefab : ImpactPrefab_ST;
    }

    /// <summary>
    /// While set, Shoot cannot start a new run.
    /// </summary>
    public override void SetLock(bool locked) {
        this.mShootLock = locked;
    }

    public override void SetFriendly(bool friendly, Damageable.DamageType GunOwner = Damageable.DamageType.unknown) {
       Debug.LogWarning("Warning! SetFriendly() of Mortar not implemented!");
    }
}
