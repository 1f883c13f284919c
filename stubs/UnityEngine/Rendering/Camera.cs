// Stand-in for UnityEngine.Camera (Unity engine): view state and a real perspective/orthographic projection from the transform.
using System.Collections.Generic;

namespace UnityEngine
{
    [System.Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2,
        MotionVectors = 4
    }

    public class Camera : Behaviour
    {
        float mAspect = -1f;
        Matrix4x4? mProjection;
        Matrix4x4? mWorldToCamera;

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// This setting is only stored and no depth or motion texture is ever made, unlike Unity,
        /// which renders one for shaders to read.
        /// </summary>
        public DepthTextureMode depthTextureMode { get; set; }

        // The camera now drawing; with no drawing here it is the main camera.
        public static Camera current { get { return main; } }

        // The first enabled camera tagged MainCamera (cameras on active objects only).
        public static Camera main
        {
            get
            {
                foreach (Camera c in allCameras) if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Camera c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled) list.Add(c);
                list.Sort((a, b) => a.depth.CompareTo(b.depth));
                return list.ToArray();
            }
        }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                Rect r = rect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }

        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }

        public float aspect
        {
            get { return mAspect > 0f ? mAspect : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
            set { mAspect = value; }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (mProjection.HasValue) return mProjection.Value;
                if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
                float h = orthographicSize, w = h * aspect;
                return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
            }
            set { mProjection = value; }
        }

        public void ResetProjectionMatrix() { mProjection = null; }

        // View space looks down -z, as in Unity.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                if (mWorldToCamera.HasValue) return mWorldToCamera.Value;
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
            }
            set { mWorldToCamera = value; }
        }

        public void ResetWorldToCameraMatrix() { mWorldToCamera = null; }

        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

        // Viewport x,y in 0..1 and z the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint(position);
            Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
            float w = clip.w != 0f ? clip.w : 1e-6f;
            return new Vector3(clip.x / w * 0.5f + 0.5f, clip.y / w * 0.5f + 0.5f, -view.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            // A point on the viewport at depth z: unproject the near and far points and pick z along the view ray.
            Matrix4x4 inv = projectionMatrix.inverse;
            float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f;
            Vector3 a = inv.MultiplyPoint(new Vector3(nx, ny, -1f));
            Vector3 b = inv.MultiplyPoint(new Vector3(nx, ny, 1f));
            float t = Mathf.Approximately(b.z, a.z) ? 0f : (-position.z - a.z) / (b.z - a.z);
            Vector3 view = a + (b - a) * t;
            return cameraToWorldMatrix.MultiplyPoint(view);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(near, far - near);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        // Scripts on the camera hear OnPreCull once a frame, before the (absent) drawing.
        internal static void PreCullAll()
        {
            foreach (Camera c in allCameras)
                foreach (MonoBehaviour b in c.GetComponents<MonoBehaviour>())
                    if (b.isActiveAndEnabled) Messages.Send(b, "OnPreCull");
        }
    }
}
