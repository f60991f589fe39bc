/*
 * Counts down delay seconds of scaled frame time while enabled, then plays timeoutAudioID through
 * the AudioManager at the given priority, passing the stored callbacks, the trigger and complete
 * events, and the filter values as arguments. Reset is subscribed to completion, so each finished
 * sound restarts the countdown. The component starts disabled, so enabling it starts the first
 * countdown. DeactivateTimeout and ReinstateTimeout suspend it while remembering whether it was
 * enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class AudioTimeoutTrigger : MonoBehaviour 
{
	public float delay = 10f; // how long till the sound auto-triggers
	public string timeoutAudioID;
	public int priority;

	// Filters will be passed into the audio
	public Dictionary<string, Func<object>> filters = new Dictionary<string, Func<object>>();

	private float counter;
    private bool fired = false;
    private bool timeoutDeactivated = false;
    private bool previousTimeoutValue = false;

	// TimedActions that fire through the audio queue
	public List<TimedAction> callbacks = new List<TimedAction> ();

	// hook here to do something when the timeout fires
	public event Action onTimeoutTrigger;

	// When the sound completes
	public event Action onTimeoutComplete;

    public bool IsDeactivated
    {
        get
        {
            return timeoutDeactivated;
        }
    }

	public void Awake()
	{
		// disable so OnEnable() hasn't been called
		this.enabled = false;

		this.onTimeoutComplete += this.Reset;
	}

	public void Reset()
	{
		this.fired = false;
		this.counter = this.delay;
	}

	public void Fire()
	{
		// A call made after it has already fired, or with an empty audio id, only restarts the
		// countdown and plays nothing.
		if (!this.fired && !string.IsNullOrEmpty(this.timeoutAudioID))
		{
			this.fired = true;

			// Clears the fired flag on the reused callbacks so they can run again for this play.
			this.callbacks.ForEach((t)=>
			{
				t.fired = false;
			});

			List<object> audioCallbacks = new List<object>(this.callbacks.Cast<object>());

			if (this.onTimeoutTrigger != null)
			{
				audioCallbacks.Add(new TimedAction(this.onTimeoutTrigger, 0f, null, 0f));
			}

			if (this.onTimeoutComplete != null)
			{
				audioCallbacks.Add(new TimedAction(this.onTimeoutComplete, 1f, null, 0f));
			}

			// Each filter adds two arguments, its key and then its evaluated value; for example
			// key "x" with a func returning 3 adds "x", 3.
			foreach (string key in this.filters.Keys)
			{
				audioCallbacks.Add(key);
				audioCallbacks.Add(this.filters[key]());
			}

			AudioManager.Play(this.timeoutAudioID, this.priority, audioCallbacks.ToArray());
		}
		else
		{
			this.Reset();
		}
	}

    public void DeactivateTimeout()
    {
        previousTimeoutValue = this.enabled;
        this.enabled = false;
        timeoutDeactivated = true;
    }
    
    public void ReinstateTimeout()
    {
        if (timeoutDeactivated)
        {
            this.enabled = previousTimeoutValue;
            timeoutDeactivated = false;
        }
    }

    public void SetEnabledValueOnTimeoutReinstate(bool value)
    {
        this.previousTimeoutValue = value;   
    }

	public void OnEnable()
	{
		this.Reset();
	}

	public void Update()
	{
		if (!this.fired)
		{
			this.counter -= Time.deltaTime;

			if (this.counter < 0f)
			{
				this.Fire();
			}
		}
	}
}
