/*
 * Hides the target object when triggered and shows it again each time its segment spawns.
 */
using UnityEngine;

public class DeactiveOnTrigger : Triggerable, ISegmentSpawnMessageReceiver {
	 
	public GameObject objectToDeactive;

	public override void Triggered()
	{
		objectToDeactive.SetActive(false);
	}	

	public void OnSpawned()
	{
		objectToDeactive.SetActive(true);
	}
}
