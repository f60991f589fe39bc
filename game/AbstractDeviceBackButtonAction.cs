using UnityEngine;

/// <summary>
/// AbstractDeviceBackButtonAction extendable base class. Whenever the Back Button component of the DeviceBackButtonManager is triggered (e.g. Pressing androidBackButton on device)
/// the AbstractDeviceBackButtonAction that was added last to the backButtonActionStack of the DeviceBackButtonManager is executed.
/// </summary>
public abstract class AbstractDeviceBackButtonAction : MonoBehaviour
{

    public string key;
    public abstract void ExecuteBackButtonAction();

    public virtual void Start()
    {
		// already exists, let's not register it otherwise things will get re-registered over each other
		if (!DeviceBackButtonManager.IsRegistered (key))
		{
	        DeviceBackButtonManager.RegisterBackButtonAction(this);
		}
    }

    public virtual void OnDestroy()
    {
        // Unregisters this action only; another action registered under the same key stays.
        DeviceBackButtonManager.UnregisterBackButtonAction(this);
    }
}
