/*
 * A segment whose spawn hook does nothing, so only base behaviour applies.
 */
using UnityEngine;

public class BuildingSegment : AbstractSegment {

	public override void OnSegmentSpawned()
	{
		
	}
}
