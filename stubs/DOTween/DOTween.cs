// Stand-in for DOTween's manager (DG.Tweening.DOTween): the live tweens, run each frame after Update.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        public static float defaultEaseOvershootOrAmplitude = 1.70158f;
        public static float defaultEasePeriod = 0f;
        public static bool defaultAutoKill = true;

        static readonly List<Tween> sTweens = new List<Tween>();

        static DOTween()
        {
            EngineDriver.AfterUpdate += Update;
            EngineDriver.OnReset += () => sTweens.Clear();
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            tween.active = true;
            sTweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            sTweens.Remove(tween);
        }

        static void Update()
        {
            foreach (Tween tween in sTweens.ToArray())
            {
                if (!tween.active)
                {
                    continue;
                }
                if (tween.TargetGone())
                {
                    tween.KillSilently();
                    continue;
                }
                tween.Update(tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        static List<Tween> Matching(object targetOrId)
        {
            List<Tween> found = new List<Tween>();
            foreach (Tween tween in sTweens)
            {
                if (tween.active && targetOrId != null && (ReferenceEquals(tween.target, targetOrId) || Equals(tween.id, targetOrId)))
                {
                    found.Add(tween);
                }
            }
            return found;
        }

        internal static int Kill(object targetOrId, bool complete, bool onlyComplete)
        {
            List<Tween> found = Matching(targetOrId);
            foreach (Tween tween in found)
            {
                if (onlyComplete) tween.Complete();
                else tween.Kill(complete);
            }
            return found.Count;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            return Kill(targetOrId, complete, false);
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (Tween tween in Matching(targetOrId))
            {
                if (!tween.isComplete && (!alsoCheckIfIsPlaying || tween.isPlaying))
                {
                    return true;
                }
            }
            return false;
        }

        // Drops every tween without callbacks.
        public static void Clear(bool destroy = false)
        {
            // destroy is ignored in this stub; in DOTween, true also destroys DOTween's gameObject
            // and resets its default settings.
            foreach (Tween tween in sTweens.ToArray())
            {
                tween.active = false;
            }
            sTweens.Clear();
        }

        // A virtual tween: only a setter, from startValue to endValue.
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Add(new ValueTweener<float>(setter, startValue, endValue, duration, Mathf.LerpUnclamped));
        }
    }

    public static class DOVirtual
    {
        // Calls back once the delay has passed; ignoreTimeScale uses the unscaled clock.
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Tween tween = DOTween.Add(new ValueTweener<float>(null, null, 0f, delay, Mathf.LerpUnclamped));
            tween.isIndependentUpdate = ignoreTimeScale;
            tween.onComplete = callback;
            return tween;
        }
    }
}
