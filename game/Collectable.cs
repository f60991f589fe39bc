/*
 * Saves its local pose at Awake and restores it, reactivated, whenever its segment spawns;
 * touching a collider on a layer in collectorLayerMask collects it, which here just deactivates
 * it.
 */
using UnityEngine;

public class Collectable : MonoBehaviour, ISegmentSpawnMessageReceiver 
{
	public LayerMask collectorLayerMask;

	private Vector3 initialPosition;
	private Quaternion initialRotation;
	private Vector3 initialScale;
	
	public virtual void Awake()
	{
		initialPosition = transform.localPosition;
		initialRotation = transform.localRotation;
		initialScale = transform.localScale;
	}

	public virtual void OnSpawned()
	{
		transform.localPosition = initialPosition;
		transform.localRotation = initialRotation;
		transform.localScale = initialScale;
		
		gameObject.SetActive(true);
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		// The mask is tested as a bit per layer: layer 8 checks bit 1 << 8 = 256.
		if((collectorLayerMask.value & 1 << other.gameObject.layer) > 0)
		{
			OnCollected();
		}
	}

	public virtual void OnCollected()
	{
		gameObject.SetActive(false);
	}
}
