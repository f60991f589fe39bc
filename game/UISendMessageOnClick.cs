/*
 * A button whose action hands pause and a callback to Utility.PerformAction; the callback invokes
 * onClickEvent with the button's own GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class SendMessageUIEvent : UnityEvent<GameObject> {}
public class UISendMessageOnClick : UIBaseButton
{
	public float pause;

	public SendMessageUIEvent onClickEvent;

	public override void ExecuteButtonAction()
	{
		Utility.PerformAction(this, pause, () =>
		{
			onClickEvent.Invoke(gameObject);
		});
	}
}
