/*
 * On collection, plays a pooled coin sound and adds value to both the current and the total
 * currency.
 */
using UnityEngine;

public class ScoreCollectable : Collectable
{
	public int value = 1;

	public override void OnCollected()
	{		
		base.OnCollected();

		CollectableSFXController.instance.PlaySound();
		
		ApplicationModel.RunnerGameModel.Currency += value;
																										    
		ApplicationModel.RunnerGameModel.TotalCurrency += value;
	}
}
