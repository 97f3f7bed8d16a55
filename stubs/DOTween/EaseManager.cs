// Replacement for DOTween: the easing functions (standard Penner-style curves), own code.
using System;
using UnityEngine;

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        const float PiOver2 = (float)(Math.PI * 0.5), TwoPi = (float)(Math.PI * 2);

        public static float Evaluate(Ease easeType, float time, float duration, float overshootOrAmplitude, float period)
        {
            if (duration <= 0) return 1;
            float t = time / duration;
            float s = overshootOrAmplitude;
            switch (easeType)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * PiOver2);
                case Ease.OutSine: return (float)Math.Sin(t * PiOver2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return -t * (t - 2);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = t - 1; return u * u * u + 1; }
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 + 4 * (t - 1) * (t - 1) * (t - 1);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: { float u = t - 1; return 1 - u * u * u * u; }
                case Ease.InOutQuart: { if (t < 0.5f) return 8 * t * t * t * t; float u = t - 1; return 1 - 8 * u * u * u * u; }
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: { float u = t - 1; return 1 + u * u * u * u * u; }
                case Ease.InOutQuint: { if (t < 0.5f) return 16 * t * t * t * t * t; float u = t - 1; return 1 + 16 * u * u * u * u * u; }
                case Ease.InExpo: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0) return 0;
                    if (t >= 1) return 1;
                    return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1 - 0.5f * (float)Math.Pow(2, -20 * t + 10);
                case Ease.InCirc: return 1 - (float)Math.Sqrt(Math.Max(0, 1 - t * t));
                case Ease.OutCirc: { float u = t - 1; return (float)Math.Sqrt(Math.Max(0, 1 - u * u)); }
                case Ease.InOutCirc:
                    if (t < 0.5f) return 0.5f * (1 - (float)Math.Sqrt(Math.Max(0, 1 - 4 * t * t)));
                    { float u = 2 * t - 2; return 0.5f * ((float)Math.Sqrt(Math.Max(0, 1 - u * u)) + 1); }
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: { float u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
                case Ease.InOutBack:
                {
                    float s2 = s * 1.525f, u = t * 2;
                    if (u < 1) return 0.5f * (u * u * ((s2 + 1) * u - s2));
                    u -= 2;
                    return 0.5f * (u * u * ((s2 + 1) * u + s2) + 2);
                }
                case Ease.InElastic: return t <= 0 ? 0 : t >= 1 ? 1 : -ElasticWave(t - 1, s, period > 0 ? period / duration : 0.3f);
                case Ease.OutElastic: return t <= 0 ? 0 : t >= 1 ? 1 : ElasticDecay(t, s, period > 0 ? period / duration : 0.3f) + 1;
                case Ease.InOutElastic:
                {
                    if (t <= 0) return 0;
                    if (t >= 1) return 1;
                    float p = period > 0 ? period / duration : 0.45f, u = t * 2;
                    return u < 1 ? -0.5f * ElasticWave(u - 1, s, p) : 0.5f * ElasticDecay(u - 1, s, p) + 1;
                }
                case Ease.InBounce: return 1 - BounceOut(1 - t);
                case Ease.OutBounce: return BounceOut(t);
                case Ease.InOutBounce: return t < 0.5f ? (1 - BounceOut(1 - 2 * t)) * 0.5f : BounceOut(2 * t - 1) * 0.5f + 0.5f;
                case Ease.Flash: case Ease.InFlash: case Ease.OutFlash: case Ease.InOutFlash:
                    return Flash(easeType, t, s, period);
                case Ease.INTERNAL_Zero: return 1;
                default: return t;
            }
        }

        // Curve ease: the curve is read over its own time span (0 … last key time).
        internal static float EvaluateCurve(AnimationCurve curve, float time, float duration)
        {
            if (curve == null || duration <= 0) return duration <= 0 ? 1 : time / duration;
            float span = curve.length > 0 ? curve[curve.length - 1].time : 1f;
            return curve.Evaluate(time / duration * span);
        }

        static float AmplitudeShift(ref float a, float p)
        {
            if (a < 1) { a = 1; return p / 4; }
            return p / TwoPi * (float)Math.Asin(1 / a);
        }

        // u <= 0: the growing part of an elastic ease.
        static float ElasticWave(float u, float a, float p)
        {
            float shift = AmplitudeShift(ref a, p);
            return a * (float)Math.Pow(2, 10 * u) * (float)Math.Sin((u - shift) * TwoPi / p);
        }

        // u >= 0: the decaying part of an elastic ease.
        static float ElasticDecay(float u, float a, float p)
        {
            float shift = AmplitudeShift(ref a, p);
            return a * (float)Math.Pow(2, -10 * u) * (float)Math.Sin((u - shift) * TwoPi / p);
        }

        static float BounceOut(float t)
        {
            const float k = 7.5625f, d = 2.75f;
            if (t < 1 / d) return k * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
            t -= 2.625f / d;
            return k * t * t + 0.984375f;
        }

        // Flash eases: the value goes up and down between 0 and 1, one half-wave per flash
        // (overshoot = number of flashes); period > 0 makes later flashes weaker, < 0 stronger.
        static float Flash(Ease type, float t, float flashes, float period)
        {
            int n = Math.Max(1, (int)Math.Round(flashes));
            if (t >= 1) return n % 2 == 1 ? 1 : 0;
            float x = t * n;
            int step = Math.Min(n - 1, (int)x);
            float f = x - step;
            switch (type)
            {
                case Ease.InFlash: f = f * f; break;
                case Ease.OutFlash: f = 1 - (1 - f) * (1 - f); break;
                case Ease.InOutFlash: f = f * f * (3 - 2 * f); break;
            }
            float v = step % 2 == 0 ? f : 1 - f;
            if (period != 0)
            {
                float w = (float)Math.Pow(1 - Math.Min(0.99f, Math.Abs(period) * 0.1f), step);
                v = period > 0 ? v * w : 1 - (1 - v) * w;
            }
            return v;
        }
    }
}
