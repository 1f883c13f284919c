// Stand-in for UnityEngine.RaycastHit (Unity engine): what a physics query hit.
namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Vector3 mPoint;
        internal Vector3 mNormal;
        internal float mDistance;
        internal Collider mCollider;

        public Vector3 point { get { return mPoint; } set { mPoint = value; } }
        public Vector3 normal { get { return mNormal; } set { mNormal = value; } }
        public float distance { get { return mDistance; } set { mDistance = value; } }
        public Collider collider { get { return mCollider; } }
        public Rigidbody rigidbody { get { return mCollider != null ? mCollider.attachedRigidbody : null; } }
    }
}
