// Stand-in for UnityEngine.Mesh and UnityEngine.MeshFilter (Unity engine): vertex data kept, bounds and normals computed.
namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] mVertices = new Vector3[0];

        public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); } }
        public int[] triangles { get; set; } = new int[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Bounds bounds { get; set; }
        public int vertexCount { get { return mVertices.Length; } }

        public void Clear()
        {
            mVertices = new Vector3[0];
            triangles = new int[0];
            normals = new Vector3[0];
            uv = new Vector2[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (mVertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(mVertices[0], Vector3.zero);
            foreach (Vector3 v in mVertices) b.Encapsulate(v);
            bounds = b;
        }

        // Each vertex gets the normalised sum of the face normals of its triangles.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[mVertices.Length];
            int[] t = triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 face = Vector3.Cross(mVertices[t[i + 1]] - mVertices[t[i]], mVertices[t[i + 2]] - mVertices[t[i]]);
                n[t[i]] += face;
                n[t[i + 1]] += face;
                n[t[i + 2]] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }

    public class MeshFilter : Component
    {
        Mesh mMesh;
        bool mOwned;

        public Mesh sharedMesh { get { return mMesh; } set { mMesh = value; mOwned = false; } }

        // As in Unity: the first read copies a shared mesh so that edits stay with this filter.
        public Mesh mesh
        {
            get
            {
                if (mMesh != null && !mOwned)
                {
                    Mesh copy = new Mesh();
                    copy.name = mMesh.name + " Instance";
                    copy.vertices = mMesh.vertices;
                    copy.triangles = (int[])mMesh.triangles.Clone();
                    copy.normals = (Vector3[])mMesh.normals.Clone();
                    copy.uv = (Vector2[])mMesh.uv.Clone();
                    copy.bounds = mMesh.bounds;
                    mMesh = copy;
                    mOwned = true;
                }
                return mMesh;
            }
            set { mMesh = value; mOwned = true; }
        }
    }
}
