// Stand-in for UnityEngine.Collider (Unity engine): world bounds from the shape and transform, material.
namespace UnityEngine
{
    public class Collider : Component
    {
        private bool mEnabled = true;
        private PhysicMaterial mSharedMaterial;
        private PhysicMaterial mMaterial;

        public Collider()
        {
            PhysicsWorld.Register(this);
        }

        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }

        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody { get { return gameObject != null ? gameObject.GetComponentInParent<Rigidbody>() : null; } }

        public Bounds bounds
        {
            get
            {
                if (!mEnabled || gameObject == null || !gameObject.activeInHierarchy) return new Bounds(Vector3.zero, Vector3.zero);
                return ComputeBounds();
            }
        }

        // Reading material gives this collider its own copy of the shared one, as Unity does.
        public PhysicMaterial material
        {
            get
            {
                if (mMaterial == null)
                {
                    mMaterial = mSharedMaterial != null ? mSharedMaterial.Copy() : new PhysicMaterial("Default (Instance)");
                    mSharedMaterial = mMaterial;
                }
                return mMaterial;
            }
            set
            {
                mSharedMaterial = value;
                mMaterial = value;
            }
        }

        internal bool IsLive { get { return this != null && mEnabled && gameObject != null && gameObject.activeInHierarchy; } }

        // World axis-aligned box of the shape; the shape classes override it.
        internal virtual Bounds ComputeBounds() { return BoxBounds(Vector3.zero, Vector3.zero); }

        // World box around a local box given by its center and half size.
        internal Bounds BoxBounds(Vector3 localCenter, Vector3 localHalf)
        {
            Transform t = transform;
            Vector3 c = t.TransformPoint(localCenter);
            Bounds b = new Bounds(c, Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -localHalf.x : localHalf.x, (i & 2) == 0 ? -localHalf.y : localHalf.y, (i & 4) == 0 ? -localHalf.z : localHalf.z);
                b.Encapsulate(t.TransformPoint(localCenter + corner));
            }
            return b;
        }

        internal static float MaxAbs(Vector3 v) { return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z))); }

        /// <summary>
        /// Unlike Unity, which uses the shape, box, capsule and mesh colliders answer here from the
        /// world axis-aligned bounds, so rotated ones give points off their surface.
        /// </summary>
        public virtual Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds ComputeBounds() { return BoxBounds(center, size * 0.5f); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal float WorldRadius { get { return radius * MaxAbs(transform.lossyScale); } }

        internal override Bounds ComputeBounds()
        {
            float r = WorldRadius;
            return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            if (!IsLive) return position;
            Vector3 c = transform.TransformPoint(center);
            Vector3 d = position - c;
            float r = WorldRadius;
            return d.sqrMagnitude <= r * r ? position : c + d.normalized * r;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        /// <summary>
        /// A rotated capsule's bounds here enclose its whole oriented box, so they can exceed
        /// Unity's.
        /// </summary>
        internal override Bounds ComputeBounds()
        {
            Vector3 half = new Vector3(radius, radius, radius);
            half[Mathf.Clamp(direction, 0, 2)] = Mathf.Max(height * 0.5f, radius);
            return BoxBounds(center, half);
        }
    }

    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
        public Mesh sharedMesh { get; set; }

        // The mesh's bounds, or the unit cube of the object's scale without a mesh.
        internal override Bounds ComputeBounds()
        {
            return sharedMesh != null ? BoxBounds(sharedMesh.bounds.center, sharedMesh.bounds.extents) : BoxBounds(Vector3.zero, Vector3.one * 0.5f);
        }
    }
}
