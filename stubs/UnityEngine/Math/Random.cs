// Stand-in for UnityEngine.Random (Unity engine): random numbers over one System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random sRng = new System.Random(Environment.TickCount);

        private static double Next()
        {
            return sRng.NextDouble();
        }

        // Uniform in 0..1, both ends included (24-bit steps).
        public static float value
        {
            get
            {
                return sRng.Next(0, 16777217) / 16777216f;
            }
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive > maxExclusive) return maxExclusive + 1 + (int)(Next() * (minInclusive - maxExclusive));
            return minInclusive + (int)(Next() * ((long)maxExclusive - minInclusive));
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float a = Range(0f, Mathf.PI * 2f);
                float r = Mathf.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
            }
        }

        public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); } }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, Mathf.PI * 2f);
                float r = Mathf.Sqrt(value);
                return new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a));
            }
        }
    }
}
