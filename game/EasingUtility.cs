using UnityEngine;
/// <summary>
/// Holds the easing equations
/// </summary>
public class EasingUtility
{
    /// <summary>
    /// quad easing in - accelerating from zero velocity
    /// </summary>
    /// <param name="currentTime">Current time</param>
    /// <param name="duration">Duration</param>
    /// <returns></returns>
    public static float QuadIn(float currentTime, float duration)
    {
        // This is t squared; at half time it gives 0.25. There is no clamp, and a duration of 0
        // divides by zero.
        float tVal = currentTime / duration;
        return tVal * tVal;
    }
    /// <summary>
    /// Quad easing in and out - acceleration until halfway, then deceleration
    /// </summary>
    /// <param name="currentTime">Current time</param>
    /// <param name="duration">Duration</param>
    /// <returns></returns>
    public static float QuadInOut(float currentTime, float duration)
    {
        // Clamped to 0..1 outside the duration, unlike the other curves here.
        if (currentTime < 0)
            return 0;
        if (currentTime > duration)
            return 1;
        // Scales time so each half covers one unit. For example, duration 2 and time 1.5 becomes
        // 0.5 after the decrement and gives 0.875.
        currentTime /= duration / 2;
        if (currentTime < 1)
            return 0.5f * currentTime * currentTime;
        currentTime--;
        return -0.5f * (currentTime * (currentTime - 2) - 1);

    }

    
    /// <summary>
    /// Sine easing of value, acceleration until halfway, then deceleration
    /// </summary>
    /// <param name="currentTime">Current time in seconds</param>
    /// <param name="duration">Duration</param>
    /// <returns></returns>
    public static float SineInOut(float currentTime, float duration)
    {
        // Gives 0 at start, 0.5 at halfway and 1 at the end.
        return -0.5f * (Mathf.Cos(Mathf.PI * currentTime / duration) - 1);
    }
    /// <summary>
    /// Slight backtrack and accelerate
    /// </summary>
    /// <param name="currentTime">Current time</param>
    /// <param name="duration">Total duration</param>
    /// <returns></returns>
    public static float BackIn(float currentTime, float duration)
    {
        
        // With this value the curve dips to about -0.1 near t = 0.42 before rising to 1.
        float overshoot = 1.70158f;
        float tVal = currentTime / duration;
        return tVal * tVal * ((overshoot + 1) * tVal - overshoot);
    }

    /// <summary>
    /// Back Out easing equation - once end is reached backtracks slightly then eases into final position 
    /// </summary>
    /// <param name="currentTime">Current time</param>
    /// <param name="duration">Total Duration</param>
    /// <returns></returns>
    public static float BackOut(float currentTime, float duration)
    {
        float overshoot = 1.70158f;
        // The mirror of BackIn, peaking near 1.1 around t = 0.58 before settling at 1.
        float tVal = (currentTime / duration) - 1;
        return (tVal * tVal * ((overshoot + 1) * tVal + overshoot)) + 1;
    }

    public static float QuintIn(float currentTime, float duration)
    {
        float tVal = currentTime / duration;

        return (tVal * tVal * tVal * tVal * tVal);
    }

    /// <summary>
    /// Easing equation function for an elastic (exponentially decaying sine wave) easing out: 
    /// decelerating from zero velocity.
    ///
    /// @param currentTime current time elapsed
    /// @param duration total duration of the transition
    /// 
    /// @return The correct value.
    /// </summary>
    public static float easeOutElastic(float currentTime, float duration)
    {
        float t = currentTime / duration;

        float d = 1f;
        float p = d * .3f;
        float s = 0;
        float a = 0;
        
        // The ends return exactly 0 and 1. 1 is hit only when currentTime equals duration exactly.
        if (t == 0) return 0;
        if ((t /= d) == 1) return 1;
        
        // Because a starts at 0, this branch always runs, giving amplitude 1 and s as a quarter of
        // the 0.3 period.
        if (a == 0 || a < 1) {
            a = 1;
            s = p / 4;
        }
        else {
            s = p / (2 * Mathf.PI) * Mathf.Asin(1 / a);
        }
        
        // The swing decays as 2^(-10t); at t = 0.5 it is about 1/32 of full size.
        return a * Mathf.Pow(2, -10 * t) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p) + 1;
    }
}
