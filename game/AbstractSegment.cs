/*
 * Base for track segments. Length is the z distance from the start marker to the end marker, and
 * Awake first pulls the end marker back by seemZOffset along z.
 */
using UnityEngine;

public abstract class AbstractSegment : MonoBehaviour
{
	public float seemZOffset = -0.005f;
	protected const float DEFAULT_FLOOR_LENGTH = 30f;

	public Transform startTransform;
	public Transform endTransform;
	
	[HideInInspector]
	public ObjectPool<AbstractSegment> poolParent;

	public float Length
	{
		get
		{
			return endTransform.position.z - startTransform.position.z;		
		} 
	}

	public virtual void Awake()
	{
		endTransform.position += new Vector3(0f, 0f, seemZOffset);
	}

	
	public abstract void OnSegmentSpawned();

	
}
