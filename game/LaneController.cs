using UnityEngine;

/// <summary>
/// The runner's lanes: the outermost lane positions on x and the distance between lanes.
/// </summary>
public class LaneController : MonoBehaviour
{
	public float leftLane = -2f;
	public float rightLane = 2f;
	public float laneWidth = 2f;
}
