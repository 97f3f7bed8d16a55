// Easing curves: each maps progress t (0..1) to a value between start and end; EaseType names the curve (config files name them by these strings).
using System;

public static class EasingCurvesUtil
{
    /// <summary>
    /// Member order sets the numeric values, and each alias shares its curve's value. Inserting
    /// members shifts every later number, and ToString of a shared value may print either name.
    /// </summary>
    public enum EaseType
    {
        linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, easeInBounce, easeOutBounce, easeInOutBounce,
        easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic,
        spring, softlinearToEaseInQuad,
        // Other spellings of the same curves.
        None = linear, LinearTween = linear, easeoutQuad = easeOutQuad, QuintOut = easeOutQuint, CirOut = easeOutCirc,
        EaseInCirc = easeInCirc, EaseInOutSine = easeInOutSine, EaseOutBounce = easeOutBounce, EaseInBack = easeInBack,
    }

    /// <summary>
    /// t is not clamped: most curves extrapolate outside 0..1, Expo and Elastic pin the ends, and
    /// Circ keeps the square root's argument at zero or above.
    /// </summary>
    public static float Easing(float start, float end, float t, EaseType type = EaseType.linear)
    {
        switch (type)
        {
            case EaseType.easeInQuad: return easeInQuad(start, end, t);
            case EaseType.easeOutQuad: return easeOutQuad(start, end, t);
            case EaseType.easeInOutQuad: return InOut(start, end, t, 2);
            case EaseType.easeInCubic: return start + (end - start) * t * t * t;
            case EaseType.easeOutCubic: return easeOutCubic(start, end, t);
            case EaseType.easeInOutCubic: return InOut(start, end, t, 3);
            case EaseType.easeInQuart: return start + (end - start) * t * t * t * t;
            case EaseType.easeOutQuart: return easeOutQuart(start, end, t);
            case EaseType.easeInOutQuart: return InOut(start, end, t, 4);
            case EaseType.easeInQuint: return start + (end - start) * (float)Math.Pow(t, 5);
            case EaseType.easeOutQuint: return start + (end - start) * (1f - (float)Math.Pow(1f - t, 5));
            case EaseType.easeInOutQuint: return InOut(start, end, t, 5);
            case EaseType.easeInSine: return start + (end - start) * (1f - (float)Math.Cos(t * Math.PI / 2));
            case EaseType.easeOutSine: return start + (end - start) * (float)Math.Sin(t * Math.PI / 2);
            case EaseType.easeInOutSine: return start + (end - start) * 0.5f * (1f - (float)Math.Cos(t * Math.PI));
            // 2^(10(t-1)) is about 0.001 at t 0, not 0, so the ends are forced to exact start and
            // end.
            case EaseType.easeInExpo: return start + (end - start) * (t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1)));
            case EaseType.easeOutExpo: return start + (end - start) * (t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t));
            case EaseType.easeInOutExpo:
                if (t <= 0f) return start;
                if (t >= 1f) return end;
                return start + (end - start) * (t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10));
            case EaseType.easeInCirc: return start + (end - start) * (1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t)));
            case EaseType.easeOutCirc: return start + (end - start) * (float)Math.Sqrt(Math.Max(0f, 1f - (t - 1f) * (t - 1f)));
            case EaseType.easeInOutCirc:
                return start + (end - start) * (t < 0.5f
                    ? 0.5f * (1f - (float)Math.Sqrt(Math.Max(0f, 1f - 4f * t * t)))
                    : 0.5f * ((float)Math.Sqrt(Math.Max(0f, 1f - (2f * t - 2f) * (2f * t - 2f))) + 1f));
            // In curves mirror the out curve as 1 - f(1 - t); in-out halves scale both to half the
            // range.
            case EaseType.easeInBounce: return start + (end - start) * (1f - Bounce(1f - t));
            case EaseType.easeOutBounce: return start + (end - start) * Bounce(t);
            case EaseType.easeInOutBounce:
                return start + (end - start) * (t < 0.5f ? 0.5f * (1f - Bounce(1f - 2f * t)) : 0.5f * Bounce(2f * t - 1f) + 0.5f);
            // Back with overshoot 1.70158 dips below start before rising: near t 0.42 it reaches
            // about -0.1 of the range.
            case EaseType.easeInBack: return start + (end - start) * t * t * (2.70158f * t - 1.70158f);
            case EaseType.easeOutBack: { float u = t - 1f; return start + (end - start) * (1f + u * u * (2.70158f * u + 1.70158f)); }
            case EaseType.easeInOutBack:
            {
                // In-out Back scales the overshoot by 1.525 because each half covers only half the
                // span.
                const float s = 1.70158f * 1.525f;
                float u = t * 2f;
                float k = u < 1f ? 0.5f * u * u * ((s + 1f) * u - s) : 0.5f * ((u - 2f) * (u - 2f) * ((s + 1f) * (u - 2f) + s) + 2f);
                return start + (end - start) * k;
            }
            case EaseType.easeInElastic: return start + (end - start) * (1f - Elastic(1f - t));
            case EaseType.easeOutElastic: return easeOutElastic(start, end, t);
            case EaseType.easeInOutElastic:
                return start + (end - start) * (t < 0.5f ? 0.5f * (1f - Elastic(1f - 2f * t)) : 0.5f * Elastic(2f * t - 1f) + 0.5f);
            case EaseType.spring:
            {
                // Gives exactly 0 at t 0 and exactly 1 at t 1 because the sine term is scaled by
                // (1 - t)^2.2.
                float k = (float)((Math.Sin(t * Math.PI * (0.2f + 2.5f * t * t * t)) * Math.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t)));
                return start + (end - start) * k;
            }
            // The mean of linear and quadratic. Example: t 0.5 gives 0.5 × (0.5 + 0.25) = 0.375.
            case EaseType.softlinearToEaseInQuad: return start + (end - start) * 0.5f * (t + t * t);
            default: return linear(start, end, t);
        }
    }

    public static float linear(float start, float end, float t) => start + (end - start) * t;
    public static float easeInQuad(float start, float end, float t) => start + (end - start) * t * t;
    /// <summary>
    /// -t(t - 2) equals 2t - t², which reaches 1 at t 1.
    /// </summary>
    public static float easeOutQuad(float start, float end, float t) => start - (end - start) * t * (t - 2f);
    public static float easeOutCubic(float start, float end, float t) { float u = t - 1f; return start + (end - start) * (u * u * u + 1f); }
    public static float easeOutQuart(float start, float end, float t) { float u = t - 1f; return start - (end - start) * (u * u * u * u - 1f); }
    public static float easeOutElastic(float start, float end, float t) => start + (end - start) * Elastic(t);

    private static float InOut(float start, float end, float t, int power)
    {
        // Both halves meet at 0.5 when t is 0.5, for any power. Example: power 2 at t 0.25 gives
        // 0.5 × 0.5² = 0.125.
        float k = t < 0.5f ? 0.5f * (float)Math.Pow(2f * t, power) : 1f - 0.5f * (float)Math.Pow(2f - 2f * t, power);
        return start + (end - start) * k;
    }

    private static float Bounce(float t)
    {
        // Four parabolic arcs with 7.5625 = 2.75². Their tops sit at 1, 0.75, 0.9375 and 0.984375
        // plus the rebound, and the last arc ends at exactly 1 when t is 1.
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }

    private static float Elastic(float t)
    {
        if (t <= 0f) return 0f;
        if (t >= 1f) return 1f;
        const float p = 0.3f;
        // The p/4 phase makes the sine equal -1 at t 0, so the formula starts at 0. It is not
        // exactly 1 at t 1, hence the clamp above.
        return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - p / 4f) * (2 * Math.PI) / p) + 1);
    }
}
