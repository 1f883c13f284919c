// Stand-in for Vectrosity's VectorLine (Vectrosity add-on): line points, spline sampling and settings kept, nothing drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType
    {
        Continuous = 0,
        Discrete = 1,
        Points = 2
    }

    public enum Joins
    {
        Fill = 0,
        Weld = 1,
        None = 2
    }

    public class VectorLine
    {
        static GameObject sCanvas3D;

        public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins)
            : this(name, new List<Vector3>(points), material, width, lineType, joins)
        {
        }

        public VectorLine(string name, List<Vector3> points, Material material, float width, LineType lineType, Joins joins)
        {
            this.name = name;
            points3 = points;
            this.material = material;
            lineWidth = width;
            this.lineType = lineType;
            this.joins = joins;
            if (sCanvas3D == null)
            {
                sCanvas3D = new GameObject("VectorCanvas3D");
                Object.DontDestroyOnLoad(sCanvas3D);
            }
        }

        // The object 3D lines live under; made with the first line.
        public static GameObject canvas3D { get { return sCanvas3D; } }

        public string name { get; set; }
        public List<Vector3> points3 { get; set; }
        public Material material { get; set; }
        public float lineWidth { get; set; }
        public LineType lineType { get; private set; }
        public Joins joins { get; private set; }
        public bool continuousTexture { get; set; }
        public bool active { get; set; } = true;
        public float GetWidth(int index) { return lineWidth; }

        public void SetWidth(float width) { lineWidth = width; }

        /// <summary>
        /// Draws nothing in this stub, while Vectrosity builds and shows the line's mesh.
        /// </summary>
        public void Draw3D() { }

        public void MakeSpline(Vector3[] splinePoints, bool loop) { MakeSpline(splinePoints, points3.Count - 1, loop); }

        // Fills the line's points with a Catmull-Rom spline through the given points.
        public void MakeSpline(Vector3[] splinePoints, int segments, bool loop)
        {
            int n = splinePoints.Length;
            if (n < 2 || segments < 1) return;
            int spans = loop ? n : n - 1;
            while (points3.Count < segments + 1) points3.Add(Vector3.zero);
            for (int i = 0; i <= segments; i++)
            {
                float t = (float)i / segments * spans;
                int s = Mathf.Min((int)t, spans - 1);
                float u = t - s;
                Vector3 p0 = Point(splinePoints, s - 1, loop), p1 = Point(splinePoints, s, loop);
                Vector3 p2 = Point(splinePoints, s + 1, loop), p3 = Point(splinePoints, s + 2, loop);
                points3[i] = 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
            }
        }

        static Vector3 Point(Vector3[] pts, int i, bool loop)
        {
            int n = pts.Length;
            if (loop) return pts[((i % n) + n) % n];
            return pts[Mathf.Clamp(i, 0, n - 1)];
        }

        public static void Destroy(ref VectorLine line)
        {
            // Vectrosity destroys the line's object here, but this stub only marks the line
            // inactive.
            if (line != null) line.active = false;
            line = null;
        }
    }
}
