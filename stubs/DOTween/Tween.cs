// Stand-in for DOTween's Tween and Tweener (DG.Tweening): delay, loops, ease and callbacks run on the frame loop.
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public object target;
        public object id;
        public TweenCallback onStart;
        public TweenCallback onUpdate;
        public TweenCallback onStepComplete;
        public TweenCallback onComplete;
        public TweenCallback onKill;

        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = DOTween.defaultEaseType;
        internal float easeOvershootOrAmplitude = DOTween.defaultEaseOvershootOrAmplitude;
        internal float easePeriod = DOTween.defaultEasePeriod;
        internal AnimationCurve easeCurve;
        internal bool isIndependentUpdate;
        internal bool autoKill = DOTween.defaultAutoKill;

        internal bool active;
        internal bool isPlaying = true;
        internal bool isComplete;
        // Sums of frame steps fall a hair short of whole seconds.
        const float Epsilon = 1e-5f;

        bool mStarted;
        float mDelayElapsed;
        float mPosition;
        int mCompletedLoops;

        // Reads the start value from the target (called once the delay has passed).
        protected virtual void Startup() { }

        // Moves start and end one step on for an incremental loop.
        protected virtual void Increment() { }

        // Writes the value for an eased 0..1 progress.
        protected virtual void Apply(float eased) { }

        internal bool TargetGone()
        {
            Object obj = target as Object;
            return !ReferenceEquals(obj, null) && obj == null;
        }

        internal void Update(float deltaTime)
        {
            if (!active || !isPlaying || isComplete)
            {
                return;
            }
            if (mDelayElapsed < delay)
            {
                mDelayElapsed += deltaTime;
                if (mDelayElapsed < delay - Epsilon)
                {
                    return;
                }
                deltaTime = Mathf.Max(0f, mDelayElapsed - delay);
                mDelayElapsed = delay;
            }
            if (!EnsureStarted())
            {
                return;
            }
            mPosition += deltaTime;
            while (mPosition >= duration - Epsilon)
            {
                if (loops != -1 && mCompletedLoops + 1 >= loops)
                {
                    Finish();
                    return;
                }
                if (duration <= 0f)
                {
                    if (loops != -1)
                    {
                        Finish();
                        return;
                    }
                    // An endless loop of nothing: stay at the end.
                    ApplyAt(1f);
                    return;
                }
                mCompletedLoops++;
                mPosition -= duration;
                if (loopType == LoopType.Incremental)
                {
                    Increment();
                }
                if (onStepComplete != null) onStepComplete();
                if (!active) return;
            }
            ApplyAt(mPosition / duration);
            if (onUpdate != null) onUpdate();
        }

        bool EnsureStarted()
        {
            if (mStarted)
            {
                return true;
            }
            mStarted = true;
            Startup();
            if (onStart != null) onStart();
            return active;
        }

        void ApplyAt(float loopTime)
        {
            bool backwards = loopType == LoopType.Yoyo && mCompletedLoops % 2 == 1;
            float t = backwards ? 1f - loopTime : loopTime;
            float eased = easeCurve != null ? easeCurve.Evaluate(t) : EaseManager.Evaluate(easeType, t, easeOvershootOrAmplitude, easePeriod);
            Apply(eased);
        }

        void Finish()
        {
            mCompletedLoops = loops - 1;
            mPosition = duration;
            ApplyAt(1f);
            isComplete = true;
            isPlaying = false;
            if (onUpdate != null) onUpdate();
            if (onStepComplete != null) onStepComplete();
            if (onComplete != null) onComplete();
            if (autoKill)
            {
                Kill(false);
            }
        }

        // Sends the tween to its end; tweens that loop forever are left as they are.
        internal void Complete()
        {
            if (!active || isComplete || loops == -1)
            {
                return;
            }
            mDelayElapsed = delay;
            if (!EnsureStarted())
            {
                return;
            }
            while (mCompletedLoops < loops - 1)
            {
                mCompletedLoops++;
                if (loopType == LoopType.Incremental)
                {
                    Increment();
                }
            }
            Finish();
        }

        internal void Kill(bool complete)
        {
            if (!active)
            {
                return;
            }
            if (complete)
            {
                Complete();
                if (!active) return;
            }
            active = false;
            DOTween.Remove(this);
            if (onKill != null) onKill();
        }

        // Dropped without callbacks, as DOTween's safe mode does when the target is destroyed.
        internal void KillSilently()
        {
            active = false;
            DOTween.Remove(this);
        }
    }

    public abstract class Tweener : Tween
    {
    }
}
