/*
 * Base for button effects: every stage method does nothing by default, and subclasses report
 * completion through EffectCompleteEvent.
 */
using UnityEngine;

/// <summary>
/// UIBase button effect.
/// All classes that implement this should override the effect stages.
/// </summary>
public class UIBaseButtonEffect : MonoBehaviour
{
	public delegate void EffectCompleteHandler();

	public event EffectCompleteHandler EffectCompleteEvent;

	public virtual void ExecuteTouchBeginEffect()
	{
	}

	public virtual void ExecuteTouchCancelledEffect()
	{
	}

	public virtual void ExecuteTouchMovedOutsideEffect()
	{
	}

	public virtual void ExecuteTouchMovedInsideEffect()
	{
	}

	/// <summary>
	/// Without an override, the end stage completes at once and raises EffectCompleteEvent
	/// immediately.
	/// </summary>
	public virtual void ExecuteTouchEndEffect()
	{
		this.OnTouchEndEffectComplete ();
	}

	protected virtual void OnTouchEndEffectComplete()
	{
		this.InvokeEffectCompleteEvent ();
	}

	protected virtual void InvokeEffectCompleteEvent()
	{
		if (this.EffectCompleteEvent != null)
		{
			this.EffectCompleteEvent();
		}
	}
}
