/*
 * Back action that runs its stored delegate, or does nothing when none is set.
 */
using System;

public class LambdaDeviceBackButtonAction : AbstractDeviceBackButtonAction
{
	public Action lamba;

    public override void ExecuteBackButtonAction() 
    {
		if (lamba != null)
		{
			lamba();
		}
    }
}
