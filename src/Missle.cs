/*
 * Drives one homing missile from spawn to impact. OnEnable attaches a smoke trail and schedules
 * the start of flight, the end of its lifetime and the stats setup, and the launcher calls
 * InitialVelocity right after spawning it. Once StartFlying has run, Update turns the missile each
 * frame toward a point taken from the turret's stick or mouse aim, an assigned target, or straight
 * ahead, adds a growing sideways weave, and holds the missile near its launcher's height. A
 * trigger contact or the end of Lifetime leads to Decay, which releases the smoke, spawns an
 * impact object and recycles the missile. countHit is shared by InitCounting, OnTriggerEnter and
 * OnDisable, so each enable reports at most one hit or one miss.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Rigidbody))]
public class Missle : MonoBehaviour {

    public float Speed;
    public float RotationSpeed = 180;
    public  float	    DamageOnHit;
    public string[]   IgnoreTags;
    public string[]	IgnoreTagsFriendly;
    public GameObject DefaultImpact;
    public GameObject FriendlyImpact;
    public GameObject MissleSmoke;
    private Vector3   spawnPosition;
    public float      Lifetime;
    public float      TargetGroundOffset = 1.5f;
    public float      UpDownSpeed        = 5;
    public Vector2      SoundPitchRange;
    public Vector2      StartFlyingTimeRange;

    public float FlyingCurveOscillatorSpeed = 1f;

    public float InitialDirectionVelocity;  //how each Launcher launches the missle
    public float InitialUpImpulse;

    public bool  StickyEffect;

    public bool  DontCountToStats = false;

    [HideInInspector]
    public MissleLauncher MyLauncher;
    /// <summary>
    /// Recomputed by InitCounting on each enable, and set false once a hit or a miss has been
    /// reported.
    /// </summary>
    private bool countHit = true;

    public Damageable.DamageType MissleOwner;

    [HideInInspector]
    public Transform MissleTarget;

    private Rigidbody  	mRigidbody;
    private GameObject  mSmoke;

    [HideInInspector]
    public float sectormap_x_offset = 0f;   // Stardard projection x offset
    private float startSectorPos;    // currentSectorPos when spawned
    /// <summary>
    /// Weight of startSectorPos in the stick-aimed target x. It is 1 when the spawn point had a
    /// sectormap position and 0 otherwise, and Update only ever lowers it.
    /// </summary>
    private float useStartSectorPosFactor = 0f; // Sets the "start" strength of homing

    private bool mFlying;
    /// <summary>
    /// Weave phase in radians, also used to cap the weave amplitude; StartFlying resets it.
    /// </summary>
    private float flyingTime;

    CarrotHelper.SmoothFloat AimingDirSmooth = new CarrotHelper.SmoothFloat(5, 0f);

    //Smooths the x-movement.. and gets similair to drunken master

    public DamagingBullet.BulletImpact OnImpact = new DamagingBullet.BulletImpact();

    /// <summary>
    /// Reports a miss if the missile is disabled before any hit was counted; clearing the flag
    /// keeps a later disable from counting again.
    /// </summary>
    void OnDisable() { 
        if (countHit && LevelInfo.Instance != null) {
            LevelInfo.Instance.CountBullet(MissleOwner, false, true);
        }
        countHit = false;
    }

    void OnEnable() {
        sectormap_x_offset = 0f;
        mFlying  = false;
        // Emission is switched back on because Decay turns it off before the trail object is
        // reused.
        mSmoke   = MissleSmoke.Spawn(transform);
        var emission = mSmoke.GetComponent<ParticleSystem>().emission;
        emission.enabled = true;
        mRigidbody = GetComponent<Rigidbody>();
        AimingDirSmooth = new CarrotHelper.SmoothFloat(20, 0);
        // Until this random delay ends, Update does no steering and the missile moves only by the
        // velocity and impulse from InitialVelocity.
        Invoke("StartFlying", UnityEngine.Random.Range(StartFlyingTimeRange.x, StartFlyingTimeRange.y));
        Invoke("Decay", Lifetime);
        // Deferred so that InitCounting reads DontCountToStats and MissleOwner after the spawning
        // code has set them, as CreateMissle does right after Spawn.
        Invoke("InitCounting", 0f);
    }
    /// <summary>
    /// countHit ends true only when stats are counted and no impact prefab applies to this owner.
    /// When an impact is spawned, Decay passes DontCountToStats on to its Explosion instead.
    /// </summary>
    void InitCounting(){
        if (DontCountToStats){
            countHit = false;
        }
        else{
            countHit = true;
        }
        
        if (countHit){
            if (FriendlyImpact != null && (MissleOwner == Damageable.DamageType.playerOne || MissleOwner ==Damageable.DamageType.playerTwo)){
                if (FriendlyImpact != null){
                    countHit = false;
                }
            }
            else if (DefaultImpact != null){
                countHit = false;

            }
        }
        
    }
    /// <summary>
    /// Needs OnEnable to have run, because it uses mRigidbody, and MyLauncher to be set, because it
    /// reads the turret's stick aim to seed AimingDirSmooth.
    /// </summary>
    public void InitialVelocity(Vector3 direction) {
        mRigidbody.velocity = (direction * Speed * InitialDirectionVelocity); // Missles are counted with inital velocity..tsk tsk
        mRigidbody.AddForce(Vector3.up * InitialUpImpulse, (ForceMode.Impulse)); //ugly :[, first update does not set velocity, bc flyingup is done on first frame
        var pos    = Sectormap.instance.WorldToSectormap(transform.position);
        // A pos.x of -1 means no sectormap position, so the stick-aimed target then ignores the
        // spawn column (factor 0).
        if (pos.x != -1) { 			// We have a sectormap_x position
            useStartSectorPosFactor = 1.0f;
            startSectorPos = pos.x;
        }
        else {		// no sectormap, just use 0.5 position
            useStartSectorPosFactor = 0.0f;
            startSectorPos = 0.5f;
        }
        if (MyLauncher != null && MyLauncher.Turret != null) {
            AimingDirSmooth.Reset(MyLauncher.Turret.CurrentStickAiming.x);
        }

    }

    void Update() {
        // A missile whose launcher is gone decays at once; CancelInvoke keeps the scheduled Decay
        // from running again later.
        if ( MyLauncher == null ) {
            CancelInvoke("Decay");
            Decay();
            return;
        }
        if (mFlying) {
            // Adds 2π times FlyingCurveOscillatorSpeed per second, so with speed 1 the Sin weave
            // completes one swing each second.
            flyingTime += Time.deltaTime*(3.1415927f*2) * this.FlyingCurveOscillatorSpeed;
            Vector3 targetPos = Vector3.zero;

            if (MissleTarget == null && MyLauncher != null && MyLauncher.Turret != null) {
                // Launched by player. Use turret aimings
                if ( MyLauncher.Turret.IsUsingStickAiming ) {	// aiming on world is disabled..trust the sectormap
                    Vector2 pos2 	= Sectormap.instance.WorldToSectormap(transform.position);
                    pos2.y 	= pos2.y + Sectormap.instance.MeterToPathUnitFactor * 3; // about 3 meters forwards
                    AimingDirSmooth.SetCurrent(MyLauncher.Turret.CurrentStickAiming.x);
                    // Stick x in [-1,1] maps to sector x in [0.05,0.95], plus the fan offset. For
                    // example, smoothed 0.5 with offset 0 gives 0.725.
                    pos2.x  = 0.5f + 0.45f*AimingDirSmooth.SmoothedNumber + sectormap_x_offset;
                    // This can only fall. With smoothed 0.5 it drops to at most 0.5 and stays
                    // there even after the stick recenters.
                    useStartSectorPosFactor   = Mathf.Min(useStartSectorPosFactor, 1-Mathf.Abs(AimingDirSmooth.SmoothedNumber));
                    pos2.x 		= Mathf.Lerp(pos2.x, startSectorPos, useStartSectorPosFactor ); // lerp to spawned missles sectorpos to avoid 2 missle in 1 line if fired quickly
                    targetPos    = (Vector3)Sectormap.instance.SectormapToWorld(pos2);
                }
                else {
                    Vector2 sectorPosTarget	= Sectormap.instance.WorldToSectormap(MyLauncher.Turret.CurrentMouseOverWorldPos);
                    Vector2 sectorPosFrom 	= Sectormap.instance.WorldToSectormap (transform.position);
                    // A mouse point behind the missile would turn it around, so the target is
                    // moved to one meter ahead of it instead.
                    if ( sectorPosTarget.y < sectorPosFrom.y ) {
                        sectorPosTarget.y = sectorPosFrom.y + Sectormap.instance.MeterToPathUnitFactor;
                    }
                    sectorPosTarget.x  += sectormap_x_offset;
                    targetPos = (Vector3)Sectormap.instance.SectormapToWorld(sectorPosTarget);
                }

            }
            else if ( MissleTarget != null ) { // This Missle has a target aquired... forget about the player
                // Weaves across the spawn-to-target line with an offset of Sin(flyingTime), whose
                // amplitude grows with flyingTime up to 3 units.
                targetPos = MissleTarget.position + (Vector3.Cross(MissleTarget.position-this.spawnPosition, Vector3.up).normalized) * Mathf.Sin(flyingTime) * Mathf.Min(flyingTime,3);
            }
            else { // AI enemy launched this Missle
                targetPos = transform.position + transform.forward * 10 + (Vector3.Cross(transform.forward, Vector3.up).normalized) * Mathf.Sin(flyingTime) * Mathf.Min(flyingTime, 3);
            }
            // Flattening the target to the missile's own height keeps steering horizontal; height
            // is handled below.
            targetPos       = new Vector3(targetPos.x, transform.position.y, targetPos.z);
            Vector3 posDiff = targetPos - transform.position;
            posDiff.Normalize();

            //speed is constant so we can define the angle difference by a dot product
            float speedFactor = 1-0.5f*Vector3.Dot(posDiff, transform.forward);
            Vector3 interpolator = Vector3.Cross(posDiff, transform.forward);

            // The sign of the cross product's y tells which side the target lies on, and so the
            // turn direction about the up axis.
            if (interpolator.y < 0) {
                transform.Rotate(0, speedFactor*RotationSpeed*Time.deltaTime,0);
            }
            else {
                transform.Rotate(0, speedFactor*-RotationSpeed*Time.deltaTime,0);
            }
            mRigidbody.velocity = transform.forward * Speed;

            // adjust height on surface if Missile has MyLauncher or lower it to ground
            if (MyLauncher != null) {
                Vector3 launcherPos = (MyLauncher.transform.position);
                // Vertical speed is always ±UpDownSpeed, so the missile bobs around launcher
                // height plus TargetGroundOffset rather than settling on it.
                if (launcherPos.y + TargetGroundOffset < transform.position.y) {
                    mRigidbody.velocity = new Vector3(mRigidbody.velocity.x, -UpDownSpeed, mRigidbody.velocity.z);
                }
                else {
                    mRigidbody.velocity = new Vector3(mRigidbody.velocity.x, UpDownSpeed, mRigidbody.velocity.z);
                }
            }
        }
    }

    void StartFlying() {
        mFlying = true;
        flyingTime = 0f;
        // Fixes the weave axis used for missiles that have a target.
        spawnPosition = transform.position;
        var source = GetComponent<AudioSource>();
        source.pitch = UnityEngine.Random.Range(SoundPitchRange.x, SoundPitchRange.y);
        source.Play();

    }

    void OnTriggerEnter(Collider other) {

        // The friendly list applies only when it is non-empty and the owner is a player; a player
        // missile with an empty friendly list uses IgnoreTags instead.
        if (IgnoreTagsFriendly.Length > 0 && (this.MissleOwner == Damageable.DamageType.playerOne || this.MissleOwner == Damageable.DamageType.playerTwo)) {
            foreach (string var in IgnoreTagsFriendly) {
                if (other.CompareTag(var)) {
                    return; // shh..friendly missle
                }
            }
        }
        else {
            foreach (string var in IgnoreTags) {
                if (other.CompareTag(var)) {
                    return; // shh..
                }
            }
        }

        // Any collider not ignored by tag ends the missile, whether or not it carries a
        // Damageable.
        Damageable damageable = other.TryToGetComponent<Damageable>();
        if (damageable != null) {
            //make sure we don't hit friendlies who did fire
            if (this.MissleOwner == Damageable.DamageType.playerOne || this.MissleOwner == Damageable.DamageType.playerTwo ) {
                AIBase friendlyTest = damageable.GetComponent<AIBase>();
                if (friendlyTest != null && friendlyTest.mFriendly) {
                    return;
                }
            }

            damageable.Damage(DamageOnHit, MissleOwner, false, true, false, true);
            // Only objects tagged "enemy" count as a stats hit. The flag is cleared either way, so
            // OnDisable cannot report a miss afterwards.
            if (damageable.gameObject.CompareTag("enemy")) {
                if (countHit){
                    LevelInfo.Instance.CountBullet(MissleOwner, true, true);
                }
                countHit = false;
            }

            VehicleControler vehicle = damageable.gameObject.GetComponent<VehicleControler>();
            // Adds a slow only while the vehicle carries fewer than four SurfaceMods of any type.
            if (StickyEffect && damageable.gameObject.GetComponents<SurfaceMod>().Length < 4 && vehicle != null) {
                SurfaceMod mod = damageable.gameObject.AddComponent<SurfaceMod>();
                mod.Type = SurfaceMod.SurfaceType.slow;
                mod.DecayTime = SurfaceMod.s_Slow_DecayTime;
                vehicle.UpdateSurfaceMods();
            }
        }
        OnImpact.Invoke(this.gameObject);
        CancelInvoke("Decay");
        Decay();
    }

    void Decay() { // spawns an exploding effect.. nades and pots use other things -.-
        // The trail is detached so it can fade on its own; MissleSmoke recycles it one second
        // later.
        if (mSmoke != null) {
            mSmoke.transform.SetParent(null);
            var emission = mSmoke.GetComponent<ParticleSystem>().emission;
            emission.enabled = false;
            mSmoke.GetComponent<MissleSmoke>().StartDecay(1.0f);
        }

        GameObject impact = null;
        // Player-owned missiles use FriendlyImpact when it is set; every other case uses
        // DefaultImpact, and if neither is set nothing is spawned.
        if (FriendlyImpact != null && (MissleOwner == Damageable.DamageType.playerOne || MissleOwner == Damageable.DamageType.playerTwo)) {
            if (FriendlyImpact != null) {
                impact = FriendlyImpact.Spawn(transform.position);
            }
        }
        else if (DefaultImpact != null) {
            impact = DefaultImpact.Spawn(transform.position);
        }

        if (impact != null) {
            var explosion = impact.GetComponent<Explosion>();
            if (explosion != null) {
                explosion.ExplosionOwner = MissleOwner;
                explosion.DontCountToStats = DontCountToStats;
            }
        }
        this.gameObject.Recycle();
    }
}
