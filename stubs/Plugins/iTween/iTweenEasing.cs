// Stand-in for the iTween plug-in: the ease types and their curves.
using UnityEngine;

public partial class iTween
{
    public enum EaseType
    {
        easeInQuad,
        easeOutQuad,
        easeInOutQuad,
        easeInCubic,
        easeOutCubic,
        easeInOutCubic,
        easeInQuart,
        easeOutQuart,
        easeInOutQuart,
        easeInQuint,
        easeOutQuint,
        easeInOutQuint,
        easeInSine,
        easeOutSine,
        easeInOutSine,
        easeInExpo,
        easeOutExpo,
        easeInOutExpo,
        easeInCirc,
        easeOutCirc,
        easeInOutCirc,
        linear,
        spring,
        easeInBounce,
        easeOutBounce,
        easeInOutBounce,
        easeInBack,
        easeOutBack,
        easeInOutBack,
        easeInElastic,
        easeOutElastic,
        easeInOutElastic,
        punch
    }

    /// <summary>Eased progress for t in 0..1: 0 at the start and 1 at the end (punch: 0 at both ends).</summary>
    static float Evaluate(EaseType ease, float t)
    {
        // Gives only the eased progress, which callers must map onto their own start and end
        // values, whereas the plug-in's easing functions take start, end and the time value and
        // return the interpolated value themselves.
        switch (ease)
        {
            case EaseType.linear: return t;
            // A decaying cosine that settles at 1; the plug-in's spring uses a different,
            // sine-based curve, so values between the ends differ from it.
            case EaseType.spring: return 1f - Mathf.Cos(t * 4.5f * Mathf.PI) * Mathf.Exp(-6f * t);
            case EaseType.easeInQuad: return In(t, 2);
            case EaseType.easeOutQuad: return Out(t, 2);
            case EaseType.easeInOutQuad: return InOut(t, 2);
            case EaseType.easeInCubic: return In(t, 3);
            case EaseType.easeOutCubic: return Out(t, 3);
            case EaseType.easeInOutCubic: return InOut(t, 3);
            case EaseType.easeInQuart: return In(t, 4);
            case EaseType.easeOutQuart: return Out(t, 4);
            case EaseType.easeInOutQuart: return InOut(t, 4);
            case EaseType.easeInQuint: return In(t, 5);
            case EaseType.easeOutQuint: return Out(t, 5);
            case EaseType.easeInOutQuint: return InOut(t, 5);
            case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case EaseType.easeInOutSine: return (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
            case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeInOutExpo:
                if (t <= 0f || t >= 1f)
                {
                    return t <= 0f ? 0f : 1f;
                }
                return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
            case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
            case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
            case EaseType.easeInOutCirc:
                return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f : (Mathf.Sqrt(1f - (2f - 2f * t) * (2f - 2f * t)) + 1f) / 2f;
            case EaseType.easeInBounce: return 1f - BounceOut(1f - t);
            case EaseType.easeOutBounce: return BounceOut(t);
            case EaseType.easeInOutBounce: return t < 0.5f ? (1f - BounceOut(1f - 2f * t)) / 2f : (1f + BounceOut(2f * t - 1f)) / 2f;
            case EaseType.easeInBack: return BackIn(t, 1.70158f);
            case EaseType.easeOutBack: return 1f - BackIn(1f - t, 1.70158f);
            case EaseType.easeInOutBack: return t < 0.5f ? BackIn(2f * t, 1.70158f * 1.525f) / 2f : 1f - BackIn(2f - 2f * t, 1.70158f * 1.525f) / 2f;
            case EaseType.easeInElastic: return 1f - ElasticOut(1f - t);
            case EaseType.easeOutElastic: return ElasticOut(t);
            case EaseType.easeInOutElastic: return t < 0.5f ? (1f - ElasticOut(1f - 2f * t)) / 2f : (1f + ElasticOut(2f * t - 1f)) / 2f;
            case EaseType.punch: return Punch(t);
            default: return t;
        }
    }

    static float In(float t, int power)
    {
        return Mathf.Pow(t, power);
    }

    static float Out(float t, int power)
    {
        return 1f - Mathf.Pow(1f - t, power);
    }

    static float InOut(float t, int power)
    {
        return t < 0.5f ? In(2f * t, power) / 2f : 0.5f + Out(2f * t - 1f, power) / 2f;
    }

    static float BackIn(float t, float overshoot)
    {
        return t * t * ((overshoot + 1f) * t - overshoot);
    }

    static float BounceOut(float t)
    {
        const float k = 7.5625f;
        if (t < 1f / 2.75f)
        {
            return k * t * t;
        }
        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return k * t * t + 0.75f;
        }
        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return k * t * t + 0.9375f;
        }
        t -= 2.625f / 2.75f;
        return k * t * t + 0.984375f;
    }

    static float ElasticOut(float t)
    {
        if (t <= 0f || t >= 1f)
        {
            return t <= 0f ? 0f : 1f;
        }
        return Mathf.Pow(2f, -10f * t) * Mathf.Sin((10f * t - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
    }

    /// <summary>A kick that overshoots to 1 early, swings back and settles to 0 at t = 1.</summary>
    static float Punch(float t)
    {
        if (t <= 0f || t >= 1f)
        {
            return 0f;
        }
        return Mathf.Sin(t * 5f * Mathf.PI) * Mathf.Pow(1f - t, 1.5f);
    }
}
