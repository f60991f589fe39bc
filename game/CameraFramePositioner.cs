/**
 * Positions a transform to the edge of the camera on a specified side-- performed at Start()
 * */
using UnityEngine;

[ExecuteInEditMode]
public class CameraFramePositioner : MonoBehaviour
{
	public enum CameraEdgeAnchor
	{
		Left,
		Right,
	}

	/** Defines the edge to anchor this transform to.*/
	public CameraEdgeAnchor anchor;

	/** Frame centre to position the cameraedge anchor object in relation to.*/
	public Transform frameCentreTransform;

	/** Offset to apply to the end position of the transform. */
	[HideInInspector] public Vector3 offset;

	/** Cached reference to the main camera.*/
	Camera mainCam;

	public void Start()
	{
		mainCam = Camera.main;

		// Runs in edit mode too, but only moves the transform while playing.
		if (Application.isPlaying)
		{
			if (anchor == CameraEdgeAnchor.Left)
			{
				transform.position = frameCentreTransform.position - new Vector3(CalculateCameraWidth(mainCam) * 0.5f, 0f, 0) + offset;
			}
			else if (anchor == CameraEdgeAnchor.Right)
			{
				transform.position = frameCentreTransform.position + new Vector3(CalculateCameraWidth(mainCam) * 0.5f, 0f, 0) + offset;
			}
		}
	}

	/** Calculate the camera view frustum width based on the current orthographic size and aspect ratio.*/
	public float CalculateCameraWidth(Camera cam)
	{
		// Full width is twice the half-height times aspect; example: size 5 at aspect 1.6 gives
		// 16.
		return 2f * cam.orthographicSize * cam.aspect;
	}
}
