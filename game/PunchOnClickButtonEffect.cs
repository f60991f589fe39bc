using UnityEngine;

/// <summary>
/// PunchOnClickButtonEffect punches the scale on a UI widget for a specified amount in a set time.
/// </summary>
public class PunchOnClickButtonEffect : UIBaseButtonEffect
{
	public float time = 0.5f;
	public float amount = 0.2f;

	public override void ExecuteTouchEndEffect ()
	{
		// The punch size is relative to the current scale, e.g. scale 2 with amount 0.2 punches by
		// 0.4. The oncomplete message raises the completion event.
		iTween.PunchScale(this.gameObject, iTween.Hash("amount", this.transform.localScale * this.amount, "time", this.time, "oncomplete", "OnTouchEndEffectComplete"));
	}
}
