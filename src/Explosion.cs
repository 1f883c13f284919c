/*
 * Applies one burst of area damage, knockback and destruction around its position, then returns
 * itself to a pool after ExplosionLifetime. In collider mode a sphere trigger is live for
 * DamageLifetime and each collider entering it goes through ApplyExplosionToTarget; in sphere-cast
 * mode a single SphereCastAll after SphereCastDelay feeds the same method. Two per-activation
 * lists keep each Damageable from being hurt twice and most rigidbodies from being pushed twice,
 * and both are cleared on disable. For stats, the first damaging hit counts as a hit for
 * ExplosionOwner, and an activation that damages nothing counts as a miss when disabled.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;

public class Explosion : MonoBehaviour
{
    [Header("General Explosion Settings")]
    public float AreaDamage;
    public bool countsAsMeeleDamage;
    public string[] IgnoreTags;
    public string[] IgnoreTagsFriendly;
    public ForceMode ExplosionForceMode;
    public float ExplosionDiameter;

    [Header("Collider Based Explosion")]
    public float ExplosionForce;
    public float UpwardsModifier;
    public float ExplosionLifetime;
    public float DamageLifetime;

    [Header("SphereCast Based Explosion")]
    public bool UseSphereCast;
    public LayerMask SphereCastedLayers;
    public float SphereCastDelay;

    [Header("Explosion Effects")]
    public ParticleSystem[] Particles;
    public AudioClip[] ExplosionSounds;

    public Damageable.DamageType ExplosionOwner;

    public bool ShakeCamera;
    public bool SlowEffect;
    public bool DontCountToStats = false;

    /// <summary>
    /// True until a hit or a miss has been counted for this activation; cleared on disable and set
    /// again by InitCounting unless DontCountToStats is on.
    /// </summary>
    private bool countHit = true;
    private AudioSource mAudio;
    private SphereCollider mCollider;

    /// <summary>
    /// Per-activation records so that several colliders of one target, or repeated trigger entries,
    /// do not apply damage or force twice.
    /// </summary>
    private List<Damageable> mAlreadyDamaged = new List<Damageable>();
    private List<Rigidbody> mAlreadyPushed = new List<Rigidbody>();


    private void OnDisable()
    {
        // A miss is recorded only if no damaging hit cleared countHit during this activation.
        if (countHit && LevelInfo.Instance != null)
        {
            LevelInfo.Instance.CountBullet(ExplosionOwner, false);
        }

        countHit = false;
        mAlreadyDamaged.Clear();
        mAlreadyPushed.Clear();
    }

    private void OnEnable()
    {
        if (UseSphereCast)
        {
            // Sphere-cast mode leaves the collider untouched and relies on one delayed cast.
            Invoke("SphereCastExplosion", SphereCastDelay);
        }
        else
        {
            mCollider = GetComponent<SphereCollider>();

            // The diameter is halved into a radius; e.g. ExplosionDiameter 6 gives a trigger of
            // radius 3.
            mCollider.radius = ExplosionDiameter * 0.5f;
            mCollider.enabled = true;
            Invoke("DisableDamage", DamageLifetime);
        }

        Invoke("Decay", ExplosionLifetime);

        foreach (ParticleSystem particle in Particles)
        {
            particle.Play();
        }

        PlayExlosionSound();

        if (ShakeCamera && FollowTargetCamera.instance != null)
        {
            FollowTargetCamera.instance.LightShake();
        }

        // A zero-delay Invoke lets a DontCountToStats value assigned just after spawning take
        // effect; until it runs countHit keeps its old value, true on first use and false after a
        // recycle.
        Invoke("InitCounting", 0);
    }

    private void InitCounting()
    {
        if (DontCountToStats)
        {
            countHit = false;
        }
        else
        {
            countHit = true;
        }

    }

    private void SphereCastExplosion()
    {
        // The sphere moves only 0.1 units upward, so the cast effectively collects what overlaps
        // the sphere at the explosion position.
        RaycastHit[] target = Physics.SphereCastAll(transform.position, ExplosionDiameter * 0.5f, Vector3.up,
            0.1f, SphereCastedLayers);

        for (int i = 0; i < target.Length; i++)
        {
            Rigidbody rb = target[i].collider.TryToGetRigidbody();
            Damageable dmg = target[i].collider.TryToGetComponent<Damageable>();
            Destructable dstr = target[i].collider.TryToGetComponent<Destructable>();
            ApplyExplosionToTarget(target[i].collider, rb, dmg, dstr);
        }
    }

    private void ApplyExplosionToTarget(Collider col, Rigidbody rb, Damageable dmg, Destructable dstr)
    {
        if (rb != null)
        {

            // && binds tighter than ||: Debris-layer colliders and player-tagged colliders are
            // pushed on every call without the mAlreadyPushed check, so a body with several such
            // colliders is pushed once per collider.
            if (col.gameObject.layer == LayerMask.NameToLayer("Debris") ||
                col.CompareTag("playerShield") == false && col.CompareTag("player"))
            {
                rb.AddExplosionForce(ExplosionForce, transform.position, ExplosionDiameter, UpwardsModifier,
                    ExplosionForceMode);
            }
            else if (mAlreadyPushed.Contains(rb) == false)
            {
                mAlreadyPushed.Add(rb);
                // Shield colliders get a quarter of ExplosionForce; e.g. force 1000 gives 250.
                if (col.CompareTag("playerShield"))
                {
                    rb.AddExplosionForce(ExplosionForce * 0.25f, transform.position, ExplosionDiameter, UpwardsModifier,
                        ExplosionForceMode);
                }
                else
                {
                    rb.AddExplosionForce(ExplosionForce, transform.position, ExplosionDiameter, UpwardsModifier,
                        ExplosionForceMode);
                }
            }
        }

        if (dmg != null)
        {
            // Player-owned explosions leave friendly AI alone; the early return also skips the
            // Destructable step for that target.
            if ((ExplosionOwner == Damageable.DamageType.playerOne || ExplosionOwner == Damageable.DamageType.playerTwo))
            {
                AIBase ai = dmg.GetComponent<AIBase>();
                if (ai != null && ai.mFriendly == true)
                {
                    return;
                }
            }

            if (mAlreadyDamaged.Contains(dmg) == false)
            {
                mAlreadyDamaged.Add(dmg);

                dmg.Damage(AreaDamage, ExplosionOwner, false, countsAsMeeleDamage);

                // Only the first damaged target of an activation counts as a hit; countHit stays
                // false afterward.
                if (countHit && LevelInfo.Instance != null)
                {
                    LevelInfo.Instance.CountBullet(ExplosionOwner, true);
                }

                countHit = false;

                VehicleControler target = dmg.gameObject.GetComponent<VehicleControler>();

                // Stacks a slow SurfaceMod on vehicles, capped so no new one is added once four
                // are present.
                if (SlowEffect && dmg.gameObject.GetComponents<SurfaceMod>().Length < 4 && target != null)
                {
                    SurfaceMod slow = dmg.gameObject.AddComponent<SurfaceMod>();
                    slow.Type = SurfaceMod.SurfaceType.slow;
                    slow.DecayTime = SurfaceMod.s_Slow_DecayTime;
                    target.UpdateSurfaceMods();
                }
            }
        }

        if (dstr != null)
        {
            // A Destructable is destroyed unless it is also a Damageable that is currently
            // invincible.
            if (dmg == null || dmg.isInvincible() == false)
            {
                dstr.Destruct(null, transform.position);
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (UseSphereCast)
        {
            return;
        }

        // For player-owned explosions a non-empty IgnoreTagsFriendly replaces IgnoreTags instead
        // of adding to it; when it is empty, IgnoreTags applies to every owner.
        if (IgnoreTagsFriendly.Length > 0 && (
            ExplosionOwner == Damageable.DamageType.playerOne || ExplosionOwner == Damageable.DamageType.playerTwo))
        {
            for (int i = 0; i < IgnoreTagsFriendly.Length; i++)
            {
                if (other.CompareTag(IgnoreTagsFriendly[i])) return;
            }
        }
        else
        {
            for (int i = 0; i < IgnoreTags.Length; i++)
            {
                if (other.CompareTag(IgnoreTags[i])) return;
            }
        }

        Rigidbody box = other.TryToGetRigidbody();
        Damageable dmg = other.TryToGetComponent<Damageable>();
        Destructable dstr = other.TryToGetComponent<Destructable>();

        ApplyExplosionToTarget(other, box, dmg, dstr);
    }

    /// <summary>
    /// Closes the damage window after DamageLifetime, while particles and sound continue until
    /// Decay.
    /// </summary>
    private void DisableDamage()
    {
        if (mCollider != null)
        {
            mCollider.enabled = false;
        }
    }

    private void Decay()
    {
        if (mCollider != null)
        {
            mCollider.enabled = false;
        }
		
		this.gameObject.Recycle ();
    }

    #region Sound

    private void PlayExlosionSound()
    {
        // An empty sound list leaves the explosion silent; otherwise a random clip plays at pitch
        // 0.97 to 1.03, with the AudioSource looked up once and cached.
        if (ExplosionSounds.Length == 0) return;

        if (mAudio == null)
        {
            mAudio = GetComponent<AudioSource>();
        }

        int randomIndex = Random.Range(0, ExplosionSounds.Length);
        float randomPitch = Random.Range(0.97f, 1.03f);

        mAudio.clip = ExplosionSounds[randomIndex];
        mAudio.pitch = randomPitch;

        mAudio.Play();
    }

    #endregion
}
