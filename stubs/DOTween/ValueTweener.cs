// Stand-in for DOTween's tweener core (DG.Tweening): moves one value from its start to its end.
using System;

namespace DG.Tweening
{
    sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> mGetter;
        readonly DOSetter<T> mSetter;
        readonly Func<T, T, float, T> mEvaluate;
        readonly Func<T, T, T> mAdjustEnd;
        T mStart;
        T mEnd;
        readonly bool mFixedStart;

        // evaluate(start, end, eased) gives the value; adjustEnd(start, end) may rework the end at startup.
        public ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> evaluate, Func<T, T, T> adjustEnd = null)
        {
            mGetter = getter;
            mSetter = setter;
            mEnd = endValue;
            mEvaluate = evaluate;
            mAdjustEnd = adjustEnd;
            this.duration = Math.Max(0f, duration);
        }

        // A tween with a given start value (DOTween.To with a setter only).
        public ValueTweener(DOSetter<T> setter, T startValue, T endValue, float duration, Func<T, T, float, T> evaluate)
            : this(null, setter, endValue, duration, evaluate)
        {
            mStart = startValue;
            mFixedStart = true;
        }

        protected override void Startup()
        {
            if (!mFixedStart && mGetter != null)
            {
                mStart = mGetter();
            }
            if (mAdjustEnd != null)
            {
                mEnd = mAdjustEnd(mStart, mEnd);
            }
        }

        protected override void Increment()
        {
            T step = mEnd;
            mEnd = mEvaluate(mStart, mEnd, 2f);
            mStart = step;
        }

        protected override void Apply(float eased)
        {
            if (TargetGone())
            {
                KillSilently();
                return;
            }
            if (mSetter != null)
            {
                mSetter(mEvaluate(mStart, mEnd, eased));
            }
        }
    }
}
