/*
 * Each LateUpdate places this object on the first target that is non-null and active in the
 * hierarchy, adding the configured position, rotation and scale offsets. When trackOffsetTransform
 * is set, its local pose acts as an extra offset. trackRotationPivotTransform makes the object
 * turn around that pivot, and trackScaleTransform chooses where the scale comes from. Start must
 * run first, because it caches the transform and the start-up scale that LateUpdate reads.
 */
using UnityEngine;
using System.Linq;

public class TrackActiveTransform : MonoBehaviour {
	
	public Vector3 positionOffset = Vector3.zero;
	public Vector3 rotationOffset = Vector3.zero;
	public Vector3 scaleOffset = Vector3.one;
	
	public Transform trackOffsetTransform;
	public Transform trackRotationPivotTransform;
	public Transform trackScaleTransform;
	
	public bool overrideRotationWithOffset = false;
	public bool overrideScaleWithOffset = false;
	public bool invertRotationAxisZ = false;
	
	public Transform[] targetTransforms;
	
	protected Transform cachedTransform = null;
	protected bool _trackTargetTransform = true;
	
	public bool EnableTransformTracking
	{
		get
		{
			return _trackTargetTransform;
		}	
		set
		{
			_trackTargetTransform = value;	
		}
	}

	protected Vector3 baseScale = Vector3.zero;
	
	// Use this for initialization
	public void Start () 
	{
		cachedTransform = transform;
		baseScale = cachedTransform.localScale;
	}
	
	// Update is called once per frame
	public void LateUpdate () 
	{
		// targetTransforms must be assigned. Tracking can be paused through
		// EnableTransformTracking.
		if(_trackTargetTransform && targetTransforms.Length > 0)
		{
			// The order of the array sets priority, so the earliest active entry wins.
			var transformToTrack = targetTransforms.Where(t => t != null && t.gameObject.activeInHierarchy)
													.FirstOrDefault();

			// When no target is active, the object keeps its last pose.
			if (transformToTrack == null) return;
			
			var positionOffsetLocal = Vector3.zero;
			var rotationOffsetLocal = Vector3.zero;
			var scaleOffsetLocal = Vector3.one;
			
			if(trackOffsetTransform != null)
			{
				// Negated and scaled by this object's scale: a local position of (1,0,0) with
				// scale (2,2,2) gives (-2,0,0).
				positionOffsetLocal = -Vector3.Scale(trackOffsetTransform.localPosition, cachedTransform.localScale);
				rotationOffsetLocal = trackOffsetTransform.localRotation.eulerAngles;
				scaleOffsetLocal = trackOffsetTransform.localScale;
			}
			
			cachedTransform.position = transformToTrack.position + positionOffsetLocal + positionOffset;
			
			if(overrideRotationWithOffset)
			{
				// In this branch the target's rotation is ignored entirely.
				cachedTransform.rotation = Quaternion.Euler(rotationOffsetLocal) * Quaternion.Euler(rotationOffset);
			}
			else
			{
				// The Euler angles are summed component by component, not composed as rotations.
				var euler = transformToTrack.rotation.eulerAngles + rotationOffsetLocal + rotationOffset;
				
				if(invertRotationAxisZ)
				{
					euler.z = -euler.z;
				}
				
				if(trackRotationPivotTransform != null)
				{
					cachedTransform.position = Vector3.zero;
					var rotationPivotPositionOffset = trackRotationPivotTransform.position - cachedTransform.position;
						
					cachedTransform.rotation = Quaternion.Euler(euler);
					
					// Only the z angle rotates the pivot offset, about world forward.
					var rotatedOffset = Quaternion.AngleAxis(cachedTransform.rotation.eulerAngles.z, Vector3.forward) * rotationPivotPositionOffset;
					
					// positionOffsetLocal is left out of the position in the pivot case.
					cachedTransform.position = transformToTrack.position + positionOffset - rotatedOffset;
				}
				else
				{
					cachedTransform.rotation = Quaternion.Euler(euler);
				}
			} 
			if(trackScaleTransform == null)
			{
				// Once filled in, this field keeps the first target even if a different one
				// becomes active later.
				trackScaleTransform = transformToTrack;
			}
			
			// The tracked scale; the baseScale field holds this object's own start-up scale.
			var trackedScale = trackScaleTransform.localScale;
			// scaleOffset is applied only in the override branch below.
			cachedTransform.localScale = Vector3.Scale(trackedScale, scaleOffsetLocal);
			
			if(overrideScaleWithOffset)
			{
				var signedBaseScale = baseScale;
				// Takes the size from baseScale and the sign from the tracked scale: a tracked x
				// of -1 with a base of 2 gives -2.
				signedBaseScale.x = trackedScale.x < 0 ? -Mathf.Abs(signedBaseScale.x) : Mathf.Abs(signedBaseScale.x);
				signedBaseScale.y = trackedScale.y < 0 ? -Mathf.Abs(signedBaseScale.y) : Mathf.Abs(signedBaseScale.y);
				signedBaseScale.z = trackedScale.z < 0 ? -Mathf.Abs(signedBaseScale.z) : Mathf.Abs(signedBaseScale.z);
				cachedTransform.localScale = Vector3.Scale(Vector3.Scale(signedBaseScale, scaleOffsetLocal), scaleOffset);
				
			}
		}
	}
}
