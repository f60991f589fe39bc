using UnityEngine;

/// <summary>
/// A clipboard tab: shows its selected look while its page is open; its collider takes the touch.
/// </summary>
public class ClipboardTabButton : MonoBehaviour
{
	public Collider2D tabCollider;
	public GameObject selectedState;

	public void Selected(bool isSelected)
	{
		selectedState.SetActive(isSelected);
	}
}
