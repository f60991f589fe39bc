using UnityEngine;

/// <summary>
/// UIAbstractNavigateButton represents a button that navigates between UIBase windows.
/// </summary>
public abstract class UIAbstractNavigateButton : UIBaseButton
{
	public float pauseTime;
	public override void ExecuteButtonAction()
	{
		// Disables touch input so no further touches are handled while the scene is changing.
		this.touchController.enabled = false;
		
		if (this.pauseTime > 0f)
		{
			// Waits pauseTime seconds before changing scene.
			Utility.PerformAction(this, this.pauseTime, this.ChangeScene);
		}
		else
		{
			this.ChangeScene();
		}
	}

	public abstract void ChangeScene();
}
