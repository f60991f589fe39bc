using UnityEngine;

public class ScaleToScreen : MonoBehaviour {
	
	public Camera cam;                    //  The camera this is attached to
	public bool onUpdate = false;         //  This makes it update every frame
	public float distanceFromCamera = 1f; //  This adds a z axis buffer
	
	public void Start () {
		
		// If no camera given, use camera.main
		if (cam == null) {
			cam = Camera.main;
			Debug.Log ("Camera was null, using Camera.main.");
		}
		UpdateSize ();
		
	}
	
	// If this is turned on, update every frame.
	public void LateUpdate () {
		if (onUpdate) {
			UpdateSize ();
		}
	}		
	
	public void UpdateSize () {
		
		float height = 0f;
		
		// Set the object's height and position in the scene based on whether the camera is orthographic.
		if (cam.orthographic) {
			// Orthographic view height does not depend on distance, so position is left alone.
			height = cam.orthographicSize * 2f;
			
		} else {
			// Placed just past the near plane so it is not clipped.
			float distance = cam.nearClipPlane + distanceFromCamera;	
			transform.position = cam.transform.position + cam.transform.forward * distance;
			// Frustum height at that distance, e.g. 60° FOV and distance 1.3 give 2 × tan 30° ×
			// 1.3 ≈ 1.5 units.
			height = 2.0f * Mathf.Tan (0.5f * cam.fieldOfView * Mathf.Deg2Rad) * distance;
		}
		
		// Scale the height to matched the elements' y and x.
		// Then add a multiplier to correct for the rounded corners.
		transform.localScale = new Vector3 (height * (cam.aspect * 1.001f), height, 1f);	
		
	}

}
