// Stand-in for DOTween's ease equations (DG.Tweening): the standard ease curves on normalized time.
using System;

namespace DG.Tweening
{
    static class EaseManager
    {
        const float PiOver2 = (float)(Math.PI * 0.5);
        const float TwoPi = (float)(Math.PI * 2.0);

        // Eased 0..1 value for normalized time t; overshoot is the back overshoot, the elastic
        // amplitude or the flash count; period is normalized (0 = default).
        public static float Evaluate(Ease ease, float t, float overshoot, float period)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * PiOver2);
                case Ease.OutSine: return (float)Math.Sin(t * PiOver2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad: return PowIn(t, 2);
                case Ease.OutQuad: return PowOut(t, 2);
                case Ease.InOutQuad: return PowInOut(t, 2);
                case Ease.InCubic: return PowIn(t, 3);
                case Ease.OutCubic: return PowOut(t, 3);
                case Ease.InOutCubic: return PowInOut(t, 3);
                case Ease.InQuart: return PowIn(t, 4);
                case Ease.OutQuart: return PowOut(t, 4);
                case Ease.InOutQuart: return PowInOut(t, 4);
                case Ease.InQuint: return PowIn(t, 5);
                case Ease.OutQuint: return PowOut(t, 5);
                case Ease.InOutQuint: return PowInOut(t, 5);
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0f) return 0f;
                    if (t >= 1f) return 1f;
                    return t < 0.5f ? 0.5f * (float)Math.Pow(2, 10 * (2 * t - 1))
                                    : 0.5f * (2f - (float)Math.Pow(2, -10 * (2 * t - 1)));
                case Ease.InCirc: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case Ease.OutCirc: return (float)Math.Sqrt(Math.Max(0f, 1f - (t - 1) * (t - 1)));
                case Ease.InOutCirc:
                    return t < 0.5f ? 0.5f * (1f - (float)Math.Sqrt(Math.Max(0f, 1f - 4 * t * t)))
                                    : 0.5f * ((float)Math.Sqrt(Math.Max(0f, 1f - (2 * t - 2) * (2 * t - 2))) + 1f);
                case Ease.InBack: return t * t * ((overshoot + 1) * t - overshoot);
                case Ease.OutBack:
                {
                    float u = t - 1;
                    return u * u * ((overshoot + 1) * u + overshoot) + 1;
                }
                case Ease.InOutBack:
                {
                    float s = overshoot * 1.525f;
                    float u = t * 2;
                    if (u < 1) return 0.5f * (u * u * ((s + 1) * u - s));
                    u -= 2;
                    return 0.5f * (u * u * ((s + 1) * u + s) + 2);
                }
                case Ease.InBounce: return 1f - BounceOut(1f - t);
                case Ease.OutBounce: return BounceOut(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - BounceOut(1f - 2 * t)) * 0.5f : BounceOut(2 * t - 1) * 0.5f + 0.5f;
                case Ease.InElastic:
                case Ease.OutElastic:
                case Ease.InOutElastic:
                    return Elastic(ease, t, overshoot, period);
                case Ease.Flash:
                case Ease.InFlash:
                case Ease.OutFlash:
                case Ease.InOutFlash:
                    return Flash(t, overshoot);
                default: return PowOut(t, 2);
            }
        }

        static float PowIn(float t, int p) { return (float)Math.Pow(t, p); }

        static float PowOut(float t, int p) { return 1f - (float)Math.Pow(1f - t, p); }

        static float PowInOut(float t, int p)
        {
            return t < 0.5f ? 0.5f * (float)Math.Pow(2 * t, p) : 1f - 0.5f * (float)Math.Pow(2 - 2 * t, p);
        }

        static float BounceOut(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        static float Elastic(Ease ease, float t, float amplitude, float period)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            float p = period > 0f ? period : (ease == Ease.InOutElastic ? 0.45f : 0.3f);
            float a = amplitude;
            float s;
            if (a < 1f) { a = 1f; s = p / 4f; }
            else s = p / TwoPi * (float)Math.Asin(1f / a);
            if (ease == Ease.InElastic)
            {
                float u = t - 1;
                return -(a * (float)Math.Pow(2, 10 * u) * (float)Math.Sin((u - s) * TwoPi / p));
            }
            if (ease == Ease.OutElastic)
            {
                return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * TwoPi / p) + 1f;
            }
            float v = t * 2 - 1;
            if (v < 0) return -0.5f * (a * (float)Math.Pow(2, 10 * v) * (float)Math.Sin((v - s) * TwoPi / p));
            return a * (float)Math.Pow(2, -10 * v) * (float)Math.Sin((v - s) * TwoPi / p) * 0.5f + 1f;
        }

        // Goes back and forth between start and end as many times as the overshoot says.
        static float Flash(float t, float flashes)
        {
            // All four flash eases share one curve here and period is ignored; in DOTween, In, Out
            // and InOut flash differ and period sets the easing of each flash.
            int steps = Math.Max(1, (int)Math.Round(flashes));
            float seg = t * steps;
            int index = (int)Math.Floor(seg);
            if (index >= steps) return steps % 2 == 1 ? 1f : 0f;
            float frac = seg - index;
            return index % 2 == 0 ? frac : 1f - frac;
        }
    }
}
