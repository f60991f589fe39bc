/*
 * Segment that, in play mode only, caches its child colliders and spawn receivers in Awake. On
 * each spawn it notifies every receiver and re-enables every cached collider.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Segment : AbstractSegment
{
	public Transform floorTransform;

	protected List<Collider> colliders = new List<Collider>(); 
	
	protected ISegmentSpawnMessageReceiver[] segmentSpawnMessageReceivers;

	public override void Awake()
	{
		// In edit mode everything is skipped, including the base end-marker shift.
		if(Application.isPlaying)
		{
			base.Awake();

			colliders.AddRange( GetComponentsInChildren<Collider>() );
	
			segmentSpawnMessageReceivers = Utility.GetComponentsInChildrenByInterface<ISegmentSpawnMessageReceiver>(this);
		}
	}
	
	public override void OnSegmentSpawned()
	{
		for(int i =0; i<segmentSpawnMessageReceivers.Length; i++)
		{
			segmentSpawnMessageReceivers[i].OnSpawned();
		}

		for( int i=0; i<colliders.Count; i++ )
		{
			colliders[ i ].enabled = true;
		}
	}

}
