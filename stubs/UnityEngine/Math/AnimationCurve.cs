// Stand-in for UnityEngine.AnimationCurve, Keyframe, WrapMode, Gradient and its keys (Unity engine): curves evaluated from their keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }

    public enum WeightedMode
    {
        None = 0,
        In = 1,
        Out = 2,
        Both = 3
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
        public float inWeight;
        public float outWeight;
        public WeightedMode weightedMode;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
            inWeight = 1f / 3f;
            outWeight = 1f / 3f;
            weightedMode = WeightedMode.None;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private List<Keyframe> mKeys = new List<Keyframe>();
        public WrapMode preWrapMode = WrapMode.ClampForever;
        public WrapMode postWrapMode = WrapMode.ClampForever;

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return mKeys.ToArray(); }
            set
            {
                mKeys = new List<Keyframe>(value ?? new Keyframe[0]);
                mKeys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        private static float WrapTime(float t, float start, float end, WrapMode mode)
        {
            float length = end - start;
            if (length <= 0f) return start;
            if (mode == WrapMode.Loop) return start + Mathf.Repeat(t - start, length);
            if (mode == WrapMode.PingPong) return start + Mathf.PingPong(t - start, length);
            return Mathf.Clamp(t, start, end);
        }

        public float Evaluate(float time)
        {
            int count = mKeys.Count;
            if (count == 0) return 0f;
            if (count == 1) return mKeys[0].value;
            float start = mKeys[0].time, end = mKeys[count - 1].time;
            if (time < start) time = WrapTime(time, start, end, preWrapMode);
            else if (time > end) time = WrapTime(time, start, end, postWrapMode);
            int i = 0;
            while (i < count - 2 && time >= mKeys[i + 1].time) i++;
            return Hermite(mKeys[i], mKeys[i + 1], time);
        }

        /// <summary>
        /// This stub always uses the unweighted Hermite form and ignores inWeight, outWeight and
        /// weightedMode, while Unity bends weighted keys by their weights.
        /// </summary>
        private static float Hermite(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float s = Mathf.Clamp01((time - k0.time) / dt);
            float s2 = s * s, s3 = s2 * s;
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * m0 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * m1;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }
    }

    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] mColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] mAlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode = GradientMode.Blend;

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])mColorKeys.Clone(); }
            set
            {
                mColorKeys = (GradientColorKey[])(value ?? new GradientColorKey[0]).Clone();
                Array.Sort(mColorKeys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])mAlphaKeys.Clone(); }
            set
            {
                mAlphaKeys = (GradientAlphaKey[])(value ?? new GradientAlphaKey[0]).Clone();
                Array.Sort(mAlphaKeys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = mColorKeys.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n && mColorKeys[i].time < time) i++;
                if (i == 0) c = mColorKeys[0].color;
                else if (i == n) c = mColorKeys[n - 1].color;
                else if (mode == GradientMode.Fixed) c = mColorKeys[i].color;
                else
                {
                    GradientColorKey a = mColorKeys[i - 1], b = mColorKeys[i];
                    c = Color.LerpUnclamped(a.color, b.color, Mathf.InverseLerp(a.time, b.time, time));
                }
            }
            float alpha = 1f;
            int m = mAlphaKeys.Length;
            if (m > 0)
            {
                int i = 0;
                while (i < m && mAlphaKeys[i].time < time) i++;
                if (i == 0) alpha = mAlphaKeys[0].alpha;
                else if (i == m) alpha = mAlphaKeys[m - 1].alpha;
                else if (mode == GradientMode.Fixed) alpha = mAlphaKeys[i].alpha;
                else
                {
                    GradientAlphaKey a = mAlphaKeys[i - 1], b = mAlphaKeys[i];
                    alpha = Mathf.Lerp(a.alpha, b.alpha, Mathf.InverseLerp(a.time, b.time, time));
                }
            }
            c.a = alpha;
            return c;
        }
    }
}
