/*
 * Flies a pooled projectile by rigidbody velocity, damages Damageable targets it touches, spawns
 * an impact prefab chosen by the hit collider's tag and then returns itself to the object pool.
 * Init sets the launch velocity, an optional random slowdown force, the lifetime timer, owner
 * trails and a raycast prediction of the next Track-layer hit; Update counts distance travelled
 * and calls OnTriggerEnter itself when that predicted hit is reached. OnTriggerEnter either
 * bounces, ignores the collider, or damages and then calls Decay, which stops the body, detaches
 * trails and recycles the object through FinishDecay. Hit/miss statistics run through
 * InitCounting, OnDisable and the shared countHit flag.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

[RequireComponent (typeof(Rigidbody))]
public class DamagingBullet : MonoBehaviour
{
    /// <summary>
    /// Seconds before the end of Lifetime at which the scale flicker starts; Init only starts the
    /// flicker when Lifetime is longer than this, and it also sets how fast the flicker amplitude
    /// grows.
    /// </summary>
    public const float flickerEffectDuration = 1.5f;


#region Inspector

    /// <summary>
    /// Minimum gap per impact prefab, shared by all bullets through _lastSpawnTimes: a prefab
    /// spawned at Time.time 10.0 is skipped until Time.time passes 10.5, unless
    /// IgnoreImpactEffectSpawnTimeLimit is set.
    /// </summary>
    private const float spawnOnlyEveryXSeconds = 0.5f;

    public float Speed;
    public float DamageOnHit;

    /// <summary>
    /// A collider with any of these tags is passed through completely: no damage, no OnImpact, no
    /// effect and no decay.
    /// </summary>
    public string[] IgnoreTags;
    /// <summary>
    /// A collider with any of these tags still counts as an impact (event, effect, decay) but takes
    /// no damage; its Damageable is still remembered and countHit is still cleared.
    /// </summary>
    public string[] DontDamageTags;
    /// <summary>
    /// Seconds until Decay is invoked; zero or less means no timed decay. Also multiplied by Speed
    /// to get the terrain raycast range.
    /// </summary>
    public float Lifetime;
    public float WaitBeforeRecycle;

    // Impact prefabs depending on surface
    public GameObject GroundImpact;
    /// <summary>
    /// Awake maps collider tags to these prefabs; DefaultImpact covers empty or unmapped tags, and
    /// an Explosion on it makes InitCounting skip hit counting.
    /// </summary>
    public GameObject VehicleImpact;
    public GameObject MetalImpact;
    public GameObject WoodImpact;
    public GameObject ShieldImpact;
    public GameObject RockImpact;
    public GameObject TilesImpact;
    public GameObject DefaultImpact; 

    public bool RandomYOrientaion;
    /// <summary>
    /// When set, the bullet keeps flying after hitting an enemy-tagged collider or one on the
    /// Debris, Debris_Trigger or Vehicle layer.
    /// </summary>
    public bool DontDecayOnVehicleHit;
    public bool SlowEffect;
    public bool FireEffect;

    /// <summary>
    /// When a short raycast against BounceLayerMask finds a surface on contact, the bullet reflects
    /// instead of doing any damage or decaying.
    /// </summary>
    public bool BounceOffEnvironment;
    public LayerMask BounceLayerMask;

    public bool UseDecayFlickerEffect;

    [SerializeField]
    private bool UseRaycastToEnsureWallCollision;

    /// <summary>
    /// Init picks the slowdown force between these two bounds; a result of about zero removes the
    /// ConstantForce instead.
    /// </summary>
    [SerializeField]
    private float randomSlowdownForceMinimum;

    [SerializeField]
    private float randomSlowdownForceMaximum;

    /// <summary>
    /// Update detaches trails once speed relative to VelocityOffset drops below 15, and decays the
    /// bullet once forward speed relative to it drops below 0.2.
    /// </summary>
    [SerializeField]
    public bool destroyOnZeroRelativeVelocity;

#endregion


    /// <summary>
    /// Added to the launch velocity in Init and after a bounce; Update subtracts it again to
    /// measure the bullet's relative speed.
    /// </summary>
    public Vector3 VelocityOffset;
    public Vector3 AdditionalVelocity;

    public GameObject[] PlayerOneTrails;
    public GameObject[] PlayerTwoTrails;

    private List<GameObject> AttachedTrails;

    public TrailRenderer TrailToReset;
    /// <summary>
    /// Last positive TrailToReset.time, put back by ResetTrail after OnDisable has set the time to
    /// -1.
    /// </summary>
    private float mTrailTime;

    private Rigidbody mRigidbody;

    /// <summary>
    /// Set by Decay and cleared only by Init; while true, OnTriggerEnter does nothing and Update
    /// does not call Decay again.
    /// </summary>
    private bool mDecaying;
    
    public Damageable.DamageType BulletOwner;

    /// <summary>
    /// Stops one Damageable from being damaged twice by the same bullet, e.g. through several of
    /// its colliders or while passing through with DontDecayOnVehicleHit.
    /// </summary>
    private Damageable previousDamagedEnemy;

    public bool DontCountToStats = false;

    public bool IgnoreImpactEffectSpawnTimeLimit = false;

    /// <summary>
    /// True while this bullet's hit is still uncounted: the first damaging hit records a hit, and
    /// OnDisable records a miss if it is still true.
    /// </summary>
    private bool countHit = true;

    private float travelledDistance;
    /// <summary>
    /// Distance along the velocity to the raycast-predicted terrain hit; any value of zero or less
    /// means no hit is pending.
    /// </summary>
    private float nextCollisionDistance = -1f;
    private Collider nextCollider;

    /// <summary>
    /// Mesh scale taken before the flicker first changes it, so OnEnable can restore it on a reused
    /// pooled instance.
    /// </summary>
    private Vector3? defaultImageScale;

    /// <summary>
    /// Shared by every bullet; -1 means not yet built, and the first Awake sets it to the Track
    /// layer mask.
    /// </summary>
    private static int terrainLayerMask = -1;
    private static Dictionary<GameObject, float> _lastSpawnTimes = new Dictionary<GameObject, float>();

    /// <summary>
    /// UnityEvent that counts listeners added and removed through these methods; because they hide
    /// the base methods with new, calls made through a UnityEvent&lt;GameObject&gt; reference and
    /// persistent listeners are not counted.
    /// </summary>
    [System.Serializable]
    public class BulletImpact : UnityEngine.Events.UnityEvent<GameObject>
    {
        int mListenerCount;

        public int ListenerCount
        {
            get { return mListenerCount; }
        }

        public new void AddListener(UnityEngine.Events.UnityAction<GameObject> call)
        {
            base.AddListener(call);
            mListenerCount++;
        }

        public new void RemoveListener(UnityEngine.Events.UnityAction<GameObject> call)
        {
            base.RemoveListener(call);
            mListenerCount--;
        }
    }

    /// <summary>
    /// Raised with this bullet's GameObject on every impact that passes the bounce, ignore-tag and
    /// friendly-AI checks, before the impact effect spawns.
    /// </summary>
    public BulletImpact OnImpact = new BulletImpact();

    Dictionary<string, GameObject> _impactEffects;

    void Awake()
    {
        // Built per instance, since the prefabs are instance fields; tags missing here fall back
        // to DefaultImpact in SpawnImpactEffect.
        _impactEffects = new Dictionary<string, GameObject>();
        _impactEffects["matTiles"] = TilesImpact;
        _impactEffects["matRock"] = RockImpact;
        _impactEffects["matDirt"] = GroundImpact;
        _impactEffects["riverbed"] = GroundImpact;
        _impactEffects["bomb"] = MetalImpact;
        _impactEffects["matMetal"] = MetalImpact;
        _impactEffects["enemy"] = VehicleImpact;
        _impactEffects["matWood"] = WoodImpact;
        _impactEffects["wood"] = WoodImpact;
        _impactEffects["player"] = VehicleImpact;
        _impactEffects["shield"] = ShieldImpact;
        _impactEffects["playerShield"] = ShieldImpact;

        if (terrainLayerMask == -1)
        {
            string[] terrainLayers = new string[]
            {
                "Track"
            };

            terrainLayerMask = LayerMask.GetMask(terrainLayers);
        }
    }

    void OnDisable()
    {
        // A bullet disabled without ever counting a hit is recorded as a miss; countHit is then
        // cleared so the same bullet is not counted again.
        if(countHit && LevelInfo.Instance != null)
        {
            LevelInfo.Instance.CountBullet(BulletOwner, false, false);
        }

        countHit = false;

        if(TrailToReset != null)
        {
            // OnEnable sees this non-positive time on the next use and schedules ResetTrail to
            // restore mTrailTime after 0.05 seconds.
            TrailToReset.time = -1;
        }

        // Balances the AddBullet call made in Init for enemy bullets.
        if(AnalyticsLogger.IsLogging() && BulletOwner == Damageable.DamageType.enemy)
            AnalyticsLogger.Instance.RemoveBullet();
    }

    void OnEnable()
    {
        // Undoes any flicker scaling left over from the previous use of this pooled instance.
        if(defaultImageScale != null)
        {
            MeshRenderer meshRend = GetComponentInChildren<MeshRenderer>();
            if(meshRend != null)
            {
                Transform image = meshRend.transform;
                image.localScale = defaultImageScale.Value;
            }
        }

        // A zero-delay Invoke runs InitCounting on a later frame instead of now, so
        // DontCountToStats and DefaultImpact set after enabling are taken into account.
        Invoke("InitCounting", 0);

        if(TrailToReset != null)
        {
            // On the first enable the trail time is still positive and is stored; after a recycle
            // it is -1 and gets restored later.
            if(TrailToReset.time > 0)
            {
                mTrailTime = TrailToReset.time;
            }
            else
            {
                Invoke("ResetTrail", 0.05f);
            }
        }
    }

    void ResetTrail()
    {
        if(TrailToReset != null)
        {
            TrailToReset.time = mTrailTime;
        }
    }

    /// <summary>
    /// Decides whether this bullet's hit or miss is counted; when DefaultImpact carries an
    /// Explosion it is not counted here, and SpawnImpactEffect copies DontCountToStats onto spawned
    /// explosions.
    /// </summary>
    void InitCounting()
    {
        if(DontCountToStats)
        {
            countHit = false;
        }
        else
        {
            countHit = true;

            Explosion exp = DefaultImpact != null ? DefaultImpact.GetComponent<Explosion>() : null;
            if(DefaultImpact != null && exp != null)
            {
                countHit = false;
            }
        }
    }

    /// <summary>
    /// Must run after the bullet has been placed and rotated, because the velocity uses
    /// transform.forward. Resets per-shot state, as a pooled instance carries values from its last
    /// use.
    /// </summary>
    public void Init()
    {
        previousDamagedEnemy = null;
        mDecaying = false;

        // Recycles trails left as children from a previous use before attaching fresh ones.
        BulletTrail[] trails = GetComponentsInChildren<BulletTrail>();
        foreach(BulletTrail trail in trails)
        {
            ObjectPoolExtensions.Recycle(trail.gameObject);
        }

        AttachTrails();

        mRigidbody = GetComponent<Rigidbody>();
        // E.g. Speed 100, forward (0,0,1) and VelocityOffset (0,0,20) give a velocity of
        // (0,0,120).
        mRigidbody.velocity = transform.forward * Speed + VelocityOffset + AdditionalVelocity;

        float forceMagnitude = Random.Range(randomSlowdownForceMinimum, randomSlowdownForceMaximum);

        ConstantForce force = GetComponent<ConstantForce>();

        // A force of about zero also removes a ConstantForce left on the pooled object from an
        // earlier shot.
        if (Mathf.Abs(forceMagnitude) < 1e-10)
        {
            if (force != null)
            {
                GameObject.Destroy(force);
            }
        }
        else
        {
            if (force == null)
                force = gameObject.AddComponent<ConstantForce>();
            
            // Ranges from 1 when the bullet flies along the track direction to 2 when it flies
            // across it; e.g. forceMagnitude 10 with a dot product of 0 gives a force of 20
            // against the velocity.
            float angleCorrection = 2 - Mathf.Abs(Vector3.Dot(Sectormap.instance.TrackDirectionAtPosition(transform.position), transform.forward));
            
            force.force = -mRigidbody.velocity.normalized * forceMagnitude * angleCorrection;
        }

        // Drops a Decay still scheduled from this object's previous life.
        CancelInvoke("Decay");

        if(Lifetime > 0)
        {
            if(Lifetime > flickerEffectDuration && UseDecayFlickerEffect)
            {
                StopCoroutine(DecayFlickerEffect());
                StartCoroutine(DecayFlickerEffect());
            }
            Invoke("Decay", Lifetime);
        }

        // Runs after the velocity is set, since the raycast follows the velocity direction.
        GetNextTerrainCollision();

        if (AnalyticsLogger.IsLogging() && BulletOwner == Damageable.DamageType.enemy)
            AnalyticsLogger.Instance.AddBullet();
    }

    /// <summary>
    /// Spawns the owner's trail prefabs as children at the bullet's origin; other owners get none.
    /// </summary>
    private void AttachTrails()
    {
        if(BulletOwner == Damageable.DamageType.playerOne && PlayerOneTrails.Length > 0)
        {
            AttachedTrails = new List<GameObject>();
            for(int i = 0; i < PlayerOneTrails.Length; i++)
            {
                AttachedTrails.Add(ObjectPoolExtensions.Spawn(PlayerOneTrails[i], transform, Vector3.zero, Quaternion.identity));
            }
        }
        else if (BulletOwner == Damageable.DamageType.playerTwo && PlayerTwoTrails.Length > 0)
        {
            AttachedTrails = new List<GameObject>();
            for (int i = 0; i < PlayerTwoTrails.Length; i++)
            {
                AttachedTrails.Add(ObjectPoolExtensions.Spawn(PlayerTwoTrails[i], transform, Vector3.zero, Quaternion.identity));
            }
        }
    }

    /// <summary>
    /// Walks backward so destroyed entries can be removed during the loop, and hands each remaining
    /// trail the rigidbody when detaching it.
    /// </summary>
    private void DetachTrails()
    {
        if(AttachedTrails != null)
        {
            for (int i = AttachedTrails.Count -1; i >= 0; i--)
            {
                if(AttachedTrails[i] == null)
                {
                    AttachedTrails.RemoveAt(i);
                    continue;
                }

                BulletTrail trail = AttachedTrails[i].GetComponent<BulletTrail>();
                if(trail != null)
                {
                    trail.Detach(mRigidbody);
                }
            }
        }
    }

    void Update()
    {

        if(destroyOnZeroRelativeVelocity)
        {
            float tVelocity;
            float tForwardVelocity;

            // E.g. velocity (0,0,30) with VelocityOffset (0,0,20) gives a relative speed of 10,
            // below 15, so trails detach; forward relative speed 10 is above 0.2, so no decay yet.
            tVelocity = (mRigidbody.velocity - VelocityOffset).magnitude;
            tForwardVelocity = Vector3.Dot(mRigidbody.velocity - VelocityOffset, transform.forward);
            if(tVelocity < 15)
            {
                DetachTrails();
            }

            if(tForwardVelocity < 0.2 && !mDecaying)
            {
                Decay();
            }
        }

        // Only active when GetNextTerrainCollision found a Track hit.
        if(nextCollisionDistance > 0)
        {
            Vector3 currentVelocity = mRigidbody.velocity;
            float distanceToEnd = currentVelocity.magnitude * Time.deltaTime;

            travelledDistance += distanceToEnd;

            // Tests one frame ahead: with a hit at 50, 40 already travelled and a step of 5,
            // travelled becomes 45 and 45 + 5 reaches 50, so the bullet is moved 50 - 45 - 0.1 =
            // 4.9 forward, 0.1 short of the hit, and the impact is handled now.
            if(travelledDistance + distanceToEnd >= nextCollisionDistance)
            {
                float positionCorrection = nextCollisionDistance - travelledDistance - 0.1f;

                transform.position += mRigidbody.velocity.normalized * positionCorrection;

                OnTriggerEnter(nextCollider);
            }
        }
    }

    /// <summary>
    /// Range is Speed times Lifetime, e.g. 100 × 2 = 200 units; only the Track layer is tested and
    /// triggers are skipped. Without UseRaycastToEnsureWallCollision it only clears the pending
    /// hit.
    /// </summary>
    public void GetNextTerrainCollision()
    {
        nextCollisionDistance = -1;

        
        if(UseRaycastToEnsureWallCollision)
        {
            travelledDistance = 0;
            nextCollider = null;
            RaycastHit hit;
            float potentialDistance = Speed * Lifetime;

            if (Physics.Raycast(transform.position, mRigidbody.velocity.normalized, out hit, potentialDistance, terrainLayerMask, QueryTriggerInteraction.Ignore))
            {
                nextCollisionDistance = hit.distance;
                nextCollider = hit.collider;
            }
        }
    }


   /// <summary>
   /// Checks run in this order: decaying guard, bounce, ignore tags, damage, OnImpact, impact
   /// effect, then decay unless DontDecayOnVehicleHit applies.
   /// </summary>
   void OnTriggerEnter (Collider other)
   {
        if(mDecaying)
        {
            return;
        }

        RaycastHit hit;

        if(BounceOffEnvironment)
        {
            bool didHit = false;

            // Three 2-unit rays: one along the velocity starting a unit behind, then two along
            // forward starting a unit back and a unit to either side; the first that hits is used.
            if (Physics.Raycast(transform.position - mRigidbody.velocity.normalized, mRigidbody.velocity.normalized, out hit, 2, (int)BounceLayerMask))
            {
                didHit = true;
            }
            else if (Physics.Raycast(transform.position - transform.forward + transform.right, transform.forward, out hit, 2, (int)BounceLayerMask))
            {
                didHit = true;
            }
            else if (Physics.Raycast(transform.position - transform.forward - transform.right, transform.forward, out hit, 2, (int)BounceLayerMask))
            {
                didHit = true;
            }

            if (didHit)
            {
                // Moves the bullet 2 units back from the hit point along its old direction before
                // turning it.
                transform.position = hit.point - mRigidbody.velocity.normalized * 2;
                Vector3 reflectedForward = Vector3.Reflect(transform.forward, hit.normal);

                // A normal whose upward part is below 0.45 means a surface steeper than about 63
                // degrees from horizontal.
                if(Vector3.Dot(hit.normal, Vector3.up) < 0.45)
                {
                    // if the wall is mostly vertical then simulate a bounce
                    // off vertical walls (treat floor as flat)
                    reflectedForward = Vector3.ProjectOnPlane(reflectedForward, Vector3.up);
                }

                // set bullet to point in new direction
                transform.LookAt(transform.position + reflectedForward);

                // apply new velocity to rigidbody
                mRigidbody.velocity = transform.forward * Speed + VelocityOffset + AdditionalVelocity;

                // spawn impact effect 
                SpawnImpactEffect(other);

                // Predicts the next terrain hit along the new direction; a bounce returns here
                // without damage or decay.
                GetNextTerrainCollision();

                return;
            }
        }

        for(int i = 0; i < IgnoreTags.Length; i++)
        {
            if(other.gameObject.CompareTag(IgnoreTags[i]))
            {
                return;
            }
        }

        bool dontDamage = false;
        for(int i = 0; i < DontDamageTags.Length; i++)
        {
            if(other.gameObject.CompareTag(DontDamageTags[i]))
            {
                dontDamage = true;
                break;
            }
        }

        Damageable enemy = other.TryToGetComponent<Damageable>();

        // A Damageable already damaged by this bullet is skipped here but still gets the event,
        // effect and decay below.
        if (enemy != null && enemy != previousDamagedEnemy)
        {
            // Player bullets leave friendly AI alone entirely, returning before the event, effect
            // and decay.
            if (BulletOwner == Damageable.DamageType.playerOne || BulletOwner == Damageable.DamageType.playerTwo)
            {
                var AI = enemy.GetComponent<AIBase>();

                if (AI != null && AI.mFriendly)
                    return;
            }

            previousDamagedEnemy = enemy;

            if (!dontDamage)
            {
                // Fire bullets add heat through a FlameThrowerDamage component created on demand;
                // targets with DirectFireDamage take scaled damage instead, e.g. 10 × 0.5 = 5, and
                // invincible targets without it fall to the plain Damage call.
                if(FireEffect && !enemy.DirectFireDamage && !enemy.isInvincible())
                {
                    FlameThrowerDamage flame = enemy.gameObject.GetComponent<FlameThrowerDamage>();
                    if(flame == null)
                    {
                        flame = enemy.gameObject.AddComponent<FlameThrowerDamage>();
                    }
                    enemy.flameThrowerDmg = flame;
                    flame.SetDamageable(enemy);
                    flame.IncreaseHeat(DamageOnHit, BulletOwner);
                }
				else if(FireEffect && enemy.DirectFireDamage)
				{
					enemy.Damage(DamageOnHit * enemy.DirectFireDamageFactor, BulletOwner, false, false, false, true);
				}
                else
                {
                    enemy.Damage(DamageOnHit, BulletOwner, false, false, false, true);
                }
                
                // Only the first damaging hit while countHit is still true is recorded as a hit.
                if(countHit)
                {
                    LevelInfo.Instance.CountBullet(BulletOwner, true, false);
                }
            }

            // Cleared even for DontDamageTags targets, so OnDisable will not record a miss for
            // this bullet.
            countHit = false;
        }

        // Cancels the predicted terrain hit so Update does not trigger it again.
        nextCollisionDistance = -1;

        // Invoke UnityEvent
        OnImpact.Invoke(gameObject);

        // Spawn impact effect 
        SpawnImpactEffect(other);

        if (DontDecayOnVehicleHit)
        {
            if (other.CompareTag("enemy") || other.gameObject.layer == LayerMask.NameToLayer("Debris") || other.gameObject.layer == LayerMask.NameToLayer("Debris_Trigger") || other.gameObject.layer == LayerMask.NameToLayer("Vehicle"))
            {
                return;
            }
        }

        // Clean up
        StopCoroutine(DecayFlickerEffect());
        // Stops the bullet, and recycles it immediately or after WaitBeforeRecycle.
        Decay();
   }

    /// <summary>
    /// Enemy bullets hitting a child of a TitancountPhase3 spawn no effect. The prefab is chosen by
    /// tag, and each prefab is throttled by spawnOnlyEveryXSeconds.
    /// </summary>
    private void SpawnImpactEffect(Collider other)
    {
        if (BulletOwner == Damageable.DamageType.enemy
            && other.transform.parent != null
            && other.transform.parent.GetComponent<TitancountPhase3>() != null)
            return;

        GameObject impactPrefab;
        if(string.IsNullOrEmpty(other.tag) || !_impactEffects.TryGetValue(other.tag, out impactPrefab))
        {
            impactPrefab = DefaultImpact;
        }

        if (impactPrefab != null)
        {
            // TryGetValue writes 0 for a prefab not yet in the dictionary, so its first spawn
            // needs Time.time above 0.5.
            float lastSpawnTime = -1;
            _lastSpawnTimes.TryGetValue(impactPrefab, out lastSpawnTime);

            if (IgnoreImpactEffectSpawnTimeLimit || Time.time > lastSpawnTime + spawnOnlyEveryXSeconds)
            {
                GameObject impact = ObjectPoolExtensions.Spawn(impactPrefab, transform.position);

                // Shield impacts take the bullet's rotation and become children of the shield,
                // keeping their world position.
                if (other.CompareTag("shield") || other.CompareTag("playerShield"))
                {
                    impact.transform.localRotation = transform.rotation;
                    impact.transform.SetParent(other.transform, true);
                }

                if (impact != null)
                {
                    Explosion expl = impact.GetComponent<Explosion>();
                    if (expl != null)
                    {
                        // Passes ownership on so an explosion or puddle's effects are attributed
                        // to this bullet's owner.
                        expl.ExplosionOwner = BulletOwner;
                        expl.DontCountToStats = DontCountToStats;
                    }

                    GreenPuddle puddle = impact.GetComponent<GreenPuddle>();
                    if(puddle != null)
                    {
                        puddle.PuddleOwner = BulletOwner;
                    }

                    if (RandomYOrientaion)
                    {
                        impact.transform.Rotate(Vector3.up, Random.Range(-180f, 180f));
                    }                    
                }

                _lastSpawnTimes [impactPrefab] = Time.time;
            }
        }
    }


   /// <summary>
   /// Waits until flickerEffectDuration before the end of Lifetime, then pulses the mesh scale
   /// every frame until the coroutine is stopped or the object is disabled. sin(6πt) gives three
   /// pulses a second, and the amplitude grows from 0.25 at t = 0 to 0.5 at t = 1.5, so the scale
   /// swings between 0.5 and 1.5 times the default by the end.
   /// </summary>
   IEnumerator DecayFlickerEffect()
   {
       yield return new WaitForSeconds(Lifetime - flickerEffectDuration);

       MeshRenderer meshRend = GetComponentInChildren<MeshRenderer>();
       if(meshRend != null)
       {
           Transform image = meshRend.transform;
           if(defaultImageScale == null)
           {
               defaultImageScale = image.localScale;
           }
       
           float time = 0;
           while(1 == 1)
           {
                time += Time.deltaTime;
                image.localScale = defaultImageScale.Value * (1 + Mathf.Sin(time * 6 * Mathf.PI) * 0.5f * ((time * 0.5f/flickerEffectDuration) + 0.5f));
                yield return null;
           }
       }
   }


   //! Stops the bullet and returns it to the pool, after WaitBeforeRecycle seconds if set
   void Decay()
   {
        // Removes the timed Decay so it does not run again after a hit has already started decay.
        CancelInvoke("Decay");

        DetachTrails();

       // From here on OnTriggerEnter returns at once, and Update no longer calls Decay.
       mDecaying = true;
       if (mRigidbody != null)
       {
           mRigidbody.velocity = Vector3.zero;
       }


        if (WaitBeforeRecycle <= 0)
        {
            FinishDecay();
        }
        else
        {
            Invoke("FinishDecay", WaitBeforeRecycle);
        }

   }

   /// <summary>
   /// Returns the bullet to the pool; the resulting OnDisable records a miss if no hit was counted.
   /// </summary>
   void FinishDecay()
   {
       StopCoroutine(DecayFlickerEffect());
       ObjectPoolExtensions.Recycle(gameObject);
   }

}
