/*
 * Keeps a camera rig trailing a runner character and moves its child camera between third-person,
 * first-person and other anchor transforms. Each LateUpdate repositions the rig: x is a scaled
 * copy of the runner's x, z follows the target, and y eases toward the floor height plus a scaled
 * share of the runner's height above it. A switch reparents the camera to an anchor, then either
 * snaps it to the anchor's origin or tweens it there with iTween, whose completion callback clears
 * isSwitching. Reset stops tweens, snaps back to third person and restores the field of view
 * captured in Awake.
 */
using UnityEngine;

public class CameraController : MonoBehaviour 
{
	public Transform followTarget;
	public float xFollowModifier;
	public float yFollowModifier;

	public Transform thirdPersonTransform;
	public Transform firstPersonTransform;
	
	public Transform crashTransform;	

	public float defaultPerspectiveSwitchTime = 1f;

	public float crashMoveTime = 2f;

	public bool IsSwitching
    {
        get { return isSwitching; }
    }

    public bool IsFirstPerson
    {
    	get { return isFirstPerson; }
    }

	private Vector3 followOffset;
	private float targetY;

	private Camera mainCamera;

	private float initialFov;

	public event System.Action CameraSwitchCompleteEvent = delegate{};

	private bool isSwitching;
	private bool isFirstPerson;

	private RunnerCharacterController characterController;

	private Coroutine blurCoroutine;
	
	// Use this for initialization
	public void Awake()
	{
		// Only the y and z of this start-up offset matter later; UpdatePosition replaces x with
		// the scaled runner x.
		followOffset = transform.position - followTarget.transform.position;
		mainCamera = GetComponentInChildren<Camera>();
		characterController = followTarget.GetComponent<RunnerCharacterController>();

		initialFov = mainCamera.fieldOfView;

		// The third-person anchor takes the camera's starting pose, so returning to third person
		// puts the camera back where it began.
		thirdPersonTransform.position = mainCamera.transform.position;
		thirdPersonTransform.rotation = mainCamera.transform.rotation;
	}

	// Update is called once per frame
	public void LateUpdate()
	{
		UpdatePosition();
	}

	public void UpdatePosition()
	{
		Vector3 newPosition = followOffset + new Vector3(0f, characterController.FloorPoint.y, followTarget.position.z);
		newPosition.x = characterController.transform.position.x * xFollowModifier;

		// Example: offset y 3, floor y 0, runner y 2 and yFollowModifier 0.5 give 3 + 0 + (2 - 0)
		// * 0.5 = 4.
		targetY = followOffset.y + characterController.FloorPoint.y + ((characterController.transform.position.y - characterController.FloorPoint.y) * yFollowModifier);
		newPosition.y = transform.position.y;
		// Covering 40% of the remaining gap per frame smooths vertical follow: from 2 toward 4 the
		// rig moves to 2.8, so the speed depends on frame rate.
		newPosition.y = Mathf.Lerp(transform.position.y, targetY, 0.4f);

		transform.position = newPosition;
	}

	public void Reset()
	{
		isSwitching = false;

		iTween.Stop(mainCamera.gameObject);

		// A time of 0 takes the snap path, so the switch completes and CameraSwitchCompleteEvent
		// fires at once.
		SwitchToThirdPerson(0f);

		ResetFOV();
	}

	public void SwitchToThirdPerson(float time = -1f)
	{
		isSwitching = true;
		// SetParent keeps the world pose, so a tween starts from where the camera is and ends at
		// the new anchor's origin.
		mainCamera.transform.SetParent(thirdPersonTransform, true);

		// -1 selects defaultPerspectiveSwitchTime, 0 snaps, and any other value tweens over that
		// many seconds.
		if (time == -1f)
		{
			time = defaultPerspectiveSwitchTime;
		}

		if (time == 0f)
		{
			mainCamera.transform.localPosition = Vector3.zero;
        	mainCamera.transform.localRotation = Quaternion.identity;        	

        	OnThirdPersonSwitchComplete();
		}
		else
		{			
			// Stopping earlier tweens keeps an older move, and its callback, from running
			// alongside this one.
			iTween.Stop(mainCamera.gameObject);

			// Only the position tween carries oncomplete, sent by name to this object; rotation
			// runs for the same time with no callback.
			iTween.MoveTo(mainCamera.gameObject, iTween.Hash(
				"position", Vector3.zero, 
				"islocal", true, 
				"time", time, 
				"easetype", iTween.EaseType.easeOutQuad,
				"oncomplete", "OnThirdPersonSwitchComplete",
				"oncompletetarget", this.gameObject));
			iTween.RotateTo(mainCamera.gameObject, iTween.Hash(
				"rotation", Vector3.zero, 
				"islocal", true, 
				"time", time, 
				"easetype", iTween.EaseType.easeOutQuad));
		}
	}

