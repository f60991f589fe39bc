using UnityEngine;

/// <summary>
/// Purchase prompt that checks the model's TotalCurrency against buyAmount and reports the outcome
/// through two events.
/// </summary>
public class BuyEventUIView : MonoBehaviour
{
	/// <summary>
	/// Empty delegates let the events be raised without a null check when nobody subscribes.
	/// </summary>
	public event System.Action BuyConfirmEvent=delegate{};
	public event System.Action BuyCancelEvent=delegate{};

	public TextMesh totalScoreText;
	public TextMesh requiredCurrencyText;
	public int buyAmount;

	protected RunnerGameModel runnerGameModel;

	public void Awake()
	{
		runnerGameModel=ApplicationModel.RunnerGameModel;
	}

	/// <summary>
	/// -1 keeps the buyAmount set in the inspector or by an earlier call.
	/// </summary>
	public virtual void Init(int initBuyAmount=-1)
	{
		if (initBuyAmount!=-1) buyAmount=initBuyAmount; //only change the amount if a new one is specified

		totalScoreText.text=runnerGameModel.TotalCurrency.ToString();
		requiredCurrencyText.text=buyAmount.ToString();
	}

	public virtual void BuyEventConfirm()
	{
		// With too little currency nothing happens and no event fires, so the prompt stays open.
		if (runnerGameModel.TotalCurrency>=buyAmount) {//player has enough currency
			runnerGameModel.TotalCurrency-=buyAmount; //deduct purchase from TotalCurrency
			
			// also deduct from the current run's currency, never going below zero
			runnerGameModel.Currency-=buyAmount;
			if (runnerGameModel.Currency < 0)
			{
				runnerGameModel.Currency = 0;
			}

			// The cached total, the save data and the stored save are updated together so the new
			// balance survives a restart.
			runnerGameModel.cachedTotalCurrency=runnerGameModel.TotalCurrency;
			ApplicationModel.SaveData.currency=runnerGameModel.TotalCurrency;
			ApplicationModel.SaveData.Save();

			InvokeBuyConfirmEvent();
		}
	}

	public virtual void BuyEventCancel()
	{
		InvokeBuyCancelEvent();
	}

	protected void InvokeBuyConfirmEvent() //--protected method for child classes to invoke the event
	{
		BuyConfirmEvent();
	}

	protected void InvokeBuyCancelEvent() //--protected method for child classes to invoke the event
	{
		BuyCancelEvent();
	}

	public virtual void OnBuyEventConfirmPressed()
	{
		BuyEventConfirm();
	}

	public virtual void OnBuyEventCancelPressed()
	{
		BuyEventCancel();
	}
}
