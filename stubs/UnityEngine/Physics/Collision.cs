// Stand-in for UnityEngine.Collision and ContactPoint (Unity engine): what a collision message tells one side.
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal Vector3 mPoint;
        internal Vector3 mNormal;
        internal Collider mThisCollider;
        internal Collider mOtherCollider;
        internal float mSeparation;

        public Vector3 point { get { return mPoint; } }
        public Vector3 normal { get { return mNormal; } }
        public Collider thisCollider { get { return mThisCollider; } }
        public Collider otherCollider { get { return mOtherCollider; } }
        public float separation { get { return mSeparation; } }
    }

    public class Collision
    {
        internal Collider mCollider;
        internal Vector3 mRelativeVelocity;
        internal Vector3 mImpulse;
        internal ContactPoint[] mContacts;

        public Collider collider { get { return mCollider; } }
        public Rigidbody rigidbody { get { return mCollider != null ? mCollider.attachedRigidbody : null; } }
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : (mCollider != null ? mCollider.transform : null); } }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : (mCollider != null ? mCollider.gameObject : null); } }
        public Vector3 relativeVelocity { get { return mRelativeVelocity; } }
        public Vector3 impulse { get { return mImpulse; } }
        public ContactPoint[] contacts { get { return mContacts; } }
        public int contactCount { get { return mContacts.Length; } }
        public ContactPoint GetContact(int index) { return mContacts[index]; }
    }
}
