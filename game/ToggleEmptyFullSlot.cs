/*
 * Shows either the empty or the full slot object. IsFull is true only when full is active in the
 * hierarchy and empty is not.
 */
using UnityEngine;

public class ToggleEmptyFullSlot : MonoBehaviour
{
	public GameObject empty;
	public GameObject full;

	public bool IsFull
	{
		get{return !empty.activeInHierarchy && full.activeInHierarchy; }
	}

	public void SetFull(bool isFull)
	{
		empty.SetActive(!isFull);
		full.SetActive(isFull);
	}
}
