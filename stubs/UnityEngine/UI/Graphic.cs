// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity UI): colour, raycast target and cross-fades on the frame loop.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        CanvasRenderer mCanvasRenderer;
        Coroutine mCrossFade;

        /// <summary>
        /// Setting color only stores it here; Unity also marks the vertices dirty so the graphic
        /// redraws.
        /// </summary>
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (mCanvasRenderer == null)
                {
                    mCanvasRenderer = GetComponent<CanvasRenderer>();
                    if (mCanvasRenderer == null)
                    {
                        mCanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                    }
                }
                return mCanvasRenderer;
            }
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        // Fades the canvas renderer's colour (not color) to the target, as Unity's tween runner does.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha)
            {
                return;
            }
            Color from = canvasRenderer.GetColor();
            if (!useRGB) targetColor = new Color(from.r, from.g, from.b, targetColor.a);
            if (!useAlpha) targetColor.a = from.a;
            // Unity stops any fade and returns when the renderer already shows the target colour;
            // here a fade starts regardless.
            if (mCrossFade != null)
            {
                StopCoroutine(mCrossFade);
                mCrossFade = null;
            }
            if (duration <= 0f || !isActiveAndEnabled)
            {
                canvasRenderer.SetColor(targetColor);
                return;
            }
            mCrossFade = StartCoroutine(Fade(from, targetColor, duration, ignoreTimeScale));
        }

        IEnumerator Fade(Color from, Color to, float duration, bool ignoreTimeScale)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                canvasRenderer.SetColor(Color.Lerp(from, to, elapsed / duration));
                yield return null;
            }
            mCrossFade = null;
        }

        // Whether a screen point hits this graphic: active, a raycast target under an enabled
        // canvas, not blocked by a canvas group, and inside its rect.
        internal bool IsRaycastHit(Vector2 screenPoint)
        {
            if (!IsActive() || !raycastTarget || rectTransform == null)
            {
                return false;
            }
            Canvas c = canvas;
            if (c == null || !c.isActiveAndEnabled || !CanvasGroup.Allows(transform, true))
            {
                return false;
            }
            Canvas root = c.rootCanvas;
            Camera cam = root.renderMode == RenderMode.ScreenSpaceOverlay ? null : root.worldCamera;
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, screenPoint, cam);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
