/*
 * Adds a time limit to the buy prompt. StartCountdown runs a coroutine that rescales timerBar each
 * frame from the time left and cancels the purchase once buyCountdown seconds have run out.
 * Confirming, which works only when the player has enough currency, stops the coroutine and raises
 * the confirm event without taking any currency here. Cancelling stops it and raises the cancel
 * event.
 */
using UnityEngine;
using System.Collections;

public class BuyEventTimedUIView : BuyEventUIView
{
	public Transform timerBar;
	public float buyCountdown=5f;
	protected float timerBarStartScaleX=-1f;
	protected Coroutine buyCountdownCoroutine;

	public override void Init(int initBuyAmount)
	{
		base.Init(initBuyAmount);

		// The value -1 means the width has not been read yet, so the first Init stores the bar's
		// width as set in the scene and later Inits put it back.
		if (timerBarStartScaleX==-1f) {
			timerBarStartScaleX=timerBar.localScale.x; //set starting scale only one time at the start of the game
		} else {
			timerBar.localScale=new Vector3(timerBarStartScaleX, timerBar.localScale.y, timerBar.localScale.z); //reset to starting scale
		}
	}

	public virtual void StartCountdown()
	{
		buyCountdownCoroutine=StartCoroutine(ContinueCountdownCoroutine(buyCountdown));
	}

	protected IEnumerator ContinueCountdownCoroutine(float time)
	{
		float timer=buyCountdown;

		while (timer>0f) {
			timer-=Time.deltaTime;
			timerBar.localScale=new Vector3(Utility.LerpRange(timerBarStartScaleX, 0f, buyCountdown, 0f, timer), timerBar.localScale.y, timerBar.localScale.z);
			yield return null;
		}

		BuyEventCancel();
	}

	public override void BuyEventConfirm()
	{
		if (runnerGameModel.TotalCurrency>=buyAmount) {//player has enough currency
			StopCoroutine(buyCountdownCoroutine);
			InvokeBuyConfirmEvent();
		}
	}

	public override void BuyEventCancel()
	{
		StopCoroutine(buyCountdownCoroutine);
		InvokeBuyCancelEvent();
	}
}
