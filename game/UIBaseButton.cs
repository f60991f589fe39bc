/*
 * Base for trigger-collider buttons that play UIBaseButtonEffect components and then run
 * ExecuteButtonAction. OnTouchBegin starts the begin effects and marks the press, move events
 * switch inside and outside effects once per crossing, and OnTouchEnd starts the end effects. The
 * action runs at once when executeActionImmediately is set or there are no effects; otherwise
 * EventCompleteCounter runs it after the effects report completion.
 */
using UnityEngine;

public abstract class UIBaseButton : BaseTouchReceiver
{
	public bool executeActionImmediately = true;
	protected UIBaseButtonEffect[] effects;
	private int effectCallCount;
	private bool touchDown;
	private bool fireMoveOutsideEvent;
	private bool isExecutingEndEffect;

	public override void Start()
	{
		base.Start();

		Collider collider        = gameObject.GetComponent<Collider>();
		Collider2D collider2D    = gameObject.GetComponent<Collider2D>();

		if (collider)
		{
			collider.isTrigger = true;
		}
		if (collider2D)
		{
			collider2D.isTrigger = true;
		}

		touchDown = false;
		isExecutingEndEffect = false;
		effects = gameObject.GetComponents<UIBaseButtonEffect>();

		if (effects != null && effects.Length > 0)
		{
			foreach (UIBaseButtonEffect effect in effects)
			{
				effect.EffectCompleteEvent += EventCompleteCounter;
			}
		}
	}

	private void OnEnable()
	{
		// Resets press state so a button disabled mid-press starts clean.
		touchDown = false;
		effectCallCount = 0;
		isExecutingEndEffect = false;
	}

	public virtual void OnDestroy()
	{
		if (effects != null && effects.Length > 0)
		{
			foreach (UIBaseButtonEffect effect in effects)
			{
				effect.EffectCompleteEvent -= EventCompleteCounter;
			}
		}
	}

	public override void OnTouchBegin(TouchData touch)
	{
		if (touchDown)
		{
			return;
		}

		if (effects != null && effects.Length > 0)
		{
			effectCallCount = 0;
			foreach (UIBaseButtonEffect effect in effects)
			{
				effect.ExecuteTouchBeginEffect();
			}
		}

		touchDown = true;
		isExecutingEndEffect = false;
		// Starting true means the first move outside fires the outside effects; a move back inside
		// then fires the inside effects once.
		fireMoveOutsideEvent = true;
	}

	public override void OnTouchCancelled(TouchData touch)
	{
		if (!touchDown)
		{
			return;
		}

		if (effects != null && effects.Length > 0)
		{
			foreach (UIBaseButtonEffect effect in effects)
			{
				effect.ExecuteTouchCancelledEffect();
			}
		}

		touchDown = false;
	}

	public override void OnTouchMove(TouchData touch)
	{
		if (!fireMoveOutsideEvent)
		{
			fireMoveOutsideEvent = true;

			if (effects != null && effects.Length > 0)
			{
				foreach (UIBaseButtonEffect effect in effects)
				{
					effect.ExecuteTouchMovedInsideEffect();
				}
			}
		}
	}

	public override void OnTouchMoveOutside(TouchData touch)
	{
		if (fireMoveOutsideEvent)
		{
			fireMoveOutsideEvent = false;

			foreach (UIBaseButtonEffect effect in effects)
			{
				effect.ExecuteTouchMovedOutsideEffect();
			}
		}
	}

	public override void OnTouchEnd(TouchData touch)
	{

		// Guards against a second end while end effects are still running, and against an end with
		// no matching begin (such as the one TouchController.OnDisable sends when the action
		// disables touch).
		if (isExecutingEndEffect || !touchDown)
		{
			return;
		}

		if (effects != null && effects.Length > 0)
		{
			isExecutingEndEffect = true;
			foreach (UIBaseButtonEffect effect in effects)
			{
				effect.ExecuteTouchEndEffect();
			}

			// touchDown stays set until an effect reports completion, so a new press is ignored
			// while the end effects play.
			if (executeActionImmediately)
			{
				ExecuteButtonAction();
			}
		}
		else
		{
			touchDown = false;
			ExecuteButtonAction();
		}
	}

	public void EventCompleteCounter()
	{
		effectCallCount++;

		// Example: with three effects and executeActionImmediately false, the third completion
		// runs the action and clears isExecutingEndEffect. With executeActionImmediately true,
		// that flag stays set until the next OnTouchBegin or OnEnable.
		if (effectCallCount >= effects.Length && !executeActionImmediately)
		{
			ExecuteButtonAction();
			isExecutingEndEffect = false;
		}

		// Every completion clears touchDown, whether or not the action ran.
		touchDown = false;
	}

	public abstract void ExecuteButtonAction();
}
