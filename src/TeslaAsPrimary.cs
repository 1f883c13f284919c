/*
 * Adapts a TeslaGun on the same object to the primary-gun interface and applies power-up states to
 * it. Awake stores the gun's starting Cooldown and ConsumePressure, so rapid fire always scales
 * from those values instead of compounding. Double damage and sticky bullets swap the arc
 * material, first muzzle particle slot, impact prefab and charge prefab between variant sets, and
 * split fire is passed on to the gun.
 */
using UnityEngine;

[RequireComponent(typeof(TeslaGun))]
public class TeslaAsPrimary : IAbstractGun 
{
    public GameObject ImpactPrefab;
    public GameObject ImpactPrefab_DD;
    public GameObject ImpactPrefab_ST;
    public GameObject TeslaChargePrefab;
    public GameObject TeslaCharge_DD;
    public GameObject TeslaCharge_ST;
    public ParticleSystem MuzzleParticles;
    public ParticleSystem MuzzleParticles_DD;
    public ParticleSystem MuzzleParticles_ST;
    public Material DefaultMaterial;
    public Material DD_Material;
    public Material Sticky_Material;
    public AudioClip ShootingSound;
    public AudioClip ShootingSoundDD;
    float mDefaultCooldown;
    float mDefaultPressureConsumtion;
    TeslaGun mTesla;

    void Awake()
    {
        mTesla = GetComponent<TeslaGun>();
        // Captured once; SetRapidFire depends on these still being the unmodified values.
        mDefaultCooldown = mTesla.Cooldown;
        mDefaultPressureConsumtion = mTesla.ConsumePressure;
    }

    public override void Shoot(bool shootState)
    {
        // Only a press fires; a release is ignored, and TeslaGun's own cooldown limits repeats.
        if (shootState == true)
            mTesla.Shoot(true);
    }

    public override void SetGunOwner(Damageable.DamageType owner, Damageable ownerDamageable)
    {
        mTesla.GunOwner = owner;
    }

    public override void SetDoubleDamage(bool active)
    {
        // This and SetStickyBullets write the same visual slots, so the latest call decides what
        // is shown; turning either off restores the default set.
        mTesla.SetLightningArcMaterial(active ? DD_Material : DefaultMaterial);
        mTesla.DamageMultiplier = active ? 2f : 1f;
        // Only the first muzzle particle slot is swapped; any others stay as they are.
        mTesla.MuzzleParticles[0] = active ? MuzzleParticles_DD : MuzzleParticles; 
        mTesla.ImpactPrefab = active ? ImpactPrefab_DD: ImpactPrefab;
        mTesla.TeslaChargePrefab = active ? TeslaCharge_DD : TeslaChargePrefab; 
        // The clip is swapped only when a double-damage sound is assigned.
        if (mTesla.mAudio != null && ShootingSoundDD != null)
        {
            mTesla.mAudio.clip = active ? ShootingSoundDD : ShootingSound;
        }
    }

    public override void SetRapidFire(bool active)
    {
        // Halves both values from the stored defaults; a 0.5 s cooldown and 20 pressure become
        // 0.25 s and 10, and turning off restores them exactly.
        mTesla.Cooldown = mDefaultCooldown * (active ? 0.5f : 1f);
        mTesla.ConsumePressure = mDefaultPressureConsumtion * (active ? 0.5f : 1f);
    }

    public override void SetSplitFire(bool active)
    {
        mTesla.SetSplitFire(active);
    }

    public override void SetStickyBullets(bool active)
    {
        mTesla.SetLightningArcMaterial(active ? Sticky_Material : DefaultMaterial);
        mTesla.MuzzleParticles[0] = active ? MuzzleParticles_ST : MuzzleParticles;
        mTesla.ImpactPrefab = active ? ImpactPrefab_ST : ImpactPrefab;
        mTesla.TeslaChargePrefab = active ? TeslaCharge_ST: TeslaChargePrefab;
    }

    public override void SetFriendly(bool friendly, Damageable.DamageType GunOwner = Damageable.DamageType.unknown)
    {
        Debug.LogWarning("Warning! SetFriendly() of TeslaAsPrimary not implemented!");
    }
}
