/*
 * Breaks an object into its child pieces: children without a MeshRenderer are destroyed, and the
 * rest are moved to this object's parent. Each moved piece gets the old body's velocity plus a
 * push away from the impact scaled by the hitter's speed, is driven by a Rigidbody or
 * PseudoPhysics as DebrisManager allows, and decays after four seconds. Destruct turns a hitting
 * Rigidbody into a velocity for DestructInternal, which also spawns the optional prefab and
 * destroys this object.
 */
using UnityEngine;

public class Destructable : MonoBehaviour {

    public bool MoveChildtrenToDebrisLayer = true;
    public bool ActivateInactiveChildren;
    public bool ForceSpawnRealPhysics;
    public float AccelerationForceFactor = 1f;
    public GameObject PrefabSpawnedAtDestruction;

    private const float maxEffectAtVelocity = 40f;
    private const float minEffectAtDistance = 25f;
    private const float effectImpulse = 50f;
    private const float effectAngularVel = 20f;
    /// <summary>
    /// Holds a layer index, not a mask; it is static, so every instance's Awake writes the same
    /// shared value.
    /// </summary>
    private static int DebrisLayerMask;

    void Awake() {
        DebrisLayerMask = LayerMask.NameToLayer("Debris");
    }

    public void Destruct(Rigidbody vehicle, Vector3 collisionContact) {
        //hot fix
        FlashEffect mod = GetComponent<FlashEffect>();

        if (mod != null) {
            mod.StopFlashing();
        }

        //hot fix
        if (vehicle != null) {
            float forceMultiplicator = 1f;

            //compensate for extreme bullet mass
            if (vehicle.gameObject.layer == LayerMask.NameToLayer("Bullets")) {
                // A bullet counts with 30% of its velocity: a hit at 100 units per second pushes
                // like one at 30.
                forceMultiplicator = 0.3f;
            }

            DestructInternal(vehicle.velocity * forceMultiplicator, collisionContact);
        }
        else {
            DestructInternal(Vector3.zero, collisionContact);
        }
    }

