using System;
using UnityEngine;

/// <summary>
/// An action that happens at a set time into, or before/after, the end of an audio clip.
/// </summary>
public class TimedAction
{
    private Action action;
    private float time;
    private string key;
    private float normalizedTime = -1;

    public bool fired = false;

    /// <summary>
    /// Constructs a new TimedAction
    /// </summary>
    /// <param name="action">The Action to perform at the given time.</param>
    /// <param name="normalizedTime">The fraction of the given time at which to fire.</param>
    /// <param name="key">The clip or channel to apply the action to.</param>
    /// <param name="time">The time in seconds.</param>
    public TimedAction(Action action, float normalizedTime = 1f, string key = null, float time = 0)
    {
        this.action = action;
        this.normalizedTime = normalizedTime;
        this.key = key;
        this.Time = time;
    }

    public string Key
    {
        get {
            return key;
        }
    }
     
    public float Time
    {
        get {
            return time;
        }
        set {
            // Values at or below Epsilon are ignored and the previous time is kept, so the
            // constructor's default of 0 leaves time at 0.
            if (value > Mathf.Epsilon) {
                // The value is scaled, so 4s with normalizedTime 0.5 stores 2s.
                time = value * normalizedTime;
            }
        }
    }

    /// <summary>
    /// Fire the TimedAction.
    /// </summary>
    public void Fire()
    {        
        // The fired flag makes the action run at most once, even though Tick keeps calling Fire
        // after time passes zero.
        if (!fired) {
            fired = true;

            if (action != null) {
                action();
            }
        }
    }

    /// <summary>
    /// Processes the TimedActions time parameter and fires if needed.
    /// </summary>
    public void Tick()
    {
        time -= UnityEngine.Time.deltaTime;

        if (time <= 0) {
            Fire();
        }
    }
}
