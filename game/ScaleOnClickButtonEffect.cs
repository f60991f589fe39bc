using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// ScaleOnClickButtonEffect scales the UIBase button to the specified amount over a given time.
/// </summary>
public class ScaleOnClickButtonEffect : UIBaseButtonEffect
{

	public float amount = 0.9f;
	public float time = 0.2f;
	public bool ignoreTimeScale;

	private Vector3 initialScale;
	private bool isDuringBeginEffect; // only start end effect once begin effect is complete
    private bool isDuringEndEffect; // only start apply end after this has finished
	private float soundTimeoutCounter; // When a sound was last played
	private Queue<Action> effectQueue = new Queue<Action> ();
	private bool canCreateSound = true; // track whether we can play here
	private float timeout = 0.5f; // Seconds
    public void Awake()
	{
		// The scale recorded here is the rest scale that every effect returns to.
		this.initialScale = this.transform.localScale;
	}

	void OnEnable()
	{
		// Re-enabling puts the button back at rest, in case it was disabled mid-tween.
		this.transform.localScale = this.initialScale;
		iTween.Stop(this.gameObject);
		this.isDuringBeginEffect = false;
        this.isDuringEndEffect = false;
		this.effectQueue.Clear();
	}

	void Update()
	{
		if (!this.canCreateSound)
		{
			this.soundTimeoutCounter += Time.deltaTime;

			// After 0.5 seconds the sound cooldown is re-armed.
			if (this.soundTimeoutCounter >= this.timeout)
			{
				this.canCreateSound = true;
			}
		}
	}

	public override void ExecuteTouchBeginEffect()
	{
		bool playSound = this.canCreateSound;
		if (this.canCreateSound)
		{
			this.canCreateSound = false;
			this.soundTimeoutCounter = 0f;
		}

        // A press during the release animation does not shrink the button again.
        if (!isDuringEndEffect)
        {
            isDuringBeginEffect = true;

            iTween.Stop(this.gameObject);
            iTween.ScaleTo(this.gameObject, iTween.Hash("scale", this.initialScale * this.amount, "time", this.time, "ignoretimescale", this.ignoreTimeScale, "oncomplete", "OnTouchBeginEffectComplete"));
        }


		// Play this sound for the callsheet plus and minus buttons, at most once per cooldown
		if (playSound && ((gameObject.name == "nn_minigame_callsheet_minus") || (gameObject.name == "nn_minigame_callsheet_plus")))
		{
			AudioManager.Play("sfx_minigames_makeup_buttonout");
		}
	}

	protected void OnTouchBeginEffectComplete()
	{
		this.isDuringBeginEffect = false;

		// Runs a release that was deferred until the press shrink finished.
		if (this.effectQueue.Count > 0)
		{
			this.effectQueue.Dequeue().Invoke();
		}
	}

	public override void ExecuteTouchCancelledEffect ()
	{
		// Stopping the press shrink ends the begin effect, so a later release is not queued for it.
		this.isDuringBeginEffect = false;
		iTween.Stop(this.gameObject);
		iTween.ScaleTo(this.gameObject, iTween.Hash("scale", this.initialScale, "time", this.time, "ignoretimescale", this.ignoreTimeScale));
	}

	public override void ExecuteTouchMovedOutsideEffect ()
	{
		this.ExecuteTouchCancelledEffect();
	}

	public override void ExecuteTouchMovedInsideEffect ()
	{
		iTween.Stop(this.gameObject);

		iTween.ScaleTo(this.gameObject, iTween.Hash("scale", this.initialScale * this.amount, "time", this.time, "ignoretimescale", this.ignoreTimeScale));
	}

	public override void ExecuteTouchEndEffect ()
	{
		System.Action finalEffectAction = () =>
		{
			this.isDuringEndEffect = true;

			iTween.Stop(this.gameObject);
			iTween.ScaleTo(this.gameObject, iTween.Hash("scale", this.initialScale, "time", this.time, "ignoretimescale", this.ignoreTimeScale, "oncomplete", "OnTouchEndEffectComplete"));
		};

		// only apply the end effect once the begin effect has completed
		if (this.isDuringBeginEffect)
		{
			this.effectQueue.Enqueue(finalEffectAction);
		}
		else
		{
			finalEffectAction();
		}
	}
    protected override void OnTouchEndEffectComplete()
    {
        // Clears the flag before raising completion so that new presses are accepted.
        this.isDuringEndEffect = false;
        base.OnTouchEndEffectComplete();
    }
}
