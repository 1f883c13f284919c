// Stand-in for UnityEngine.Collision and ContactPoint (Unity engine): what a collision message tells one side.
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal Vector3 mPoint;
        internal Vector3 mNormal;
        internal Collider mOtherCollider;

        public Vector3 point { get { return mPoint; } }
        public Vector3 normal { get { return mNormal; } }
        public Collider otherCollider { get { return mOtherCollider; } }
    }

    public class Collision
    {
        internal Collider mCollider;
        internal Vector3 mRelativeVelocity;
        internal ContactPoint[] mContacts;

        public Collider collider { get { return mCollider; } }
        public Rigidbody rigidbody { get { return mCollider != null ? mCollider.attachedRigidbody : null; } }
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : (mCollider != null ? mCollider.transform : null); } }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : (mCollider != null ? mCollider.gameObject : null); } }
        public Vector3 relativeVelocity { get { return mRelativeVelocity; } }
        public ContactPoint[] contacts { get { return mContacts; } }
    }
}
