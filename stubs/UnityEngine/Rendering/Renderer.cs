// Stand-in for UnityEngine.Renderer and its kinds (Unity engine): kept state only, bounds from the transform.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mShared = new Material[1];
        bool[] mOwned = new bool[1];

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return mShared.Length > 0 ? mShared[0] : null; }
            set
            {
                if (mShared.Length == 0) sharedMaterials = new Material[1];
                mShared[0] = value;
                mOwned[0] = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])mShared.Clone(); }
            set
            {
                mShared = value == null ? new Material[0] : (Material[])value.Clone();
                mOwned = new bool[mShared.Length];
            }
        }

        // As in Unity: the first read makes an instance copy that only this renderer uses.
        public Material material
        {
            get
            {
                if (mShared.Length == 0) return null;
                MakeOwned(0);
                return mShared[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < mShared.Length; i++) MakeOwned(i);
                return (Material[])mShared.Clone();
            }
            set
            {
                sharedMaterials = value;
                for (int i = 0; i < mOwned.Length; i++) mOwned[i] = true;
            }
        }

        void MakeOwned(int i)
        {
            if (mOwned[i] || mShared[i] == null) return;
            Material copy = new Material(mShared[i]);
            copy.name = mShared[i].name + " (Instance)";
            mShared[i] = copy;
            mOwned[i] = true;
        }

        // The mesh's bounds when a MeshFilter holds one, else a unit cube, carried by the transform.
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                MeshFilter filter = GetComponent<MeshFilter>();
                Bounds local = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                Vector3 c = local.center, e = local.extents;
                Bounds world = new Bounds(t.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    world.Encapsulate(t.TransformPoint(corner));
                }
                return world;
            }
        }

        // Seen when enabled, active and inside the view of an enabled camera.
        public bool isVisible
        {
            get
            {
                if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
                Vector3 center = bounds.center;
                foreach (Camera cam in Camera.allCameras)
                {
                    Vector3 v = cam.WorldToViewportPoint(center);
                    if (v.z >= cam.nearClipPlane && v.z <= cam.farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f) return true;
                }
                return false;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> mPositions = new List<Vector3>();
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get { return mPositions.Count; }
            set
            {
                while (mPositions.Count > value) mPositions.RemoveAt(mPositions.Count - 1);
                while (mPositions.Count < value) mPositions.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= mPositions.Count) throw new ArgumentOutOfRangeException(nameof(index));
            mPositions[index] = position;
        }

        [Obsolete("Use positionCount instead.")]
        public void SetVertexCount(int count) { positionCount = count; }

        [Obsolete("Use startColor and endColor instead.")]
        public void SetColors(Color start, Color end)
        {
            startColor = start;
            endColor = end;
        }

        [Obsolete("Use startWidth and endWidth instead.")]
        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }
    }
}

namespace UnityEngine.Rendering
{
}
