// Stand-in for UnityEngine.Rigidbody (Unity engine): forces, gravity, drag and velocity integrated at each fixed step; no collision response.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private Vector3 mVelocity;
        private Vector3 mAngularVelocity;
        private float mMass = 1f;
        private bool mSleeping;
        private Vector3? mCenterOfMass;
        private Vector3? mInertiaTensor;
        private Vector3 mAutoCenter;
        private Vector3 mAutoInertia;
        private bool mShapeKnown;

        // What was added since the last step: linear and angular accelerations and velocity changes.
        private Vector3 mAccel;
        private Vector3 mDeltaV;
        private Vector3 mTorque;
        private Vector3 mAngAccel;
        private Vector3 mAngImpulse;
        private Vector3 mAngDeltaV;
        private Vector3? mMovePosition;
        private Quaternion? mMoveRotation;

        public Rigidbody()
        {
            PhysicsWorld.Register(this);
        }

        public Vector3 velocity
        {
            get { return mVelocity; }
            set
            {
                mVelocity = value;
                mSleeping = false;
            }
        }

        public Vector3 angularVelocity
        {
            get { return mAngularVelocity; }
            set
            {
                mAngularVelocity = value;
                mSleeping = false;
            }
        }

        public float mass { get { return mMass; } set { mMass = Mathf.Max(value, 1e-7f); } }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        /// <summary>
        /// Interpolation is stored but never read: the transform moves only at fixed steps, whereas
        /// Unity smooths the drawn pose between steps when interpolation is on.
        /// </summary>
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        /// <summary>
        /// Stored but never read: a body here sleeps only through Sleep(), while Unity puts a body
        /// to sleep by itself once its motion stays below this threshold.
        /// </summary>
        public float sleepThreshold { get; set; } = 0.005f;
        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;

        // Unless set, the centre of mass is the volume-weighted centre of the body's colliders.
        public Vector3 centerOfMass
        {
            get
            {
                if (mCenterOfMass.HasValue) return mCenterOfMass.Value;
                LearnShape();
                return mAutoCenter;
            }
            set { mCenterOfMass = value; }
        }

        // Unless set, the inertia of the solid box around the body's colliders.
        public Vector3 inertiaTensor
        {
            get
            {
                if (mInertiaTensor.HasValue) return mInertiaTensor.Value;
                LearnShape();
                return mAutoInertia * mMass;
            }
            set { mInertiaTensor = value; }
        }

        public Vector3 worldCenterOfMass { get { return transform.position + transform.rotation * centerOfMass; } }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void MovePosition(Vector3 position) { mMovePosition = position; }
        public void MoveRotation(Quaternion rot) { mMoveRotation = rot; }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: mAccel += force / mMass; break;
                case ForceMode.Acceleration: mAccel += force; break;
                case ForceMode.Impulse: mDeltaV += force / mMass; break;
                default: mDeltaV += force; break;
            }
            mSleeping = false;
        }

        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
        public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }

        public void AddRelativeForce(Vector3 force) { AddForce(transform.rotation * force, ForceMode.Force); }
        public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.rotation * force, mode); }

        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: mTorque += torque; break;
                case ForceMode.Acceleration: mAngAccel += torque; break;
                case ForceMode.Impulse: mAngImpulse += torque; break;
                default: mAngDeltaV += torque; break;
            }
            mSleeping = false;
        }

        public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z), ForceMode.Force); }
        public void AddTorque(float x, float y, float z, ForceMode mode) { AddTorque(new Vector3(x, y, z), mode); }

        public void AddRelativeTorque(Vector3 torque) { AddTorque(transform.rotation * torque, ForceMode.Force); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.rotation * torque, mode); }

        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force);
        }

        // Pushes away from the blast (moved down by upwardsModifier), falling off linearly to the radius; radius 0 reaches everywhere.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 com = worldCenterOfMass;
            float distance = Vector3.Distance(com, explosionPosition);
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 dir = com - (explosionPosition - Vector3.up * upwardsModifier);
            if (dir.sqrMagnitude < 1e-12f) dir = Vector3.up;
            AddForce(dir.normalized * explosionForce * falloff, mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            return mVelocity + Vector3.Cross(mAngularVelocity, worldPoint - worldCenterOfMass);
        }

        public Vector3 GetRelativePointVelocity(Vector3 relativePoint) { return GetPointVelocity(transform.TransformPoint(relativePoint)); }

        public void Sleep()
        {
            mSleeping = true;
            mVelocity = Vector3.zero;
            mAngularVelocity = Vector3.zero;
        }

        public void WakeUp() { mSleeping = false; }

        // A body whose object was inactive comes back at rest, whatever it was given meanwhile.
        void OnEnable() { mVelocity = mAngularVelocity = Vector3.zero; }

        public bool IsSleeping() { return mSleeping; }

        private void LearnShape()
        {
            if (mShapeKnown || gameObject == null) return;
            mShapeKnown = true;
            Transform t = transform;
            Vector3 weighted = Vector3.zero;
            float volume = 0f;
            Bounds all = new Bounds();
            bool any = false;
            foreach (Collider c in gameObject.GetComponentsInChildren<Collider>())
            {
                if (c.isTrigger || c is WheelCollider || c.attachedRigidbody != this) continue;
                Bounds b = c.ComputeBounds();
                float v = Mathf.Max(b.size.x * b.size.y * b.size.z, 1e-6f);
                weighted += b.center * v;
                volume += v;
                if (any) all.Encapsulate(b);
                else all = b;
                any = true;
            }
            Vector3 s = any ? all.size : Vector3.one;
            mAutoCenter = any ? Quaternion.Inverse(t.rotation) * (weighted / volume - t.position) : Vector3.zero;
            mAutoInertia = new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y) / 12f;
            mAutoInertia = Vector3.Max(mAutoInertia, new Vector3(1e-4f, 1e-4f, 1e-4f));
        }

        // Angular velocity change for an angular impulse given in world space.
        private Vector3 ApplyInverseInertia(Vector3 impulse)
        {
            if (impulse == Vector3.zero) return Vector3.zero;
            Quaternion frame = transform.rotation * inertiaTensorRotation;
            Vector3 local = Quaternion.Inverse(frame) * impulse;
            Vector3 inertia = inertiaTensor;
            local = new Vector3(local.x / Mathf.Max(inertia.x, 1e-7f), local.y / Mathf.Max(inertia.y, 1e-7f), local.z / Mathf.Max(inertia.z, 1e-7f));
            return frame * local;
        }

        // One fixed step: gravity, the added forces, drag and the constraints, then the move.
        internal void Integrate(float dt)
        {
            Transform t = transform;
            if (!isKinematic && !mSleeping)
            {
                mVelocity += ((useGravity ? Physics.gravity : Vector3.zero) + mAccel) * dt + mDeltaV;
                mAngularVelocity += mAngAccel * dt + mAngDeltaV + ApplyInverseInertia(mTorque * dt + mAngImpulse);
                mVelocity *= Mathf.Clamp01(1f - drag * dt);
                mAngularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
                RigidbodyConstraints c = constraints;
                if ((c & RigidbodyConstraints.FreezePositionX) != 0) mVelocity.x = 0f;
                if ((c & RigidbodyConstraints.FreezePositionY) != 0) mVelocity.y = 0f;
                if ((c & RigidbodyConstraints.FreezePositionZ) != 0) mVelocity.z = 0f;
                if ((c & RigidbodyConstraints.FreezeRotationX) != 0) mAngularVelocity.x = 0f;
                if ((c & RigidbodyConstraints.FreezeRotationY) != 0) mAngularVelocity.y = 0f;
                if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) mAngularVelocity.z = 0f;
                if (mAngularVelocity.magnitude > maxAngularVelocity) mAngularVelocity = mAngularVelocity.normalized * maxAngularVelocity;
            }
            mAccel = mDeltaV = mTorque = mAngAccel = mAngImpulse = mAngDeltaV = Vector3.zero;

            Vector3 pos = mMovePosition ?? t.position;
            Quaternion rot = mMoveRotation ?? t.rotation;
            bool moved = mMovePosition.HasValue || mMoveRotation.HasValue;
            mMovePosition = null;
            mMoveRotation = null;
            if (!isKinematic && !mSleeping && (mVelocity != Vector3.zero || mAngularVelocity != Vector3.zero))
            {
                // Turn about the centre of mass, not the pivot.
                Vector3 local = centerOfMass;
                Vector3 com = pos + rot * local + mVelocity * dt;
                float speed = mAngularVelocity.magnitude;
                if (speed > 0f) rot = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, mAngularVelocity / speed) * rot;
                pos = com - rot * local;
                moved = true;
            }
            if (!moved) return;
            t.position = pos;
            t.rotation = rot;
        }
    }

    public class ConstantForce : Behaviour
    {
        public Vector3 force { get; set; }
        public Vector3 relativeForce { get; set; }
        public Vector3 torque { get; set; }
        public Vector3 relativeTorque { get; set; }

        public ConstantForce()
        {
            PhysicsWorld.Register(this);
        }

        internal void Apply()
        {
            Rigidbody body = GetComponent<Rigidbody>();
            if (body == null) return;
            body.AddForce(force);
            body.AddRelativeForce(relativeForce);
            body.AddTorque(torque);
            body.AddRelativeTorque(relativeTorque);
        }
    }
}
