/**
 * Player controled saw for the Stunt Woman mini game.
 * */
using UnityEngine;

public class Saw : Draggable
{
	/** Transforms representing the limits of the saw movement along the x-axis.*/
	public Transform leftLimit, rightLimit;

	/** Gameobject showing the saw object (and animations).*/
	public GameObject sawDisplay;

	/** Transform representing the position at which the saw will cut down to.*/
	public Transform sawDownCutPosition;

	/** Gameobject showing the saw laser sight.*/
	public GameObject laserDisplay;

	/** Particles to display when saw blade makes a successful cut.*/
	public ParticleSystem cutParticles;

	/** How much the saw rotation speed should be increased when an animated cut is made.*/
	public float cutRotationSpeedMultiplier = 2f;

	/** The auto rotator on the saw blade itself.*/
	public TheJiggler2 sawRotator;

	/** The auto rotator on the saw blur behind the blade.*/
	public TheJiggler2 blurRotator;

	/** World position the saw starts at before making an animated cut.*/
	Vector3 sawCutStartPosition;

	/** Keeps track of whether this saw is currently performing a cut animation.*/
	bool isAnimating;

	/** Delegate method to call when a cut animation is complete.*/
	System.Action cutAnimationOnComplete;

	public bool IsAnimating
	{
		get { return isAnimating; }
	}

	public override void Start()
	{
		base.Start();

		// The resting height is captured once here; every cut animation raises the saw display
		// back to this y.
		sawCutStartPosition = sawDisplay.transform.position;

		// Blades stay still until a touch or a cut enables them.
		sawRotator.enabled = false;
		blurRotator.enabled = false;
		blurRotator.gameObject.SetActive(false);
	}

	/* Show or hide the laser sight. */
	public void ShowLaser(bool show)
	{
		laserDisplay.SetActive(show);
	}

	/* Gets the world position a given normalised position along the limits. */
	public Vector3 GetPosition(float normalisedPosition)
	{
		normalisedPosition = Mathf.Clamp01(normalisedPosition);
		float width = rightLimit.position.x - leftLimit.position.x;

		// Example: limits at x=-2 and x=4 with normalisedPosition 0.5 give x=1; y and z stay at
		// the saw's own.
		return new Vector3(leftLimit.position.x + width * normalisedPosition, transform.position.y, transform.position.z);
	}

	/* Sets the world position of the saw based on a normalised position along the limits. */
	public void SetPosition(float normalisedPosition)
	{
		transform.position = GetPosition(normalisedPosition);
	}

	/* Performs an animated saw cut. */
	public void DoCutAnimation(System.Action onComplete, bool inWoodBounds)
	{
		// Set up complete callback, and set isAnimating.
		cutAnimationOnComplete = onComplete;
		CanReceiveTouch = false;
		isAnimating = true;

		// Enable rotation objects, and increase rotation speed for effect.
		sawRotator.enabled = true;
		blurRotator.enabled = true;
		blurRotator.gameObject.SetActive(true);
		// Speeds are multiplied here and divided by the same factor on completion, so starting a
		// second cut before the first finishes would compound the speed-up.
		sawRotator.RotSpeed.x *= cutRotationSpeedMultiplier;
		blurRotator.RotSpeed.x *= cutRotationSpeedMultiplier;

		// Trigger sawcut particles when within the wood bounds.
		if (inWoodBounds)
		{
			// Particles run from 0.1s to 3s, matching the time the blade is held down before
			// rising.
			Utility.PerformAction(this, 0.1f, () => { cutParticles.Play(); });
			Utility.PerformAction(this, 3f, () => { cutParticles.Stop(); });
		}

		// Both tweens start together: the drop takes 1.5s, and the rise waits 3s before running
		// for 1s, so the whole cut lasts 4s before the callback.
		iTween.MoveTo(sawDisplay, iTween.Hash("y", sawDownCutPosition.position.y, "time", 1.5f, "easetype", iTween.EaseType.easeOutQuint));
		iTween.MoveTo(sawDisplay, iTween.Hash("y", sawCutStartPosition.y, "delay", 3f, "time", 1f, "easetype", iTween.EaseType.easeOutExpo, "oncomplete", "OnCutAnimationComplete", "oncompletetarget", gameObject));
	}

	/* Callback for when the cut animation is complete. */
	protected void OnCutAnimationComplete()
	{
		// Reset isAnimating and rotation to normal. 
		CanReceiveTouch = true;
		isAnimating = false;
		sawRotator.enabled = false;
		blurRotator.enabled = false;
		blurRotator.gameObject.SetActive(false);
		sawRotator.RotSpeed.x /= cutRotationSpeedMultiplier;
		blurRotator.RotSpeed.x /= cutRotationSpeedMultiplier;

		if (cutAnimationOnComplete != null)
			cutAnimationOnComplete();
	}

	/// <summary>
	/// The clamp is done in screen space, so the limits bound the finger position, and the saw
	/// keeps its own screen depth from the current position.
	/// </summary>
	protected override void DragUpdatePosition(Vector3 pos)
	{
		Vector3 leftLimitScreenSpace = Camera.main.WorldToScreenPoint(leftLimit.position);
		Vector3 rightLimitScreenSpace = Camera.main.WorldToScreenPoint(rightLimit.position);
		Vector3 posScreenSpace = Camera.main.WorldToScreenPoint(transform.position);
		posScreenSpace.x = Mathf.Clamp(pos.x + dragOffset.x, leftLimitScreenSpace.x, rightLimitScreenSpace.x);
		transform.position = Camera.main.ScreenToWorldPoint(posScreenSpace);
	}

	public override void OnTouchBegin(TouchData touch)
	{
		base.OnTouchBegin(touch);

		sawRotator.enabled = true;
		AudioManager.Play("sfx_minigames_generic_tap");
		AudioManager.Play("sfx_minigames_wood_move");
	}

	public override void OnTouchEnd(TouchData touch)
	{
		base.OnTouchEnd(touch);

		sawRotator.enabled = false;
		AudioManager.Stop("sfx_loop");
		AudioManager.Play("sfx_minigames_generic_release");
	}
}
