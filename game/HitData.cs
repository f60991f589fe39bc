using UnityEngine;

/// <summary>Use this class to hold the result of a 3D or 2D raycast in a common form</summary>
public class HitData
{
	public float distance;
	public Vector3 point;
	public Vector3 normal;
	public Transform transform;

	public HitData(RaycastHit hitData)
	{
		distance = hitData.distance;
		point = hitData.point;
		normal = hitData.normal;
		transform = hitData.transform;
	}

	public HitData(RaycastHit2D hitData)
	{
		distance = hitData.distance;
		// The 2D point and normal are Vector2, widened here to Vector3 with z set to 0.
		point = hitData.point;
		normal = hitData.normal;
		transform = hitData.transform;
	}

	/// <summary>
	/// A view over transform; setting null clears the stored transform.
	/// </summary>
	public GameObject target
	{
		get
		{
			if (transform != null) {
				return transform.gameObject;
			}
			return null;
		}
		set
		{
			if (value != null) {
				transform = value.transform;
			} else {
				transform = null;
			}
		}
	}
}
