// Stand-in for UnityEngine.WheelCollider and WheelHit (Unity engine): ground found by a ray below the wheel, and a plain wheel
// model on it: a damped suspension spring, sideways grip and motor and brake force, within the wheel's load; no tyre curves.
namespace UnityEngine
{
    public struct WheelHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Vector3 forwardDir { get; set; }
        public Vector3 sidewaysDir { get; set; }
        public float force { get; set; }
        public float forwardSlip { get; set; }
        public float sidewaysSlip { get; set; }
    }

    public class WheelCollider : Collider
    {
        private bool mGrounded;
        private RaycastHit mGround;
        private float mRpm;
        private float mSpin;
        private float mLoad;

        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.3f;
        public float mass { get; set; } = 20f;
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }

        public bool isGrounded { get { return mGrounded; } }
        public float rpm { get { return mRpm; } }

        // The body's mass shared evenly by its wheels.
        public float sprungMass
        {
            get
            {
                Rigidbody body = attachedRigidbody;
                if (body == null) return 0f;
                int wheels = 0;
                foreach (WheelCollider w in body.GetComponentsInChildren<WheelCollider>())
                {
                    if (w.enabled) wheels++;
                }
                return body.mass / Mathf.Max(wheels, 1);
            }
        }

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal override Bounds ComputeBounds()
        {
            float r = radius * MaxAbs(transform.lossyScale);
            return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f);
        }

        private Vector3 Forward { get { return transform.rotation * (Quaternion.Euler(0f, steerAngle, 0f) * Vector3.forward); } }

        // Looks for ground below the wheel and turns it at the speed the ground passes under it.
        internal void Sense(float dt)
        {
            Vector3 down = -transform.up;
            mGrounded = PhysicsWorld.WheelRay(this, WorldCenter, down, radius + suspensionDistance, out mGround);
            if (mGrounded)
            {
                Rigidbody body = attachedRigidbody;
                float speed = body != null ? Vector3.Dot(body.GetPointVelocity(mGround.point), Forward) : 0f;
                mRpm = speed / (2f * Mathf.PI * Mathf.Max(radius, 1e-4f)) * 60f;
                if (body != null && !body.isKinematic) Push(body, dt);
            }
            else
            {
                mLoad = 0f;
            }
            mSpin = Mathf.Repeat(mSpin + mRpm * 6f * dt, 360f);
        }

        // The wheel's forces on its body at the ground hit: the suspension along the ground normal (a damped
        // spring resting the body at half the travel), motor torque along the wheel's forward, brake torque
        // against the rolling speed (it stops the wheel, never reverses it) and sideways grip against half the
        // side slip; grip and then motor or brake share the wheel's load, so a spinning wheel keeps its grip.
        private void Push(Rigidbody body, float dt)
        {
            float share = sprungMass;
            Vector3 normal = mGround.normal;
            float stiffness = share * Physics.gravity.magnitude / Mathf.Max(suspensionDistance * 0.5f, 1e-3f);
            float damping = 2f * Mathf.Sqrt(stiffness * share);
            float compression = radius + suspensionDistance - mGround.distance;
            Vector3 v = body.GetPointVelocity(mGround.point);
            mLoad = Mathf.Max(stiffness * compression - damping * Vector3.Dot(v, normal), 0f);

            Vector3 forward = Vector3.ProjectOnPlane(Forward, normal).normalized;
            Vector3 sideways = Vector3.Cross(normal, forward);
            float along = Vector3.Dot(v, forward);
            float grip = Mathf.Clamp(-Vector3.Dot(v, sideways) * 0.5f * share / dt, -mLoad, mLoad);
            float rest = Mathf.Sqrt(Mathf.Max(mLoad * mLoad - grip * grip, 0f));
            float drive = Mathf.Clamp(motorTorque / Mathf.Max(radius, 1e-4f), -rest, rest);
            float stop = Mathf.Abs(along) * share / dt;
            float brake = Mathf.Min(brakeTorque / Mathf.Max(radius, 1e-4f), stop, rest) * -Mathf.Sign(along);
            body.AddForceAtPosition(normal * mLoad, mGround.point);
            // The tyre's forces act at the height of the centre of mass, so they turn the body but don't tip it over.
            body.AddForceAtPosition(forward * (drive + brake) + sideways * grip, mGround.point + normal * Vector3.Dot(body.worldCenterOfMass - mGround.point, normal));
        }

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = default(WheelHit);
            if (!mGrounded || !IsLive) return false;
            Vector3 forward = Vector3.ProjectOnPlane(Forward, mGround.normal).normalized;
            Vector3 sideways = Vector3.Cross(mGround.normal, forward);
            Rigidbody body = attachedRigidbody;
            Vector3 v = body != null ? body.GetPointVelocity(mGround.point) : Vector3.zero;
            float along = Vector3.Dot(v, forward);
            hit.collider = mGround.collider;
            hit.point = mGround.point;
            hit.normal = mGround.normal;
            hit.forwardDir = forward;
            hit.sidewaysDir = sideways;
            hit.force = mLoad;
            hit.forwardSlip = 0f;
            hit.sidewaysSlip = Vector3.Dot(v, sideways) / Mathf.Max(Mathf.Abs(along), 1f);
            return true;
        }
    }
}
