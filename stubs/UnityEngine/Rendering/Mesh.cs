// Stand-in for UnityEngine.Mesh and UnityEngine.MeshFilter (Unity engine): vertex data kept, bounds computed.
namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] mVertices = new Vector3[0];

        public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); } }
        /// <summary>
        /// Unlike Unity, indices are not checked against the vertex count.
        /// </summary>
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }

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
    }

    public class MeshFilter : Component
    {
        Mesh mMesh;

        public Mesh sharedMesh { get { return mMesh; } set { mMesh = value; } }
    }
}
