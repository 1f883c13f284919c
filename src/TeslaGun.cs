/*
 * Fires lightning arcs from ArcOrigins at the nearest enemies inside its trigger, or at wandering
 * random points when there are too few. Trigger callbacks, including the _ext forwards, keep
 * mTargets sorted nearest first, and PickTargets hands the first NumberOfArcs entries to arcs.
 * Shoot checks cooldown and pressure, damages targets, attaches TeslaCharges and fires
 * TouchTriggers along each arc. Update and updateArcPositions keep line ends on targets or on
 * points moved by the RandomizePositions coroutine. Awake builds two spare arcs for split fire,
 * and Start needs a mesh, box or sphere collider in children.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TeslaGun : MonoBehaviour
{
    public LayerMask EvironmentLayermask;
    public Transform[] ArcOrigins;
    /// <summary>
    /// Arcs used per shot; changed at runtime by SetNumberOfArcs, while BaseNumberOfArcs keeps the
    /// value it had in Awake.
    /// </summary>
    public int NumberOfArcs = 1;
    public float Damage;
    public float Cooldown = 0.5f;
    public float ConsumePressure = 20f;
    /// <summary>
    /// Upper limit of TeslaCharge children per target; a new charge is added only while fewer
    /// exist.
    /// </summary>
    public int MaxCharges;
    public ParticleSystem[] MuzzleParticles;
    public GameObject ImpactPrefab;
    public GameObject TeslaChargePrefab;
    public LineRenderer LightningArcPrefab;
    /// <summary>
    /// Candidate targets sorted nearest first; arc i takes entry i.
    /// </summary>
    private List<Damageable> mTargets = new List<Damageable>();
    private int BaseNumberOfArcs = 1;
    private Animator mArcAnimator;
    private Animator mArcAnimator2;
    [HideInInspector]
    public AudioSource mAudio;
    public Damageable.DamageType GunOwner;
    /// <summary>
    /// Set by power-ups; it scales Damage on direct hits only, not the damage of charges.
    /// </summary>
    [HideInInspector]
    public float DamageMultiplier = 1f;
    private PlayerInformation mInfo;
    public PlayerInformation PlayerInfo
    {
        get { return mInfo; }
    }

    //Fields from gun.
    private bool lastShotEnemyHit;
    /// <summary>
    /// Set by Shoot and cleared in LateUpdate, so Update does not re-pick targets in the frame of a
    /// shot.
    /// </summary>
    private bool shotFiredThisFrame;

    private MeshCollider meshCollider;
    private BoxCollider boxCollider;
    private SphereCollider sphereCollider;
    private Collider anyCollider;
    /// <summary>
    /// Scales the mesh collider's local scale into the bounds used for random arc end points.
    /// </summary>
    public float meshColliderBoundScaleFactor = 4f;
    /// <summary>
    /// Ratio of the bounds' half-width to half-depth; multiplied by a z value it gives the cone's
    /// half-width at that depth.
    /// </summary>
    private float meshColliderConeAngle;
    private Bounds meshColliderBounds;

    /// <summary>
    /// Time.time after which the next shot is allowed; TeslaAsSecondary reads it to report cooldown
    /// progress.
    /// </summary>
    public float CooldownDoneTime
    {
        get;
        private set;
    }

    /// <summary>
    /// Per-arc state: line renderer, its animator, random fallback end point, assigned target and
    /// origin.
    /// </summary>
    struct ArcStuff
    {
        public LineRenderer ArcLine;
        public Animator ArcAnimator;
        public Transform RandomTarget;
        public Damageable CurrentTarget;
        public Transform Origin;
    }
    ArcStuff[] LightningArcs;

    void OnEnable()
    {
        mAudio = GetComponent<AudioSource>();
    }

    void OnDisable()
    {
        // Clears a pending cooldown, so the gun can fire as soon as it is enabled again.
        CooldownDoneTime = Time.time;
    }

    void Awake()
    {
        mInfo = GetComponentInParent<PlayerInformation>();

        BaseNumberOfArcs = NumberOfArcs;
        // Two extra arcs are created up front so SetSplitFire can add two without instantiating
        // later; NumberOfArcs 1 builds 3 arcs, with origins taken round-robin from ArcOrigins,
        // which therefore needs at least one entry.
        LightningArcs = new ArcStuff[NumberOfArcs + 2];

        for (int i = 0; i < LightningArcs.Length; ++i)
        {
            LightningArcs[i].ArcLine = (LineRenderer)Instantiate(LightningArcPrefab);
            LightningArcs[i].ArcLine.transform.SetParent(transform, false);

            GameObject rndTarget = new GameObject("RandomTarget" + i.ToString());
            rndTarget.transform.SetParent(transform);
            LightningArcs[i].RandomTarget = rndTarget.transform;
            LightningArcs[i].ArcAnimator = LightningArcs[i].ArcLine.GetComponent<Animator>();
            LightningArcs[i].Origin = ArcOrigins[i % ArcOrigins.Length];
        }
    }

    void Start()
    {
        mInfo = GetComponentInParent<PlayerInformation>();

        meshCollider = GetComponentInChildren<MeshCollider>();
        boxCollider = GetComponentInChildren<BoxCollider>();
        sphereCollider = GetComponentInChildren<SphereCollider>();

        if (meshCollider != null)
        {
            // Bounds are built in local space from the collider's position and scale, not from the
            // mesh itself.
            meshColliderBounds = new Bounds(meshCollider.transform.localPosition, meshCollider.transform.localScale * meshColliderBoundScaleFactor);
            meshColliderConeAngle = (meshColliderBounds.extents.x / meshColliderBounds.extents.z);
        }

        if (mInfo != null)
        {
            // With a parent player, damage is credited to that player's number, replacing the
            // inspector value.
            GunOwner = ((mInfo.playerNumber == PlayerInformation.PlayerNumber.one) ? Damageable.DamageType.playerOne : Damageable.DamageType.playerTwo);
        }
        // The collider references must be set before this starts, since the coroutine reads them
        // once to fix its ranges.
        StartCoroutine(RandomizePositions());
    }

    void OnTriggerEnter(Collider other)
    {
        // Objects whose name contains pipeline are targetable too; updateArcPositions aims arcs at
        // their child effect.
        if (other.gameObject.CompareTag("enemy") || other.gameObject.name.Contains("pipeline"))
        {
            Damageable dmg = CarrotHelper.TryToGetComponent<Damageable>(other);
            if (dmg != null && !mTargets.Contains(dmg))
            {
                AIBase ai = dmg.GetComponentInParent<AIBase>();
                // Damageables under an AI marked friendly are never added.
                if (ai == null || ai.mFriendly == false)
                {
                    mTargets.Add(dmg);

                    // Subscribing lets a dying target drop out of the list; OnTriggerExit
                    // unsubscribes.
                    dmg.PublicOnDiedEvent += OnDamageableDied;

                    // The list is sorted only when a target is added, by squared distance, with
                    // destroyed entries placed last; later movement does not reorder it until the
                    // next addition.
                    mTargets.Sort((Damageable dmg1, Damageable dmg2) =>
                    {
                        float dist1 = (dmg1 != null) ? CarrotHelper.DistanceSquared(dmg1.transform.position, transform.position) : System.Single.MaxValue;
                        float dist2 = (dmg2 != null) ? CarrotHelper.DistanceSquared(dmg2.transform.position, transform.position) : System.Single.MaxValue;
                        if (dist1 < dist2)
                            return -1;
                        else
                            return 1;
                    });
                }
            }
        }
    }

    public void RemoveEnemy(Damageable dmg)
    {
        if (dmg != null && mTargets.Contains(dmg))
        {
            mTargets.Remove(dmg);
        }
    }

    private void OnDamageableDied(Damageable damageable)
    {
        mTargets.Remove(damageable);
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("enemy") || other.gameObject.name.Contains("pipeline"))
        {
            Damageable dmg = CarrotHelper.TryToGetComponent<Damageable>(other);
            if (dmg != null)
            {
                mTargets.Remove(dmg);
                dmg.PublicOnDiedEvent -= OnDamageableDied;
            }
        }
    }
    /// <summary>
    /// Public forwards let another component feed contacts into the same target list.
    /// </summary>
    public void OnTriggerEnter_ext(Collider other)
    {
        this.OnTriggerEnter(other);
    }
    public void OnTriggerExit_ext(Collider other)
    {
        this.OnTriggerExit(other);
    }
    // Update is called once per frame
    void Update()
    {
        if (!shotFiredThisFrame)
        {
            // Between shots, targets are refreshed only while animator layer 1 is not in TeslaOn,
            // so a visible arc keeps its target.
            bool teslaOn = LightningArcs[0].ArcAnimator.GetCurrentAnimatorStateInfo(1).IsName("TeslaOn");
            if (teslaOn == false)
            {
                PickTargets();
            }
        }
        // After the cooldown, ends follow targets or random points. During the cooldown after a
        // hit, targeted arcs keep tracking. After a miss, only the start point moves, so the arc
        // stays where it struck.
        if (CooldownDoneTime < Time.time)
        {
            lastShotEnemyHit = false;
            updateArcPositions();
        }
        else if (lastShotEnemyHit)
        {
            updateArcPositions();
        }
        else
        {
            for (int i = 0; i < NumberOfArcs; ++i)
            {
                LightningArcs[i].ArcLine.SetPosition(0, LightningArcs[i].Origin.position);
            }
        }
    }
    void LateUpdate()
    {
        // Runs after every Update, so a shot made anywhere this frame blocks target picking only
        // for this frame.
        shotFiredThisFrame = false;
    }

    void updateArcPositions()
    {
        for (int i = 0; i < NumberOfArcs; ++i)
        {
            LightningArcs[i].ArcLine.SetPosition(0, LightningArcs[i].Origin.position);
            LightningArcs[i].ArcAnimator.SetBool("target", LightningArcs[i].CurrentTarget != null);
            if (LightningArcs[i].CurrentTarget != null)
            {
                if (LightningArcs[i].CurrentTarget.gameObject.name.Contains("pipeline"))
                {
                    LightningArcs[i].ArcLine.SetPosition(1, getPipeTeslaTargetPosition(LightningArcs[i].CurrentTarget.transform));
                }
                else
                    LightningArcs[i].ArcLine.SetPosition(1, LightningArcs[i].CurrentTarget.transform.position);
            }
            else if (!lastShotEnemyHit)
            {
                // While a hit shot's cooldown runs, arcs without a target keep their old end point
                // instead of jumping to the random point.
                LightningArcs[i].ArcLine.SetPosition(1, LightningArcs[i].RandomTarget.position);
            }
        }
    }
    private Vector3 getPipeTeslaTargetPosition(Transform target)
    {
        // The list includes the target's own transform; among names containing the fountain
        // marker, the child nearest this gun wins, so fountains 3 and 5 units away pick the one at
        // 3.
        Transform[] children = target.GetComponentsInChildren<Transform>();

        //search for io cluster water children
        float nearestDist = float.MaxValue;
        Transform nearestWater = null;
        foreach (var child in children)
        {
            float dist = Vector3.Distance(transform.position, child.position);
            if (child.gameObject.name.Contains("steamfountain_small_white") && dist < nearestDist)
            {
                nearestDist = dist;
                nearestWater = child;
            }
        }

        if (nearestWater != null)
        {
            return nearestWater.position;
        }

        //return the pipeline itself if target has no children io cluster

        return target.position;
    }

    /// <summary>
    /// Ranges are fixed once from the first collider found, checking mesh, then box, then sphere;
    /// only the mesh case recomputes x for each sample.
    /// </summary>
    IEnumerator RandomizePositions()
    {

        float RandomTargetMinX = 0;
        float RandomTargetMaxX = 0;
        float RandomTargetMinZ;
        float RandomTargetMaxZ;

        if (meshCollider != null)
        {
            anyCollider = meshCollider;

            // On this one level the mesh and sphere cases get equal minimum and maximum z, so
            // random points lie on the far face.
            if (LevelInfo.Instance.WorldMapLevelIndex == (int)GameParameters.WorldMapLevels.JacobsLevel)
            {
                RandomTargetMinZ = meshColliderBounds.center.z + meshColliderBounds.extents.z;
            }
            else
            {
                RandomTargetMinZ = meshColliderBounds.center.z - meshColliderBounds.extents.z;
            }
            RandomTargetMaxZ = meshColliderBounds.center.z + meshColliderBounds.extents.z;
        }
        else if (boxCollider != null)
        {
            anyCollider = boxCollider;

            RandomTargetMinX = boxCollider.center.x - (boxCollider.size.x / 2);
            RandomTargetMaxX = boxCollider.center.x + (boxCollider.size.x / 2);
            if (LevelInfo.Instance.WorldMapLevelIndex == (int)GameParameters.WorldMapLevels.JacobsLevel)
            {
                RandomTargetMinZ = boxCollider.center.z + boxCollider.size.z;
            }
            else
            {
                // The default box range starts a quarter of the depth behind centre and ends at
                // the front face; centre 0 and depth 8 give z from -2 to 4.
                RandomTargetMinZ = boxCollider.center.z - (boxCollider.size.z / 4f);
            }
            RandomTargetMaxZ = boxCollider.center.z + (boxCollider.size.z / 2);
        }
        else if (sphereCollider != null)
        {
            anyCollider = sphereCollider;

            RandomTargetMinX = sphereCollider.center.x - sphereCollider.radius;
            RandomTargetMaxX = sphereCollider.center.x + sphereCollider.radius;
            if (LevelInfo.Instance.WorldMapLevelIndex == (int)GameParameters.WorldMapLevels.JacobsLevel)
            {
                RandomTargetMinZ = sphereCollider.center.z + sphereCollider.radius;
            }
            else
            {
                // The default sphere range runs from half a radius behind centre to the front;
                // radius 4 at centre 0 gives z from -2 to 4.
                RandomTargetMinZ = sphereCollider.center.z - (sphereCollider.radius / 2);
            }
            RandomTargetMaxZ = sphereCollider.center.z + sphereCollider.radius;
        }
        else
        {
            // Throwing here ends the coroutine, so arcs never receive random end points.
            throw new System.Exception("TeslaGun needs a Mesh-, Box- or SphereCollider to do its job!");
        }

        while (true)
        {

            // New random end points every 0.2 to 0.5 s, and only for the arcs in use.
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 0.5f));
            for (int arcIndex = 0; arcIndex < NumberOfArcs; ++arcIndex)
            {
                float RandomTargetZ = UnityEngine.Random.Range(RandomTargetMinZ, RandomTargetMaxZ);
                // The mesh case forms a cone where the x spread grows with z; a ratio of 0.5 and z
                // of 6 give x within centre plus or minus 3.
                if (meshCollider != null)
                {
                    //cone
                    RandomTargetMinX = meshColliderBounds.center.x - (RandomTargetZ * meshColliderConeAngle);
                    RandomTargetMaxX = meshColliderBounds.center.x + (RandomTargetZ * meshColliderConeAngle);
                }
                float RandomTargetX = UnityEngine.Random.Range(RandomTargetMinX, RandomTargetMaxX);

                // Local to this gun, with y always 0.
                Vector3 pos = new Vector3(RandomTargetX, 0, RandomTargetZ);
                LightningArcs[arcIndex].RandomTarget.localPosition = pos;
            }
        }
    }
    void PickTargets()
    {
        for (int i = 0; i < NumberOfArcs; ++i)
        {
            // Arcs beyond the number of targets get none and fall back to random ends; 3 arcs and
            // 1 target leave arcs 1 and 2 without a target.
            if (mTargets.Count > i)
            {
                LightningArcs[i].CurrentTarget = mTargets[i];
            }
            else
            {
                LightningArcs[i].CurrentTarget = null;
            }
        }
    }

    public void Shoot(bool isPrimary)
    {
        if (CooldownDoneTime < Time.time)
        {
            // With an owner, a primary shot still fires without enough pressure, with a cooldown
            // 1.5 times longer. A secondary shot is refused instead.
            float CooldownFactor = 1;
            // Without a PlayerInformation parent no pressure is consumed and the normal cooldown
            // applies.
            if (mInfo != null)
            {
                if (isPrimary)
                {
                    if (!mInfo.TryToConsumePressure(ConsumePressure))
                    {
                        CooldownFactor = 1.5f;
                    }
                }
                else
                {
                    if (!mInfo.TryToConsumePressure(ConsumePressure))
                    {
                        return;
                    }
                }
            }
            // Cooldown 0.5 after a failed primary pressure check gives 0.75 s.
            CooldownDoneTime = Time.time + Cooldown * CooldownFactor;
            // Targets are re-picked and line ends placed before the effects, so damage and impacts
            // use this frame's positions.
            PickTargets();
            updateArcPositions();
            FireLightningArc();
            shotFiredThisFrame = true;
            lastShotEnemyHit = false;
            for (int i = 0; i < NumberOfArcs; ++i)
            {
                LightningArcs[i].ArcAnimator.SetTrigger("shoot");
                Vector3 dir;
                if (LightningArcs[i].CurrentTarget != null)
                {
                    HitTarget(LightningArcs[i].CurrentTarget);

                    dir = LightningArcs[i].CurrentTarget.transform.position - transform.position;
                    // A hit on any arc sets the flag that holds untargeted arcs in place during
                    // the cooldown.
                    lastShotEnemyHit = true;
                }
                else
                {
                    ImpactPrefab.Spawn(LightningArcs[i].RandomTarget.position);
                    dir = LightningArcs[i].RandomTarget.position - transform.position;
                }
                // Casts along each arc, counting triggers, and fires every TouchTrigger crossed
                // using the collider picked in RandomizePositions.
                var hits = Physics.RaycastAll(transform.position, dir, dir.magnitude, EvironmentLayermask, QueryTriggerInteraction.Collide);
                for (int j = 0; j < hits.Length; ++j)
                {
                    TouchTrigger t = hits[j].collider.GetComponent<TouchTrigger>();
                    if (t != null)
                    {

                        t.InvokeTriggerEnter(anyCollider);
                    }
                }
            }
        }
    }

    void HitTarget(Damageable target)
    {
        Debug.Log("multiplier: " + DamageMultiplier);
        target.Damage(Damage * DamageMultiplier, GunOwner);
        if (mInfo != null) LevelInfo.Instance.CountBullet(GunOwner, true);
        ImpactPrefab.Spawn(target.transform.position);
        // Counts charges already parented to the target; with MaxCharges 3 and 3 attached, none is
        // added but the damage still applies.
        var charges = target.transform.GetComponentsInChildren<TeslaCharge>();
        if (charges.Length < MaxCharges)
        {
            GameObject obj = TeslaChargePrefab.Spawn(target.transform.position);
            TeslaCharge charge = obj.GetComponent<TeslaCharge>();
            if (charge != null)
            {
                // The charge takes the gun owner, so its tick damage is credited like the direct
                // hit.
                charge.ChargeDamageType = GunOwner;
                charge.AttachToDamageable(target);
            }
        }
    }

    void FireLightningArc()
    {
        if (mInfo != null) LevelInfo.Instance.CountBullet(GunOwner, false);
        // Random pitch makes repeated shots sound different.
        mAudio.pitch = Random.Range(0.75f, 1.25f);
        mAudio.Play();

        for (int i = 0; i < MuzzleParticles.Length; ++i)
        {
            MuzzleParticles[i].Play();
        }
    }

    //used to change arc type (idle shots)
    public void SetLightningArcMaterial(Material mat)
    {
        // Covers all arcs, including spare inactive ones, so arcs enabled later by split fire show
        // the same material.
        for (int i = 0; i < LightningArcs.Length; ++i)
        {
            LightningArcs[i].ArcLine.material = mat;
        }
    }

    public void SetNumberOfArcs(int numberOfArcs)
    {
        // Clamped to the arcs that exist; with 3 built, a request for 5 gives 3, and line objects
        // past the count are deactivated.
        numberOfArcs = Mathf.Min(LightningArcs.Length, numberOfArcs);
        NumberOfArcs = numberOfArcs;
        for (int i = 0; i < LightningArcs.Length; ++i)
        {
            LightningArcs[i].ArcLine.gameObject.SetActive(i < NumberOfArcs);
        }
    }

    public void SetSplitFire(bool active)
    {
        // Adds two to the current count, so it relies on the two spare arcs; turning it off
        // returns to BaseNumberOfArcs.
        if (active)
            SetNumberOfArcs(NumberOfArcs + 2);
        else
            SetNumberOfArcs(BaseNumberOfArcs);
    }
}
