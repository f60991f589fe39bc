/**
 * Handles the draggable Ramps for the StuntWoman minigame.
 * Manages the physical ramp display and associated wheels that spin as the ramp is moved.
 * */
using UnityEngine;

public class Ramp : Draggable
{
	/** The width of the wheel that is spinning as the ramp is dragged.*/
	public float wheelDiameter = 1f;
	/** Transform representing the limit of the ramp movement along the x-axis to the left.*/
	public Transform leftLimit;
	/** Transform representing the limit of the ramp movement along the x-axis to the right.*/
	public Transform rightLimit;
	/** Keeps track of whether this ramp is on the left side of the wood, which affects direction of ramp wheel spin rotation.*/
	public bool isLeftSide;

	/** Keeps track of whether the ramp is locked in position, i.e. can't be moved by player and is used for hints.*/
	public bool isLocked;
	/** Display gameobject for an unlocked (i.e. player controlled) ramp.*/
	public GameObject movableRampDisplay;
	/** Display gameobject for a locked (i.e. non-player controlled) ramp.*/
	public GameObject lockedRampDisplay;

	/** Array of ramp wheels that will rotate.*/
	public Transform[] wheels;
	/** Previous position of this ramp, in worldspace.*/
	Vector3 wheelRotPrevPos;

	public override void Start ()
	{
		base.Start();

		// Initialise display based on if it's locked or not.
		if (isLocked)
		{
			movableRampDisplay.SetActive(false);
			lockedRampDisplay.SetActive(true);
		}
		else
		{
			movableRampDisplay.SetActive(true);
			lockedRampDisplay.SetActive(false);
		}
	}

	/** Overriden touch begin event to do additional things like play sounds. */
	public override void OnTouchBegin(TouchData touch)
	{
		base.OnTouchBegin(touch);
		AudioManager.Play("sfx_minigames_generic_tap");

		// Wheel rotation measures from where this drag started, so an earlier drag's movement is
		// not counted again.
		wheelRotPrevPos = transform.position;
	}

	/** Overriden touch touch event to do additional things like play sounds.  */
	public override void OnTouchEnd(TouchData touch)
	{
		base.OnTouchEnd(touch);
		AudioManager.Stop("sfx_loop");
		AudioManager.Play("sfx_minigames_generic_release");
	}

	/** Updates position under drag. */
	protected override void DragUpdatePosition(Vector3 pos)
	{
		// Locked ramps ignore dragging but still receive touch sounds.
		if (isLocked)
			return;
		
		// Convert the limit positions into screen space.
		Vector3 leftLimitScreenSpace = Camera.main.WorldToScreenPoint(leftLimit.position);
		Vector3 rightLimitScreenSpace = Camera.main.WorldToScreenPoint(rightLimit.position);
		Vector3 posScreenSpace = Camera.main.WorldToScreenPoint(transform.position);
		// Calculate the new position of the ramp in screen space.
		posScreenSpace.x = Mathf.Clamp(pos.x + dragOffset.x, leftLimitScreenSpace.x, rightLimitScreenSpace.x);
		posScreenSpace = Camera.main.ScreenToWorldPoint(posScreenSpace);
		// Keep positions in same plane.
		posScreenSpace.y = transform.position.y;
		posScreenSpace.z = transform.position.z;
		transform.position = posScreenSpace;

		// Update the wheel rotations as we move.
		UpdateRampWheelRotation();
	}

	/** Updates rotation of wheels based on movement of ramp. */
	public void UpdateRampWheelRotation()
	{
		for (int i = 0; i < wheels.Length; ++i)
		{
			// Rotation is proportional to horizontal travel since the last update; example: moving
			// 0.5 left with wheelDiameter 1 turns 180 degrees.
			float rotAngle = (wheelRotPrevPos.x - transform.position.x) * 360f * wheelDiameter;
			// Ramps on opposite sides spin in opposite directions for the same movement.
			wheels[i].Rotate(new Vector3(0f, 0f, isLeftSide ? rotAngle : -rotAngle));
		}

		// If the wheels are spinning, play the sound-- 'sfx_loop' is used as it should be removed when we stop spinning - NOTE: sound played here should be set to non-looping.
		if (transform.position != wheelRotPrevPos)
		{
			if (!AudioManager.GetChannel("sfx_loop").IsPlaying)
			{
				AudioManager.Play("sfx_minigames_stunt_move");
			}
		}
		else
		{
			if (AudioManager.GetChannel("sfx_loop").IsPlaying)
			{
				AudioManager.Stop("sfx_loop");
			}
		}

		wheelRotPrevPos = transform.position;
	}
}