    public void DestructInternal(Vector3 velocity, Vector3 collisionContact) {

        // Shifts the contact point back along the incoming path by 0.3 seconds of travel; velocity
        // (0,0,20) moves it 6 units toward -z.
        collisionContact -= velocity * 0.3f;

        Rigidbody oldBody = GetComponent<Rigidbody>();

        Transform parent = transform.parent;
        //打碎后，碎片效果
        for (int i = transform.childCount - 1; i >= 0; i--) {
            Transform child = transform.GetChild(i);

            if (child.GetComponent<MeshRenderer>() == null) {
                Destroy(child.gameObject);
                continue;
            }

            child.parent = parent;
            if (MoveChildtrenToDebrisLayer) {
                child.gameObject.layer = DebrisLayerMask;

            }

            if (ActivateInactiveChildren) {
                child.gameObject.SetActive(true);

            }

            // Despite its name, vel is a position: the piece's pivot, or the world-space centre of
            // its collider mesh when there is one, used to aim the push.
            Vector3 vel = child.position;
            Vector3 angularVelocity = Vector3.zero;
            Vector3 oldBodyVel = Vector3.zero;
            Vector3 oldBodyAngular = Vector3.zero;
            Vector3 centerOfMass = Vector3.zero;

            //碎片中心
            MeshCollider coll = child.GetComponent<MeshCollider>();
            if (coll != null && coll.sharedMesh != null) {
                Vector3 meshCenter = coll.sharedMesh.bounds.center;
                centerOfMass = meshCenter;

                vel = child.localToWorldMatrix.MultiplyPoint(meshCenter);
            }

            // The old body's velocity is the base that the push below adds to, while its spin is
            // replaced outright whenever the hitter moves.
            if (oldBody != null) {
                oldBodyVel = oldBody.velocity;
                oldBodyAngular = oldBody.angularVelocity;
            }

            Vector3 vehicleVelocity = velocity;
            float vehicleVelocityMagnitude = vehicleVelocity.magnitude;
            //当车有速度时
            if (vehicleVelocityMagnitude != 0) {
                vehicleVelocity /= vehicleVelocityMagnitude;

                float forceMultiplicator = CarrotHelper.faktorAusProzentualenAnteilen(0, maxEffectAtVelocity, vehicleVelocityMagnitude);

                #region Folling debris

                Vector3 contactToVel = vel - collisionContact;
                float magnitude = contactToVel.magnitude;
                contactToVel /= magnitude;
                float directionProjectOnVehicleMove = Vector3.Dot(vehicleVelocity, contactToVel);
                // Adds the direction's component along the travel axis again, so pieces fan out
                // along the hitter's path: a piece at 45 degrees ahead and to the side, (0.71,
                // 0.71), becomes (0.71, 1.41) before normalising, while a piece straight to the
                // side keeps its direction.
                contactToVel += vehicleVelocity * directionProjectOnVehicleMove;
                contactToVel.Normalize();


                float distanceForce = 1.001f - CarrotHelper.faktorAusProzentualenAnteilen(3f, minEffectAtDistance, magnitude);

                Vector3 finalForce = contactToVel * distanceForce * forceMultiplicator * effectImpulse;
                oldBodyVel += finalForce;

                Vector3 forceResult = Vector3.Cross(contactToVel, vehicleVelocity);
                //正向或反向
                if (forceResult.y < 0) {
                    oldBodyAngular = new Vector3(0, effectAngularVel * forceMultiplicator * (1f - directionProjectOnVehicleMove), 0);
                }
                else {
                    oldBodyAngular = new Vector3(0, -effectAngularVel * forceMultiplicator * (1f - directionProjectOnVehicleMove), 0);
                }

                #endregion Folling debris
            }

            // DebrisManager caps real-physics pieces unless ForceSpawnRealPhysics is set; the
            // PseudoPhysics branch gets the same centre of mass, velocity and spin.
            bool spawnRealPhysics = DebrisManager.Instance.ShouldSpawnDebris() || ForceSpawnRealPhysics;
            if (spawnRealPhysics) {
                Rigidbody body = child.gameObject.GetComponent<Rigidbody>();
                if (body == null) {
                    body = child.gameObject.AddComponent<Rigidbody>();
                }

                body.centerOfMass = centerOfMass;
                body.interpolation = RigidbodyInterpolation.Interpolate;
                body.collisionDetectionMode = CollisionDetectionMode.Discrete;
                body.drag = 1;

                body.velocity = oldBodyVel;
                body.angularVelocity = oldBodyAngular;

                //有时碎片碰撞失效，查询碰撞组件是否有碰撞体，没有就创建
                Collider col = child.GetComponent<Collider>();
                if (col == null) {
                    ColliderCreator creator = child.GetComponent<ColliderCreator>();

                    if (creator != null) {
                        col = creator.CreateAndAddCollider();
                    }
                }

                DebrisManager.Instance.DebrisCreated();
            }
            else {
                // PsuedoPhysics省掉Rigidbody，根据时间减少转速，创建碎片，设置重心，转速，速度等
                PseudoPhysics psuedoPhysics = child.gameObject.AddComponent<PseudoPhysics>();
                psuedoPhysics.Init(centerOfMass, oldBodyAngular, oldBodyVel);
            }

            DebrisDecay debrisDecay = child.gameObject.GetComponent<DebrisDecay>();
            if (debrisDecay == null) {
                debrisDecay = child.gameObject.AddComponent<DebrisDecay>();
            }
            debrisDecay.DecayTime = 4;
            debrisDecay.enabled = true;
            // Only real-physics pieces were counted with DebrisCreated, so only they call
            // DebrisDestroyed on decay, keeping the manager's count balanced.
            debrisDecay.DecreaseDebrisCounter = spawnRealPhysics;

            Collider debrisCollider = child.gameObject.GetComponent<Collider>();
            if (debrisCollider != null) {
                debrisCollider.enabled = true;
            }
        }

        if (PrefabSpawnedAtDestruction != null) {
            PrefabSpawnedAtDestruction.Spawn(transform.position, Quaternion.identity);
        }
        Destroy(gameObject);
    }
}
