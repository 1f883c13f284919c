// Stand-in for DOTween's shortcuts on engine objects (DG.Tweening.ShortcutExtensions): Transform, AudioSource, DOKill/DOComplete.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            System.Func<T, T, float, T> evaluate, System.Func<T, T, T> adjustEnd = null)
        {
            ValueTweener<T> tween = new ValueTweener<T>(getter, setter, endValue, duration, evaluate, adjustEnd);
            tween.target = target;
            return DOTween.Add(tween);
        }

        internal static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }

        internal static float Snap(float f, bool snapping)
        {
            return snapping ? Mathf.Round(f) : f;
        }

        static Tweener Move(Transform target, Vector3 endValue, float duration, bool snapping, bool local)
        {
            return Make(target, () => local ? target.localPosition : target.position,
                v => { if (local) target.localPosition = v; else target.position = v; },
                endValue, duration, (a, b, t) => Snap(Vector3.LerpUnclamped(a, b, t), snapping));
        }

        static Tweener MoveAxis(Transform target, int axis, float endValue, float duration, bool snapping, bool local)
        {
            return Make(target,
                () => (local ? target.localPosition : target.position)[axis],
                f =>
                {
                    Vector3 p = local ? target.localPosition : target.position;
                    p[axis] = f;
                    if (local) target.localPosition = p; else target.position = p;
                },
                endValue, duration, (a, b, t) => Snap(Mathf.LerpUnclamped(a, b, t), snapping));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Move(target, endValue, duration, snapping, false);
        }


        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Move(target, endValue, duration, snapping, true);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return MoveAxis(target, 0, endValue, duration, snapping, true);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return MoveAxis(target, 1, endValue, duration, snapping, true);
        }

        static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            return Make(target, () => local ? target.localEulerAngles : target.eulerAngles,
                v => { if (local) target.localRotation = Quaternion.Euler(v); else target.rotation = Quaternion.Euler(v); },
                endValue, duration, Vector3.LerpUnclamped,
                (start, end) =>
                {
                    switch (mode)
                    {
                        case RotateMode.Fast:
                            // the short way round on each axis
                            return new Vector3(start.x + Mathf.DeltaAngle(start.x, end.x),
                                start.y + Mathf.DeltaAngle(start.y, end.y), start.z + Mathf.DeltaAngle(start.z, end.z));
                        case RotateMode.FastBeyond360:
                            return end;
                        // WorldAxisAdd and LocalAxisAdd both just add Euler angles in this stub,
                        // whereas DOTween turns the transform by the end value about the world or
                        // the local axes respectively.
                        default:
                            // the end is added to the start
                            return start + end;
                    }
                });
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, mode, false);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, mode, true);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return Make(target, () => target.rotation, q => target.rotation = q, endValue, duration, Quaternion.SlerpUnclamped);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Swings out by the punch and back, vibrato half-swings that die away; the backward
        // swings are scaled by the elasticity. Ends where it began.
        static Tweener Punch(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 punch,
            float duration, int vibrato, float elasticity)
        {
            int halfSwings = Mathf.Max(1, vibrato);
            elasticity = Mathf.Clamp01(elasticity);
            return Make(target, getter, setter, punch, duration, (start, p, t) =>
            {
                if (t >= 1f) return start;
                float s = Mathf.Sin(Mathf.PI * halfSwings * t);
                if (s < 0f) s *= elasticity;
                return start + p * (s * (1f - t));
            }).SetEase(Ease.OutQuad);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Punch(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity);
        }

        // Random offsets within the strength, vibrato of them per second, fading out if asked; ends where it began.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return target.DOShakePosition(duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            // The randomness argument is ignored in this stub, and every offset may fall anywhere
            // in the scaled sphere. In DOTween a randomness of 0 keeps the shake along one
            // direction, and higher values up to 180 let each shake turn further.
            int steps = Mathf.Max(1, Mathf.RoundToInt(vibrato * duration));
            Vector3[] points = new Vector3[steps + 1];
            for (int i = 1; i < steps; i++)
            {
                float fade = fadeOut ? 1f - (float)i / steps : 1f;
                points[i] = Vector3.Scale(Random.insideUnitSphere, strength) * fade;
            }
            return Make(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), Vector3.zero, duration, (start, unused, t) =>
            {
                if (t >= 1f || t <= 0f) return start;
                float at = t * steps;
                int index = Mathf.Min(steps - 1, (int)at);
                return start + Vector3.LerpUnclamped(points[index], points[index + 1], at - index);
            }).SetEase(Ease.Linear);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Make(target, () => target.volume, f => target.volume = f, Mathf.Clamp01(endValue), duration, Mathf.LerpUnclamped);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete, false);
        }

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            // The withCallbacks argument is ignored in this stub. In DOTween it only decides
            // whether callbacks nested inside Sequences fire.
            return DOTween.Kill(target, false, true);
        }
    }
}
