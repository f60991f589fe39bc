/**
 * Stunt Woman minigame unique logic.
 **/
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StuntWomanMiniGameController : MiniGameController
{
	private const string INSTRUCTION_ADDITION_TEXT_FORMAT = "Move the right ramp to {0}m to help me make the jump!";
	private const string INSTRUCTION_SUBTRACTION_TEXT_FORMAT = "Move the left ramp to help me make a jump of {0}m!";

	/** Defines the set of level and objective configurations to use for each level of the curriculum.*/
	public StuntWomanCurriculumLevel[] curriculumLevels;
	/** Transform representing the limit of ramp movement on the left.*/
	public Transform leftLimit;
	/** Transform representing the limit of ramp movement on the right.*/
	public Transform rightLimit;
	/** Reference to left ramp game object.*/
	public Ramp leftRamp;
	/** Reference to right ramp game object.*/
	public Ramp rightRamp;
	/** Reference to scale display ribbon.*/
	public ScaleDisplay scaleDisplay;
	/** Reference to gameobject representing fireworks for success state.*/
	public GameObject fireworks;
	/** Reference to gameobject representing the bike that moves along the object path.*/
	public GameObject bike;
	/** Defines the path the bike follows on a successful jump.*/
	public BezierCurve bikePathSuccess;
	/** Defines the path the bike follows on a failed jump.*/
	public BezierCurve bikePathFail;
	/** The time (in seconds) the bike takes to move along the success path.*/
	public float bikeTimeSuccess = 1f;
	/** The time (in seconds) the bike takes to move along the fail path.*/
	public float bikeTimeFail = 1f;

	/** Reference to current curriculum level.*/
	StuntWomanCurriculumLevel curriculumLevel;
	/** World position for left limit.*/
	float leftX;
	/** World position for right limit.*/
	float rightX;

	/** Keeps track of the target set up for this round.*/
	int rampTarget = -1;

	/** Reference to the current active ramp under manipulation from player controls.*/
	Ramp activeRamp;
	float prevRampPosX;

	public override void Init()
	{
		leftX = leftLimit.transform.position.x;
		rightX = rightLimit.transform.position.x;

		// Limits must be read before base Init, which is expected to assign the curriculum level
		// used below.
		base.Init();

		// Set initial ramp positions.
		SetRampWorldPosition(leftRamp, 0f);
		SetRampWorldPosition(rightRamp, 1f);

		// Set active ramp.
		activeRamp = curriculumLevel.subtraction ? leftRamp : rightRamp;
		prevRampPosX = activeRamp.transform.position.x;

		// Set up the scale and ribbon display.
		SetUpScaleDisplay();
	}

	public void Update()
	{
		// Update ribbon during player manipulation.
		if (activeRamp != null)
		{
			// The ribbon only updates when the ramp moved, and the first such move counts as the
			// first interaction.
			if (prevRampPosX != activeRamp.transform.position.x)
			{
				// Set both the base ribbon value, and the continuous ribbon value.
				scaleDisplay.SetActiveScalePoint(GetRampPosition(activeRamp)/100f);

				prevRampPosX = activeRamp.transform.position.x;

				if (isFirstInteraction)
					OnFirstInteraction();
			}
		}
	}

	/* Finds the current curriculum level based on player ID and data. */
	protected override void AssignCurrentCurriculumLevel()
	{
		// Indices beyond the configured levels fall back to the last one.
		curriculumLevel = curriculumLevels[Mathf.Clamp(currentCurriculumLevelIndex, 0, curriculumLevels.Length - 1)];
	}

	/* Sets up the round goal parameters. */
	protected override void SetUpGoal()
	{
		if (currentCurriculumLevelIndex == 0)
		{
			// Random.Range with ints excludes the upper bound: this gives 10 to 100 in steps of
			// 10; the next two give 15 to 95 ending in 5.
			rampTarget = Random.Range(1, 11)*10;
		}
		else if (currentCurriculumLevelIndex == 1)
		{
			rampTarget = Random.Range(1, 10)*10+5;
		}
		else if (currentCurriculumLevelIndex == 2)
		{
			rampTarget = Random.Range(1, 10)*10+5;
		}
		else if (currentCurriculumLevelIndex == 3)
		{
			rampTarget = Random.Range(10, 101);
		}
		else if (currentCurriculumLevelIndex >= 4)
		{
			// Gives 0 to 90; the jump shown is 100 minus this, so 10 to 100.
			rampTarget = Random.Range(0, 91);
		}

		// Default behaviour is to lock the left ramp and have the player overshoot. If we are in a subtraction round, then we lock the right ramp instead.
		if (currentCurriculumLevelIndex >= 4)
		{
			rightRamp.isLocked = true;
			int jumpDistance = 100 - rampTarget;
			// Example: target 35 asks for a jump of 65m.
			instructionText = string.Format(INSTRUCTION_SUBTRACTION_TEXT_FORMAT, jumpDistance.ToString("00"));
		}
		else
		{
			leftRamp.isLocked = true;
			instructionText = string.Format(INSTRUCTION_ADDITION_TEXT_FORMAT, rampTarget.ToString("00"));
		}

		characterInstructionUi.SetSpeechText(instructionText);
		helpScreenTitleText = instructionText;
	}

	/* Set up the ribbon display from legacy versions. */
	protected void SetUpScaleDisplay()
	{
		scaleDisplay.minPointTransform.position = leftLimit.position;
		scaleDisplay.maxPointTransform.position = rightLimit.position;
		if (currentCurriculumLevelIndex == 0)
		{
			scaleDisplay.majorPointIncrement = 10f;
			scaleDisplay.minorPointIncrement = 10f;
		}
		else if (currentCurriculumLevelIndex == 1)
		{
			scaleDisplay.majorPointIncrement = 100f;
			scaleDisplay.minorPointIncrement = 20f;
		}
		else if (currentCurriculumLevelIndex == 2)
		{
			scaleDisplay.majorPointIncrement = 50f;
			scaleDisplay.minorPointIncrement = 50f;
		}
		else if (currentCurriculumLevelIndex == 3)
		{
			scaleDisplay.majorPointIncrement = 100f;
			scaleDisplay.minorPointIncrement = 100f;
		}
		else if (currentCurriculumLevelIndex >= 4)
		{
			scaleDisplay.majorPointIncrement = 100f;
			scaleDisplay.minorPointIncrement = 100f;
		}

		scaleDisplay.InitScaleDisplay();
	}

	/* Calculates the 0-100 integer position on the ribbon that a location will be at.*/
	protected int GetRampPosition(Ramp ramp)
	{
		// Maps the ramp's x between the limits to 0–100 and rounds; the result is not clamped.
		return Mathf.RoundToInt(Utility.LerpRange(0f, 100f, leftX, rightX, ramp.transform.position.x));
	}

	/* Calculates the world position a ramp will be at for a normalised position along the limits.*/
	protected Vector3 GetRampWorldPosition(Ramp ramp, float normalisedPos)
	{
		float xPos = leftX + (rightX - leftX) * normalisedPos;
		return new Vector3(xPos, ramp.transform.position.y, ramp.transform.position.z);
	}

	/* Sets a given ramp world position based ona  normalised position along the limits.*/
	protected void SetRampWorldPosition(Ramp ramp, float normalisedPos)
	{
		ramp.transform.position = GetRampWorldPosition(ramp, normalisedPos);
	}

	/** Checks answer. */
	protected override bool CheckIfCorrect()
	{
		int curValue = GetRampPosition(activeRamp);

		bool solvedProblem = Mathf.Abs(curValue - rampTarget) <= curriculumLevel.errorMargin;
		return solvedProblem;
	}

	/** Called when an answer is correct. Does correct effects.*/
	protected override void OnSolutionSuccess()
	{
		fireworks.SetActive(true);
		StartCoroutine(BikeFollowPath(bikePathSuccess, bikeTimeSuccess, OnBikeFollowSuccessPathComplete));
		AudioManager.Play("sfx_minigames_stunt_correct");
	}

	/** Called when an answer is wrong. Does incorrect effects. */
	protected override void OnSolutionFail()
	{
		AudioManager.Play("sfx_minigame_stunt_wrong");
		// Set the fall off point to end at the limit of the ramp.
		BezierPoint fallOffPoint = bikePathFail[3];
		Vector3 newFailPosition = Vector3.zero;
		if (!curriculumLevel.subtraction)
		{
			// The fail landing point is placed at the target position on the ribbon, keeping the
			// curve point's height and depth.
			newFailPosition = GetRampWorldPosition(rightRamp, rampTarget/100f);
			newFailPosition.y = fallOffPoint.position.y;
			newFailPosition.z = fallOffPoint.position.z;
		}
		else
		{
			int diff = 100 - rampTarget;
			// The fail landing point is placed 100 minus the target ribbon units to the right of
			// the left ramp.
			newFailPosition = GetRampWorldPosition(leftRamp, (GetRampPosition(leftRamp) + diff)/100f);
			newFailPosition.y = fallOffPoint.position.y;
			newFailPosition.z = fallOffPoint.position.z;
		}
		fallOffPoint.position = newFailPosition;

		StartCoroutine(BikeFollowPath(bikePathFail, bikeTimeFail, OnBikeFollowFailPathComplete));

		// The explosion starts half a second before the bike reaches the end of the fail path.
		Utility.PerformAction(this, bikeTimeFail - 0.5f, () => { explosion.Play(); });
	}

	/* Coroutine to follow the animation along the given path. */
	IEnumerator BikeFollowPath(BezierCurve bikePath, float time, System.Action onComplete)
	{
		float t = 0f;

		bike.transform.position = bikePath.GetPointAt(0f);
		Vector3 bikePrevPos = bike.transform.position;

		while (t < 1f)
		{
			// t can overshoot 1 on the last frame, so the end point is set again after the loop.
			t += Time.deltaTime / time;
			bike.transform.position = bikePath.GetPointAt(t);
			// Vector3.Angle is unsigned, so the bike tilts up for both rising and falling
			// movement.
			bike.transform.rotation = Quaternion.AngleAxis(Vector3.Angle(Vector3.right, bike.transform.position-bikePrevPos), Vector3.forward);
			bikePrevPos = bike.transform.position;
			yield return null;
		}

		bike.transform.position = bikePath.GetPointAt(1f);
		if (onComplete != null)
			onComplete();
	}

	/** Called when success bike path is done*/
	void OnBikeFollowSuccessPathComplete()
	{
		base.OnSolutionSuccess();
	}

	/** Called when fail bike path is done.*/
	void OnBikeFollowFailPathComplete()
	{
		PlayFailVo();

		// Should happen here since fail path goes off-screen.
		if (explosion != null)
		{
			for (int i = 0; i < cams.Length; ++i)
			{
				iTween.Stop(cams[i].gameObject);
				// Any running camera tween is stopped first so the shake starts from a clean
				// state.
				iTween.ShakePosition(cams[i].gameObject, iTween.Hash("amount", new Vector3(0.2f, 0.2f, 0.2f), "time", explosionObscureTime + 1, "islocal", true));
			}
			explosion.Play();
		}
		Utility.PerformAction(this, explosionObscureTime, () => {  ShowBuyHintUI(BUY_HINT_AMOUNT); explosion.Stop(); });
	}

	/** Reset the hint back to a normalised position of 0 to be used in the hint.*/
	public override void ResetHint ()
	{
		base.ResetHint ();

		fireworks.SetActive(false);
		SetRampWorldPosition(leftRamp, 0f);
		SetRampWorldPosition(rightRamp, 1f);
	}

	/** Plays the hint moving the relevant ramp into place, based on curriculum level. */
	public override void PlayHint ()
	{
		base.PlayHint ();

		// Hint movement takes 2.5s including its delay, matching the time before the help screen
		// completes.
		iTween.MoveTo(activeRamp.gameObject, iTween.Hash("position", GetRampWorldPosition(activeRamp, rampTarget/100f), "time", 2.0f, "delay", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnHintRampMoveUpdate", "onupdatetarget", gameObject));

		Utility.PerformAction(this, 2.5f, OnHelpScreenComplete);
	}

	/* Update the ramp wheel rotations during the hint movement.*/
	void OnHintRampMoveUpdate()
	{
		activeRamp.UpdateRampWheelRotation();
	}

	/** Called when go button is hit. Executes answer.*/
	public override void OnGoButtonPressed ()
	{
		goButton.gameObject.SetActive(false);
		AudioManager.Play("sfx_minigames_stunt_go");

		// Allow for animation time before checking answer.
		Utility.PerformAction(this, 1.5f, () => { ResolveSolution(); });
	}
}
