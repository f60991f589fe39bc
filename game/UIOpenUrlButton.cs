/*
 * A button whose action opens url through Application.OpenURL.
 */
using UnityEngine;

public class UIOpenUrlButton : UIBaseButton
{
	public string url;

	public override void ExecuteButtonAction()
	{
		Application.OpenURL(url);
	}
}
