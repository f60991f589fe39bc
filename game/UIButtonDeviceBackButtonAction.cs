using UnityEngine;

/// <summary>
/// UIButtonDeviceBackButtonAction simulates the button pressing the UIBaseButton component is assigned.
/// </summary>
public class UIButtonDeviceBackButtonAction : AbstractDeviceBackButtonAction
{
    protected UIBaseButton button;

    public override void Start()
    {
        // Registers before looking up the button; the lookup only matters when the action runs.
        base.Start();
        button = GetComponent<UIBaseButton>();
    }


    public override void ExecuteBackButtonAction()
    {
        if (button != null)
        {
            button.ExecuteButtonAction();
        }
    }
}
