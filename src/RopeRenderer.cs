/*
 * Draws and manages a grappling rope from this object to a flying hook, and then to whatever the
 * hook connects to. OnEnable launches the Hook rigidbody, builds a VectorLine spline over the
 * ordered transform list mLineNodeTransforms and schedules HookMiss; while the hook flies, Update
 * spawns chasing rope nodes and redraws the spline every frame. HookConnect collapses the rope to
 * two ends and either makes the vehicle pulled by the target or starts repeated draining.
 * Disconnect, reached from a miss, a range or sectormap check or a vanished target, starts Decay,
 * which fades the width and then calls RecycleHook.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;
using System.Collections;

public class RopeRenderer : MonoBehaviour {

    public delegate void DisconnectDelegate();

    /// <summary>
    /// Its velocity magnitude seeds the speed of new rope nodes, and its GameObject must carry a
    /// VehicleControler, because PulledBy is called on it in HookConnect for non-drainers and in
    /// every Disconnect that gets past the guard.
    /// </summary>
    public Rigidbody ParentVelocityReference;
    /// <summary>
    /// When true, a connected rope breaks as soon as the player's sectormap y passes the target's,
    /// or either sectormap y is negative.
    /// </summary>
    public bool DisconnectIfTargetOvertaken = true;
    public Rigidbody Hook;
    /// <summary>
    /// Launch speed of the hook; each spawned node also gets it as MaxSpeed and twice it as
    /// acceleration.
    /// </summary>
    public float Speed;
    public Material RopeMaterial;
    public float RopeWidth;
    /// <summary>
    /// Extra hook travel needed before the next node spawns, measured from the hook distance at the
    /// previous spawn.
    /// </summary>
    public float DistancePerNode;
    public GameObject RopeNodePrefab;
    /// <summary>
    /// Cycled in order, one offset per spawned node and wrapping back to index 0; indexing means it
    /// needs at least one entry once nodes spawn.
    /// </summary>
    public Vector3[] NodeSpawnOffsets;
    /// <summary>
    /// Spline segment count; the line holds Segments + 1 points.
    /// </summary>
    public int Segments;
    public float MaxRopeLength;
    public bool IsDrainer;
    public Material DrainerMaterial;
    /// <summary>
    /// The per-second drain rates are turned into per-interval amounts in Start.
    /// </summary>
    public float PressureDrainedPerSecond;
    public float HealthDrainedPerSecond;
    public float DrainingInterval;
    public float DrainingDamage;
    public bool LoveEffect;
    [HideInInspector]
    public PlayerInformation PlayerInfo;
    [HideInInspector]
    public Damageable.DamageType Owner;

    public BoxCollider DamageTrigger;
    public ParticleSystem RopeParticles;
    /// <summary>
    /// Invoked at the very end of Disconnect, after Decay has been started.
    /// </summary>
    public DisconnectDelegate OnDisconnect;

    /// <summary>
    /// Null while the hook flies and after a miss; non-null means connected, which isConnected
    /// reports.
    /// </summary>
    private Transform mConnectedTarget;
    private Damageable mConnectedDamageable;

    private Vector3 mInitialHookPosition;

    private VectorLine mLine;
    /// <summary>
    /// Hook distance at the moment the last node spawned, so a node appears every DistancePerNode
    /// of further travel.
    /// </summary>
    private float mPrevHookDistance;
    /// <summary>
    /// Ordered from this transform at index 0 to the hook or target at the end; AddNode inserts at
    /// index 1, so the newest node always sits next to this end.
    /// </summary>
    private List<Transform> mLineNodeTransforms = new List<Transform>();
    private List<Vector3> mLineNodePositions = new List<Vector3>();
    private int mSpawnOffsetIndex;
    /// <summary>
    /// Set after every connected frame, so a target that becomes null (destroyed) is noticed by the
    /// next Update and disconnects the rope.
    /// </summary>
    private bool mPreviouslyConnected;
    private bool mHookMissed;
    private float mPressureDrainedPerInterval;
    private float mHealthDrainedPerInterval;

    private GrapplingHookGun mHookGun;
    private Transform buggyTransform;

    /// <summary>
    /// True from the first line of Decay until just before RecycleHook; it blocks repeated
    /// Disconnect calls and makes OnDisable recycle at once.
    /// </summary>
    private bool decayingCR = false;


    void Start() {
        // For example, 4 pressure per second at a DrainingInterval of 0.5 gives 2 pressure per
        // DrainPressure call.
        mPressureDrainedPerInterval = PressureDrainedPerSecond * DrainingInterval;
        mHealthDrainedPerInterval = HealthDrainedPerSecond * DrainingInterval;

        // Requires a parent carrying a GrapplingHookGun; HookMiss and Disconnect call ShowHook on
        // it.
        mHookGun = transform.parent.GetComponent<GrapplingHookGun>();
    }

    void OnEnable() {
        // Leftover nodes from an earlier activation are recycled before the lists are replaced.
        if (mLineNodeTransforms.Count > 0) {
            DestroyAllRopeNodes();
        }
        mLineNodePositions = new List<Vector3>();
        mLineNodeTransforms = new List<Transform>();
        mLineNodeTransforms.Add(transform);
        mLineNodeTransforms.Add(Hook.transform);
        // The rope starts as just two points, this object and the hook.
        TransferNodePositions();

        // Stored so the hook can be put back at its launch point after the line is set up below.
        mInitialHookPosition = Hook.transform.position;
        Hook.velocity = Hook.transform.forward * Speed;

        if (VectorLine.canvas3D != null) {
            VectorLine.canvas3D.transform.position = Vector3.zero;
        }

        //without resolutionscaling the lines would be much too thin at high resolutions
        float scaleFactor = (Screen.width / 1024f);
        // For example, a screen 2048 pixels wide gives a factor of 2, so a RopeWidth of 3 draws 6
        // wide.
        mLine = new VectorLine("Rope", new Vector3[Segments + 1], RopeMaterial, RopeWidth * scaleFactor, LineType.Continuous, Joins.Weld);
        mLine.MakeSpline(mLineNodePositions.ToArray(), Segments, false);
        mLine.continuousTexture = false;
        mLine.Draw3D();

        mConnectedTarget = null;
        mHookMissed = false;

        Hook.gameObject.SetActive(true);
        Hook.transform.position = mInitialHookPosition;

        // If HookConnect does not cancel it within 1.3 seconds, HookMiss ends the shot.
        Invoke("HookMiss", 1.3f);
    }

    //only needs to happen every frame if hook is moving and there is a rope node
    //called whenever a new rope node was added or hook was connected
    private void TransferNodePositions() {
        // Null entries, such as destroyed nodes, are skipped, so the position list can be shorter
        // than the transform list.
        mLineNodePositions.Clear();
        for (int i = 0; i < mLineNodeTransforms.Count; ++i) {
            if (mLineNodeTransforms[i] != null) {
                mLineNodePositions.Add(mLineNodeTransforms[i].position);
            }
        }
    }

    void OnDisable() {
        // Removing the target before clearing the reference keeps DestroyAllRopeNodes, which
        // spares only this transform, the hook and mConnectedTarget, from recycling the target's
        // GameObject.
        mLineNodeTransforms.Remove(mConnectedTarget);
        mConnectedTarget = null;
        // Stopping coroutines can cut Decay short before it recycles, so in that case the hook is
        // recycled right here.
        StopAllCoroutines();
        if (decayingCR) {
            RecycleHook();
        }
    }

    void Update() {
        if (mConnectedTarget == null && mPreviouslyConnected) {
            //hook was connected, but now target is not null anymore. means target has been destroyed
            Disconnect(false);
        }

        if (mLine == null) {
            return;
        }

        if (mConnectedTarget == null) {
            //hook not yet connected
            float hookDistance = Vector3.Distance(transform.position, Hook.transform.position);
            // For example, with DistancePerNode 2 and a node spawned at distance 4, the next one
            // spawns once the hook is 6 or more away; after a miss no more nodes spawn.
            if (hookDistance - mPrevHookDistance >= DistancePerNode && !mHookMissed) {
                mPrevHookDistance = hookDistance;
                AddNode();
            }

            TransferNodePositions();
            if (mLineNodePositions.Count > 1) {
                //if hook and player are at the same spot there will only be one line node position
                //creating a spline through only one position throws an error
                mLine.MakeSpline(mLineNodePositions.ToArray(), false);
            }
            mLine.Draw3D();

            mPreviouslyConnected = false;
        }
        else {
            TransferNodePositions();
            if (mLineNodePositions.Count > 1) {
                //if hook and player are at the same spot there will only be one line node position
                //creating a spline through only one position throws an error
                mLine.MakeSpline(mLineNodePositions.ToArray(), false);
            }
            mLine.Draw3D();

            mPreviouslyConnected = true;

            // This check and the sectormap check below can both fire in one frame; the second
            // Disconnect returns early because StartCoroutine runs Decay up to its first yield,
            // which already sets decayingCR.
            if (Vector3.Distance(mConnectedTarget.position, transform.position) > MaxRopeLength) {
                Disconnect(true);
            }
            if (DisconnectIfTargetOvertaken && Sectormap.instance != null) {
                if (buggyTransform == null) {
                    // The player transform is looked up once and then cached.
                    buggyTransform = PlayerInfo.transform;
                }
                Vector2 buggyPosOnSectormap = Sectormap.instance.WorldToSectormap(buggyTransform.position, false);
                Vector2 targetPosOnSectormap = Sectormap.instance.WorldToSectormap(mConnectedTarget.position, false);
                // Breaks when the player has moved past the target in sectormap y, or when either
                // position maps to a negative y.
                if (buggyPosOnSectormap.y > targetPosOnSectormap.y || buggyPosOnSectormap.y < 0 || targetPosOnSectormap.y < 0) {
                    Disconnect(true);
                }
            }
        }

        if (DamageTrigger != null && mConnectedTarget != null && DamageTrigger.gameObject.activeSelf) {
            //DamageTrigger as the position between target and buggy. rotated towards the target.
            float dist = Vector3.Distance(transform.position, mConnectedTarget.position);
            // For example, a target 10 away gives a box 10 long centred 5 ahead, so it runs from
            // the trigger's origin to the target once LookAt aims its forward axis there.
            DamageTrigger.size = new Vector3(0.5f, 0.5f, dist);
            DamageTrigger.center = new Vector3(0f, 0f, dist * 0.5f);
            DamageTrigger.transform.LookAt(mConnectedTarget);

            if (RopeParticles != null) {
                // Particles sit halfway along the rope, and a shape radius of half the rope length
                // covers its whole span.
                RopeParticles.transform.position = Vector3.Lerp(mConnectedTarget.position, transform.position, 0.5f);
                ParticleSystem.ShapeModule shape = RopeParticles.shape;
                shape.radius = Vector3.Distance(mConnectedTarget.position, transform.position) * 0.5f;
            }
        }

    }

    private void AddNode() {
        // The node spawns at this object plus the current offset and chases the hook, starting at
        // the vehicle's current speed.
        GameObject node = RopeNodePrefab.Spawn(transform.position + NodeSpawnOffsets[mSpawnOffsetIndex]);
        RopeNode ropeNode = node.GetComponent<RopeNode>();
        ropeNode.MaxSpeed = Speed;
        ropeNode.Acceletation = Speed * 2f;
        ropeNode.Target = Hook.transform;
        ropeNode.CurrentSpeed = ParentVelocityReference.velocity.magnitude;
        // Index 0 is this transform, so inserting at 1 keeps the rope ordered from this end to the
        // hook.
        mLineNodeTransforms.Insert(1, node.transform);
        mSpawnOffsetIndex++;
        if (mSpawnOffsetIndex >= NodeSpawnOffsets.Length) {
            mSpawnOffsetIndex = 0;
        }
    }

    /// <summary>
    /// Unlike AddNode, puts the node at index 0; Disconnect uses it to build the loose rope pieces.
    /// </summary>
    private RopeNode InsertNode(Vector3 position, float maxSpeed, float currentSpeed, Transform target) {
        GameObject node = RopeNodePrefab.Spawn(position);
        RopeNode ropeNode = node.GetComponent<RopeNode>();
        ropeNode.Target = target;
        ropeNode.MaxSpeed = maxSpeed;
        ropeNode.CurrentSpeed = currentSpeed;
        mLineNodeTransforms.Insert(0, node.transform);
        return ropeNode;
    }

    /// <summary>
    /// Nodes are recycled while the list is still valid, then the line and this GameObject are
    /// destroyed.
    /// </summary>
    public void RecycleHook() {
        DestroyAllRopeNodes();
        VectorLine.Destroy(ref mLine);
        Destroy(gameObject);
    }

    /// <summary>
    /// The flag stops Update from spawning more nodes, and each existing node is released from
    /// chasing before the rope disconnects.
    /// </summary>
    public void HookMiss() {
        mHookMissed = true;
        mHookGun.ShowHook();

        for (int i = 0; i < mLineNodeTransforms.Count; i++) {
            if (mLineNodeTransforms[i] != null) {
                RopeNode node = mLineNodeTransforms[i].GetComponent<RopeNode>();
                if (node != null) {
                    node.Disconnect();
                }
            }
        }

        Disconnect(false);
    }

    public void HookConnect(Transform target) {
        // Stops the pending miss timer so it can't break a rope that has already connected.
        CancelInvoke("HookMiss");

        Hook.gameObject.SetActive(false);
        mConnectedTarget = target;
        // May be null; the achievement call, the damage-area exclusion and the draining damage are
        // then all skipped.
        mConnectedDamageable = target.TryToGetComponent<Damageable>();

        if (mConnectedDamageable != null) {
            AchievementManager.Instance.OnHookConnected(mConnectedDamageable, PlayerInfo);
        }

        if (DamageTrigger != null) {
            DamageTrigger.gameObject.SetActive(true);
            DamageArea damageArea = DamageTrigger.GetComponent<DamageArea>();
            if (damageArea != null && mConnectedDamageable != null) {
                // Keeps the rope's damage area from hurting the damageable the rope is attached
                // to.
                damageArea.IgnoreDamageable(mConnectedDamageable);
            }
        }

        // mConnectedTarget is already set, so this pass spares the target while recycling every
        // flight node.
        DestroyAllRopeNodes();
        mLineNodeTransforms.Clear();
        mLineNodeTransforms.Add(transform);
        mLineNodeTransforms.Add(mConnectedTarget);
        TransferNodePositions();
        mLine.MakeSpline(mLineNodePositions.ToArray(), false);
        mLine.Draw3D();

        if (!IsDrainer) {
            ParentVelocityReference.gameObject.GetComponent<VehicleControler>().PulledBy(mConnectedTarget);
        }
        else {
            mLine.material = DrainerMaterial;
            mLine.continuousTexture = true;
            // The first drain runs at once, then every DrainingInterval until Disconnect cancels
            // it.
            InvokeRepeating("DrainPressure", 0, DrainingInterval);
        }

        if (LoveEffect) {
            PowerUp.ToggleFriendly(target, true, Damageable.DamageType.unknown);
        }
    }

    private void DestroyAllRopeNodes() {
        // Walks backwards so RemoveAt does not skip entries; null entries are dropped without
        // recycling.
        for (int i = mLineNodeTransforms.Count - 1; i >= 0; i--) {
            if (mLineNodeTransforms[i] != Hook.transform && mLineNodeTransforms[i] != transform && mLineNodeTransforms[i] != mConnectedTarget) {
                if (mLineNodeTransforms[i] != null) {
                    mLineNodeTransforms[i].gameObject.Recycle();
                    mLineNodeTransforms.RemoveAt(i);
                }
                else {
                    mLineNodeTransforms.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Pass true when breaking off a connected target, which leaves loose falling rope pieces, and
    /// false for a miss or a lost target.
    /// </summary>
    public void Disconnect(bool connectedToVehicle) {
        // Only a disconnect already decaying on an active component is ignored; while disabled the
        // call goes through again.
        if (decayingCR && isActiveAndEnabled) {
            return;
        }

        AchievementManager.Instance.OnHookDisconnected(PlayerInfo);

        if (connectedToVehicle) {
            //swap first node and one before last node, but copy the position to a new node and add two new nodes in between
            Vector3 firstPosition = mLineNodeTransforms[0].position;
            Vector3 lastPosition = mLineNodeTransforms[mLineNodeTransforms.Count - 1].position;

            mLineNodeTransforms.Remove(mConnectedTarget);
            mLineNodeTransforms.Remove(Hook.transform);
            // i takes 0, 0.25, 0.5 and 0.75, so four nodes appear along the rope, none at the
            // target end; each goes in at index 0, so the list ends up as the 0.75 node, then 0.5,
            // 0.25, 0 and this transform.
            for (float i = 0f; i < 1f; i += 0.25f) {
                Vector3 insertedPosition = Vector3.Lerp(firstPosition, lastPosition, i);
                RopeNode firstNode = InsertNode(insertedPosition, ParentVelocityReference.velocity.magnitude, 0f, Hook.transform);
                firstNode.Disconnect();
                // Each piece flies off in a random direction at 4 to 6 units per second.
                firstNode.SetVelocity(Random.onUnitSphere * Random.Range(4f, 6f));
            }
            TransferNodePositions();
        }

        if (DamageTrigger != null) {
            DamageTrigger.gameObject.SetActive(false);
        }
        ParentVelocityReference.gameObject.GetComponent<VehicleControler>().PulledBy(null);
        if (mLineNodeTransforms.Count > 0 && !connectedToVehicle) {
            //the last position is the distance between hook and the end of the rope. when pulled by vehicle the hook will snap back at max rope speed which looks weird
            mLineNodeTransforms.Remove(transform);
            mLineNodeTransforms.Remove(Hook.transform);
        }
        TransferNodePositions();

        CancelInvoke("DrainPressure");
        mHookGun.ShowHook();

        if (mConnectedTarget != null && LoveEffect) {
            PowerUp.ToggleFriendly(mConnectedTarget, false, Damageable.DamageType.unknown);
        }

        // Decay sets decayingCR before StartCoroutine returns, so OnDisconnect already sees a
        // decaying rope.
        StartCoroutine(Decay());

        if (OnDisconnect != null) {
            OnDisconnect.Invoke();
        }
    }

    /// <summary>
    /// Shrinks the width linearly to nothing over about one second, then waits a frame and
    /// recycles; for example an original width of 6 is 3 after half a second.
    /// </summary>
    private IEnumerator Decay() {
        decayingCR = true;

        if (mLine != null) {
            float originalWidth = mLine.GetWidth(0);
            float currentWidth = 1f;
            while (currentWidth > 0f) {
                if (mLine != null) {
                    mLine.SetWidth(originalWidth * currentWidth);
                }
                else {
                    break;
                }
                currentWidth -= Time.deltaTime;
                yield return null;
            }
        }
        yield return null;
        decayingCR = false;
        RecycleHook();
    }

    public bool isConnected {
        get { return mConnectedTarget != null; }
    }

    /// <summary>
    /// Each call adds the per-interval pressure and health to the player; draining damage is
    /// DrainingDamage times the health per interval, so 2 and 1 deal 2 per call.
    /// </summary>
    private void DrainPressure() {
        PlayerInfo.Pressure += mPressureDrainedPerInterval;
        PlayerInfo.Health += mHealthDrainedPerInterval;

        if (mConnectedDamageable != null && DrainingDamage > 0f) {
            mConnectedDamageable.Damage(DrainingDamage * mHealthDrainedPerInterval, Owner,
                false, true, false, true);
        }
    }
}