	public void SwitchToFirstPerson(float time = -1f)
	{
		isSwitching = true;
		// Same flow as SwitchToThirdPerson, except completion sets isFirstPerson to true.
		mainCamera.transform.SetParent(firstPersonTransform, true);

		if (time == -1f)
		{
			time = defaultPerspectiveSwitchTime;
		}

		if (time == 0f)
		{
			mainCamera.transform.localPosition = Vector3.zero;
            mainCamera.transform.localRotation = Quaternion.identity;

            OnFirstPersonSwitchComplete();
		}
		else
		{
			iTween.Stop(mainCamera.gameObject);

			iTween.MoveTo(mainCamera.gameObject, iTween.Hash(
				"position", Vector3.zero, 
				"islocal", true, 
				"time", time, 
				"easetype", iTween.EaseType.easeOutQuad,
				"oncomplete", "OnFirstPersonSwitchComplete",
				"oncompletetarget", this.gameObject));
			iTween.RotateTo(mainCamera.gameObject, iTween.Hash(
				"rotation", Vector3.zero, 
				"islocal", true, 
				"time", time, 
				"easetype", iTween.EaseType.easeOutQuad));
		}
	}

	public void MoveToTransform(Transform t, float time = -1f)
	{
		isSwitching = true;
		mainCamera.transform.SetParent(t, true);

		// Unlike the perspective switches, any time at or below zero, including the default -1,
		// snaps here.
		if (time <= 0f)
		{
			mainCamera.transform.localPosition = Vector3.zero;
            mainCamera.transform.localRotation = Quaternion.identity;

            OnMoveToTransformComplete();
		}
		else
		{
			iTween.Stop(mainCamera.gameObject);

			iTween.MoveTo(mainCamera.gameObject, iTween.Hash(
				"position", Vector3.zero, 
				"islocal", true, 
				"time", time, 
				"easetype", iTween.EaseType.easeInOutQuad,
				"oncomplete", "OnMoveToTransformComplete",
				"oncompletetarget", this.gameObject));
			iTween.RotateTo(mainCamera.gameObject, iTween.Hash(
				"rotation", Vector3.zero, 
				"islocal", true, 
				"time", time, 
				"easetype", iTween.EaseType.easeInOutQuad));
		}
	}

	public void CancelSwitching()
	{
		if (isSwitching)
		{
			// Stopping the tweens also drops their oncomplete, so isFirstPerson and the event are
			// not updated and the camera stays partway under its new parent.
			iTween.Stop(mainCamera.gameObject);
			isSwitching = false;
		}
	}

	private void OnThirdPersonSwitchComplete()
	{
		isSwitching = false;
		isFirstPerson = false;
		
		CameraSwitchCompleteEvent();
	}

	private void OnFirstPersonSwitchComplete()
	{		
		isSwitching = false;
		isFirstPerson = true;
	
		CameraSwitchCompleteEvent();
	}

	private void OnMoveToTransformComplete()
	{
		// Completion only clears isSwitching: no event is raised and isFirstPerson keeps its last
		// value.
		isSwitching = false;
	}

	public void ResetFOV()
	{
		mainCamera.fieldOfView = initialFov;
	}

	public void SetFOV(float fov)
	{
		mainCamera.fieldOfView = fov;
	}

	public void Shake(Vector3 magnitude, float time)
	{
		// The shake runs in local space, so it is added on top of the camera's position under its
		// current anchor.
		iTween.ShakePosition(mainCamera.gameObject, iTween.Hash(
			"amount", magnitude, 
			"time", time, 
			"islocal", true));
	}
}
