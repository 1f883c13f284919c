/*
 * Drives an enemy lightning gun. While Shooting is set, each frame bends a LineRenderer from
 * ArcOrigin to a ground-snapped Target through a row of jittered nodes, and a parallel coroutine
 * spawns impact effects at the Target. Shooting is switched by Shoot, by the timed ShootCoroutine
 * or directly through SetShootingState, and Shoot also copies it onto the muzzle emission.
 * UpdateArcRoutine rerolls the node offsets and scrolls the arc texture on a fixed beat, and
 * UpdateArcNodes fades those offsets in between beats. Charge runs a separate visual and audio
 * build-up that does not touch Shooting.
 */
using System.Collections;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class EnemyTeslaGun : IAbstractGun
{
    public float AimSpeed = 1f;
    public LayerMask EvironmentLayermask;
    public string[] IgnoreTags;
    public LineRenderer LightningArc;
    public Transform[] ArcNodes;
    public Transform Target;
    public Transform ArcOrigin;
    public GameObject ImpactPrefab;
    public ParticleSystem MuzzleParticles;
    public ParticleSystem ChargeMuzzle;
    public AudioSource ChargeSound;
    /// <summary>
    /// Seconds between impact spawns in SpawnImpactEffect; each wait reads it again, so a change
    /// applies from the next spawn.
    /// </summary>
    public float ImpactInterval = 0.1f;
    [HideInInspector] public bool Shooting;
    /// <summary>
    /// ShootCoroutine clamps this to 0..1 seconds before waiting on it.
    /// </summary>
    public float CooldownInverval = 0.8f;
    private Animator mAnimator;

    private AudioSource TeslaGunSound;
    private ParticleSystem mCurrentMuzzle;

    /// <summary>
    /// Vertical texture offset of the arc material, stepped by 0.25 per UpdateArcRoutine beat and
    /// wrapped to 0 on reaching 1, so it cycles through 0, 0.25, 0.5 and 0.75.
    /// </summary>
    private float mArcTextureOffset;

    /// <summary>
    /// Random per-node offsets within a radius of 0.7, one per ArcNodes entry, sized in Awake and
    /// rerolled each beat.
    /// </summary>
    private Vector3[] mNodeTargets;
    /// <summary>
    /// Blend from the plain arc toward the offset arc; reset to 0 each beat and raised by 20 per
    /// second, so it reaches 1 after 0.05 s, the length of one beat.
    /// </summary>
    private float mNodeInterpolation;

    /// <summary>
    /// Charge progress, kept between 0 and 1 by ChargeCoroutine.
    /// </summary>
    private float mChargeValue;

    private bool mCharging;
    public Damageable.DamageType GunOwner;
    [HideInInspector] public Damageable OwnerDamagable;

    public bool Charging
    {
        get { return mCharging; }
    }

    /// <summary>
    /// Both loops start here rather than in Start so they run again after each re-enable, since
    /// OnDisable stops all coroutines.
    /// </summary>
    private void OnEnable()
    {
        mAnimator = GetComponent<Animator>();
        TeslaGunSound = GetComponent<AudioSource>();
        StartCoroutine(UpdateArcRoutine());
        StartCoroutine(SpawnImpactEffect());
    }

    private void OnDisable()
    {
        Shooting = false;
        StopAllCoroutines();
        CancelInvoke("SpawnImpactEffect");
    }

    /// <summary>
    /// Undoes Start: a PlayerTurret on the parent is switched back on once this gun is gone.
    /// </summary>
    private void OnDestroy()
    {
        if (transform.parent != null)
        {
            PlayerTurret playerTurret = transform.parent.GetComponent<PlayerTurret>();

            if (playerTurret != null)
            {
                playerTurret.enabled = true;
            }
        }
    }

    private void Awake()
    {
        mNodeTargets = new Vector3[ArcNodes.Length];
        mCurrentMuzzle = MuzzleParticles;
    }

    /// <summary>
    /// Turns off a PlayerTurret on the parent for as long as this gun exists.
    /// </summary>
    private void Start()
    {
        if (transform.parent != null)
        {
            PlayerTurret playerTurret = transform.parent.GetComponent<PlayerTurret>();

            if (playerTurret != null)
            {
                playerTurret.enabled = false;
            }
        }
    }

    private void Update()
    {
        // Arc nodes are placed before Target is snapped, so the arc drawn this frame ends at the
        // position Target had before this frame's raycast.
        UpdateArcNodes();

        RaycastHit hitDown;
        Vector3 targetPosition = Target.position;

        // Casts straight down from 5 units above the gun's height at the Target's x and z, up to
        // 50 units against EvironmentLayermask, and moves Target onto the hit; with no hit Target
        // keeps its height.
        if (Physics.Raycast(new Vector3(targetPosition.x, transform.position.y + 5, Target.position.z),
            Vector3.down, out hitDown, 50, EvironmentLayermask))
        {
            Target.position = hitDown.point;
        }
    }

    /// <summary>
    /// Acts on edges: true while already shooting changes nothing, so repeated calls neither reset
    /// the charge nor restart the sound, while false always hides the arc and stops the sound. The
    /// muzzle emission then follows the resulting Shooting in every case.
    /// </summary>
    public override void Shoot(bool shoot)
    {
        if (shoot && Shooting == false)
        {
            mChargeValue = 0;
            Shooting = true;
            LightningArc.gameObject.SetActive(true);
            TeslaGunSound.Play();
        }
        else if (shoot == false)
        {
            Shooting = false;
            LightningArc.gameObject.SetActive(false);
            TeslaGunSound.Stop();
        }

        ParticleSystem.EmissionModule emission = mCurrentMuzzle.emission;
        emission.enabled = Shooting;
    }

    public override void StartShooting()
    {
        StartCoroutine(ShootCoroutine());
    }

    public override bool ShootingState()
    {
        return Shooting;
    }

    public override void SetShootingState(bool state)
    {
        Shooting = state;
    }

    public override void SetGunOwner(Damageable.DamageType owner, Damageable ownerDamageable)
    {
        GunOwner = owner;
        OwnerDamagable = ownerDamageable;
    }

    /// <summary>
    /// Plays the gun sound at a random pitch between 0.95 and 1.05 so repeats differ slightly.
    /// </summary>
    private void PlayAudio()
    {
        TeslaGunSound.pitch = Random.Range(0.95f, 1.05f);
        TeslaGunSound.Play();
    }

    private void FireLightningArc()
    {
        LightningArc.enabled = true;
        mAnimator.SetTrigger("tesla_miss");
    }

    /// <summary>
    /// Ignored while a charge is running, so at most one ChargeCoroutine is active at a time.
    /// </summary>
    public void Charge(float time)
    {
        if (!mCharging)
        {
            StartCoroutine(ChargeCoroutine(time));
        }
    }

    private IEnumerator ChargeCoroutine(float time)
    {
        mCharging = true;
        mChargeValue = 0;
        ParticleSystem.EmissionModule emission = ChargeMuzzle.emission;
        emission.enabled = true;
        ChargeSound.Play();

        // Progress grows by deltaTime / time and is clamped at 1; e.g. with time 2 at 60 frames
        // per second each frame adds about 0.0083, about 120 frames in all. At full charge the
        // emission rate is 100, start size 0.25, pitch 1.6 and volume 1.1.
        while (mChargeValue < 1)
        {
            mChargeValue += Time.deltaTime / time;

            if (mChargeValue > 1)
            {
                mChargeValue = 1;
            }

            ChargeMuzzle.emissionRate = 100 * mChargeValue;
            ChargeMuzzle.startSize = 0.05f + 0.2f * mChargeValue;
            ChargeSound.pitch = 1 + mChargeValue * 0.6f;
            ChargeSound.volume = 0.8f + mChargeValue * 0.3f;
            yield return null;
        }

        emission.enabled = false;
        ChargeSound.Stop();
        mCharging = false;
    }

    /// <summary>
    /// Shows the arc for 0.3 s, then hides it and waits the clamped cooldown before the coroutine
    /// ends.
    /// </summary>
    private IEnumerator ShootCoroutine()
    {
        Shooting = true;
        LightningArc.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.3f);

        Shooting = false;
        LightningArc.gameObject.SetActive(false);

        yield return new WaitForSeconds(Mathf.Clamp01(CooldownInverval));
    }

    /// <summary>
    /// Beats every 0.05 s while the component is enabled; each beat rerolls node offsets, restarts
    /// their fade-in and advances the texture scroll.
    /// </summary>
    private IEnumerator UpdateArcRoutine()
    {
        while (true)
        {
            for (int i = 0; i < ArcNodes.Length; i++)
            {
                mNodeTargets[i] = Random.insideUnitSphere * 0.7f;
            }

            mNodeInterpolation = 0;

            mArcTextureOffset += 0.25f;

            mArcTextureOffset = mArcTextureOffset >= 1 ? 0 : mArcTextureOffset;
            LightningArc.material.SetTextureOffset("_MainTex", new Vector2(0, mArcTextureOffset));

            yield return new WaitForSeconds(0.05f);
        }
    }

    private void UpdateArcNodes()
    {
        // Nothing is updated while not shooting, so the LineRenderer keeps its last positions.
        if (Shooting)
        {
            Vector3 origin = ArcOrigin.position;
            // The i-th node sits at fraction 0.111 × (i + 1) of the way from origin to target.
            float interval = 0.111f;
            float progress = interval;
            float interpolation;
            float arc;

            for (int i = 0; i < ArcNodes.Length; i++)
            {
                // A parabola that is 0 at both ends and 1 at the middle, scaled to a peak lift of
                // 5 units; e.g. progress 0.111 gives 1 - 0.778² ≈ 0.395, about 2 units up, and
                // 0.444 gives about 4.94.
                interpolation = 1 - (2 * progress - 1) * (2 * progress - 1);
                arc = interpolation * 5;

                ArcNodes[i].position = Vector3.Lerp(origin, Target.position, progress);
                ArcNodes[i].position += Vector3.up * arc;
                // Vector3.Lerp clamps its factor, so once mNodeInterpolation passes 1 the full
                // random offset applies until the next beat resets it.
                ArcNodes[i].position = Vector3.Lerp(ArcNodes[i].position, ArcNodes[i].position + mNodeTargets[i],
                                           mNodeInterpolation);

                progress += interval;
            }

            mNodeInterpolation += Time.deltaTime * 20;

            LightningArc.SetPosition(0, ArcOrigin.position);

            for (int i = 0; i < ArcNodes.Length; i++)
            {
                LightningArc.SetPosition(i + 1, ArcNodes[i]
                    .position);
            }

            // The endpoint goes to index 9, which directly follows the node slots when ArcNodes
            // has eight entries.
            LightningArc.SetPosition(9, Target.position);
        }
    }

    /// <summary>
    /// Spawns one impact per ImpactInterval at the Target with a random yaw, but only on ticks
    /// where Shooting is set; the loop keeps ticking while idle.
    /// </summary>
    private IEnumerator SpawnImpactEffect()
    {
        while (true)
        {
            if (Shooting)
            {
                GameObject effect = ImpactPrefab.Spawn(Target.position);
                effect.transform.Rotate(Vector3.up, Random.Range(-180f, 180));
            }

            yield return new WaitForSeconds(ImpactInterval);
        }
    }

    public override void SetFriendly(bool friendly, Damageable.DamageType GunOwner = Damageable.DamageType.unknown)
    {
        Debug.LogWarning("Warning! SetFriendly() of EnemyTeslaGun not implemented!");
    }
}
