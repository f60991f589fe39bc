/*
 * A trigger collider, off until EnableMagnet enables it, catches objects tagged Coin and pulls
 * each toward the collector in its own coroutine, shrinking it to quarter scale, then collects it
 * as a score item.
 */
using UnityEngine;
using System.Collections;

public class CoinMagnet : MonoBehaviour 
{	
	public Transform collector;
	public float pullTime = 1f;

	private new Collider collider;
	
	// Use this for initialization
	public void Awake()
	{
		collider = GetComponent<Collider>();
		// Trigger mode lets coins pass through while still raising OnTriggerEnter.
		collider.isTrigger = true;
		collider.enabled = false;
	}
	
	public void EnableMagnet(bool enable)
	{
		collider.enabled = enable;
	}	

	public void OnTriggerEnter(Collider other)
	{
		if(other.tag.Equals("Coin"))
		{
			StartCoroutine(MagnetiseRoutine(other.transform, other.transform.position, other.transform.localScale, pullTime));
		}
	}

	protected virtual IEnumerator MagnetiseRoutine(Transform objTransform, Vector3 initialPosition, Vector3 initialScale, float time)
	{
		float timer = 0f;

		while(timer < time && objTransform != null)
		{
			timer += Time.deltaTime;
			// The collector position is read every frame, so the coin chases a moving collector;
			// the loop also ends early if the coin is destroyed.
			objTransform.position = Vector3.Lerp(initialPosition, new Vector3(collector.position.x, collector.position.y, collector.position.z), EasingUtility.QuadIn(timer, time));
			objTransform.localScale = Vector3.Lerp(initialScale, Vector3.one * 0.25f, EasingUtility.QuadIn(timer, time));
			yield return null;
		}
		
		// A coin destroyed in the pull is skipped.
		if (objTransform != null && objTransform.gameObject.activeSelf)
		{
			objTransform.GetComponent<ScoreCollectable>().OnCollected();
		}
	}
}
