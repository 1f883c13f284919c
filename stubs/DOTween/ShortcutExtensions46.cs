// Stand-in for DOTween's UI shortcuts (DG.Tweening.ShortcutExtensions46): CanvasGroup, Graphic, RectTransform.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.Make(target, () => target.alpha, f => target.alpha = f, endValue, duration, Mathf.LerpUnclamped);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return ShortcutExtensions.Make(target, () => target.color, c => target.color = c, endValue, duration, Color.LerpUnclamped);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return ShortcutExtensions.Make(target, () => target.color.a,
                f => { Color c = target.color; c.a = f; target.color = c; }, endValue, duration, Mathf.LerpUnclamped);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration,
                (a, b, t) => (Vector2)ShortcutExtensions.Snap((Vector3)Vector2.LerpUnclamped(a, b, t), snapping));
        }

        static Tweener AnchorAxis(RectTransform target, int axis, float endValue, float duration, bool snapping)
        {
            return ShortcutExtensions.Make(target, () => target.anchoredPosition[axis],
                f => { Vector2 p = target.anchoredPosition; p[axis] = f; target.anchoredPosition = p; },
                endValue, duration, (a, b, t) => ShortcutExtensions.Snap(Mathf.LerpUnclamped(a, b, t), snapping));
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return AnchorAxis(target, 0, endValue, duration, snapping);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return AnchorAxis(target, 1, endValue, duration, snapping);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.Make(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration,
                (a, b, t) => (Vector2)ShortcutExtensions.Snap((Vector3)Vector2.LerpUnclamped(a, b, t), snapping));
        }
    }
}
