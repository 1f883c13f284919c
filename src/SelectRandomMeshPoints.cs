using UnityEngine;

public static class SelectRandomMeshPoints
{
    /// <summary>
    /// A random mesh-space point inside the mesh's convex hull: a random convex combination of a
    /// random triangle's corners and the centre of the mesh bounds.
    /// </summary>
    public static Vector3 GetRandomPointInsideConvex(Mesh mesh)
    {
        Vector3 center = mesh.bounds.center;
        Vector3[] vertices = mesh.vertices;
        int[] triangles = mesh.triangles;
        if (triangles.Length < 3)
        {
            return center;
        }

        int t = Random.Range(0, triangles.Length / 3) * 3;
        float a = Random.value;
        float b = Random.value;
        float c = Random.value;
        float d = Random.value;
        float sum = a + b + c + d;
        if (sum <= 0f)
        {
            return center;
        }
        return (vertices[triangles[t]] * a + vertices[triangles[t + 1]] * b + vertices[triangles[t + 2]] * c + center * d) / sum;
    }
}
