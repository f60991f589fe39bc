/*
 * Runs the rocket-angle puzzle. Init lays out the protractor marks and resets the rocket from the
 * current curriculum level. SetUpGoal picks a target angle and writes the instruction, and Update
 * re-highlights the nearest mark whenever the rocket turns. Go hides the protractor, plays a
 * countdown and calls ResolveSolution 3 seconds later, and success launches the rocket with
 * iTween. Hint playback rotates the rocket to the target and fires it. curriculumLevel must be set
 * before Init, because the scale and rocket setup both read it.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class ExplosivesExpertMiniGameController : MiniGameController
{
	private const string INSTRUCTION_TEXT_FORMAT = "Rotate the rocket to {0}° and launch.";
	private const string INSTRUCTION_TEXT_LEFT_RIGHT_FORMAT = "Fire the rocket to the {0}, at an angle of {1}° to the ground.";

	public ExplosivesExpertCurriculumLevel[] curriculumLevels;
	public Rocket rocket;
	public Transform protractorDisplayRoot;
	public GameObject majorScalePrefab;
	public GameObject minorScalePrefab;
	public Animator countdownAnimtor;

	private ExplosivesExpertCurriculumLevel curriculumLevel;
	private Vector3 initialRocketPivotPosition;
	private int targetAngle = -1;
	private float prevRocketAngle = -1;
	private List<ProtractorScalePoint> protractorScalePoints = new List<ProtractorScalePoint>();
	/// <summary>
	/// Index of the lit mark, or -1 when none is lit, so UpdateScaleHighlight knows which one to
	/// switch off.
	/// </summary>
	private int previousActivePointIndex = -1;

	public override void Init()
	{
		base.Init();

		initialRocketPivotPosition = rocket.transform.parent.position;

		SetUpScaleDisplay();
		InitRocket();

		UpdateScaleHighlight();
	}

	public void Update()
	{
		// Compared with last frame's angle, so the highlight and the first-interaction hook only
		// run on frames where the rocket turned.
		if (curriculumLevel != null && rocket.Angle != prevRocketAngle)
		{
			UpdateScaleHighlight();

			if (isFirstInteraction)
			{
				OnFirstInteraction();
			}
		}

		prevRocketAngle = rocket.Angle;
	}

	protected override void AssignCurrentCurriculumLevel()
	{
		// The index is clamped so any level past the array reuses the last entry, e.g. index 7
		// with 5 entries uses entry 4.
		curriculumLevel = curriculumLevels[Mathf.Clamp(currentCurriculumLevelIndex, 0, curriculumLevels.Length - 1)];
	}

	protected override void SetUpGoal()
	{
		
		// Indices 0 to 3 use the level's angle range and read as a plain rotation. Index 4 and up
		// pick any whole angle from 0 to 180 and phrase it as a direction.
		if (currentCurriculumLevelIndex < 4)
		{
			targetAngle = Utility.ToNearestFloor(UnityEngine.Random.Range(curriculumLevel.minAngle, curriculumLevel.maxAngle + 1), curriculumLevel.targetFactor);

			// The offset is added only if the result stays within 180, e.g. 175 with targetPlusN
			// 10 stays 175.
			if (targetAngle + curriculumLevel.targetPlusN <= 180)
			{
				targetAngle += curriculumLevel.targetPlusN;
			}

			instructionText = string.Format(INSTRUCTION_TEXT_FORMAT, targetAngle);
		}
		else
		{
			targetAngle = UnityEngine.Random.Range(0, 181);

			// Angles past 90 are measured from the left-hand ground, so 150 reads "left, at 30°".
			// Angles of 90 and below are read from the right unchanged.
			if (targetAngle > 90)
			{
				instructionText = string.Format(INSTRUCTION_TEXT_LEFT_RIGHT_FORMAT, "left", Mathf.Abs(targetAngle - 180));
			}
			else
			{
				instructionText = string.Format(INSTRUCTION_TEXT_LEFT_RIGHT_FORMAT, "right", targetAngle);
			}
		}

		characterInstructionUi.SetSpeechText(instructionText);
		helpScreenTitleText = instructionText;
	}

	protected void SetUpScaleDisplay()
	{
		// Integer division gives one mark per increment plus the 0° mark, e.g. 180 / 10 + 1 = 19
		// marks at 0, 10 … 180.
		int numIterations = (curriculumLevel.maxRocketAngle / curriculumLevel.angleScaleIncrement) + 1;
		GameObject scalePointGo = null;
		int currentAngle = 0;

		for (int i = 0; i < numIterations; i++)
		{
			// A major increment of -1 makes every mark minor.
			if ((currentAngle % curriculumLevel.angleScaleMajorIncrement == 0) && curriculumLevel.angleScaleMajorIncrement != -1)
			{
				scalePointGo = Instantiate(majorScalePrefab);
			}
			else
			{
				scalePointGo = Instantiate(minorScalePrefab);
			}

			// Parenting without keeping the world position keeps the prefab's local layout, and
			// the z rotation fans each mark out to its angle.
			scalePointGo.transform.SetParent(protractorDisplayRoot.transform, false);
			scalePointGo.transform.localRotation = Quaternion.Euler(0, 0, currentAngle);

			ProtractorScalePoint scalePoint = scalePointGo.GetComponent<ProtractorScalePoint>();
			scalePoint.SetText(currentAngle + "°");
			protractorScalePoints.Add(scalePoint);

			currentAngle += curriculumLevel.angleScaleIncrement;
		}
	}

	protected void InitRocket()
	{
		rocket.Init();

		rocket.maxAngle = curriculumLevel.maxRocketAngle;
		rocket.rocketFx.End();

		// Seeding the last-seen angle stops Update from treating the reset as a player turn.
		prevRocketAngle = rocket.Angle;
	}

	protected override bool CheckIfCorrect()
	{
		// The angle is rounded up before the comparison, e.g. 44.2 becomes 45, which matches a
		// target of 45 even with errorMargin 0.
		bool isCorrect = Mathf.Abs(Mathf.CeilToInt(rocket.Angle) - targetAngle) <= curriculumLevel.errorMargin; //Determines when puzzle is complete.
		
		return isCorrect;
	}

	protected void UpdateScaleHighlight()
	{
		if (previousActivePointIndex != -1)
		{
			protractorScalePoints[previousActivePointIndex].SetActivePoint(false);
		}

		// Maps the rocket angle into 0–1 across the scale, e.g. 40 of 180 gives 0.222.
		float rocketAngleInTotalScaleSpace = (rocket.Angle / curriculumLevel.maxRocketAngle);

		const float CIRCLE_RADIUS = 9;		
		// Arc length of the highlight range on a radius-9 circle spanning maxRocketAngle degrees; it
		// is used to turn each point's highlight extent into scale space.
		float highlightRangeArcLength = (2 * Mathf.PI * CIRCLE_RADIUS) * (curriculumLevel.maxRocketAngle / 360f);
		
		int numOfPoints = protractorScalePoints.Count;
		// Spacing between neighbouring marks in that 0–1 space, e.g. 1/18 for 19 marks, which puts
		// mark 4 at 0.222.
		float toNearestPointInTotalScaleSpace = 1.0f / (numOfPoints - 1);
		float lutPointCurrent = 0;

		for (int i = 0; i < numOfPoints; i++)
		{
			if (i == 0)
			{
				lutPointCurrent = 0;
			}
			else
			{
				lutPointCurrent += toNearestPointInTotalScaleSpace;
			}

			// Each mark's half window is the distance between its two range transforms, converted
			// by the arc length above.
			float highlightRange = Mathf.Abs(protractorScalePoints[i].highlightRangeMax.localPosition.y - protractorScalePoints[i].highlightRangeMin.localPosition.y);
			float rangeInTotalScaleSpace = highlightRange / highlightRangeArcLength;

			// The first mark whose window holds the angle is lit and the loop stops. Marks after
			// it are left as they were; only the previously lit one is cleared above.
			if (rocketAngleInTotalScaleSpace >= (lutPointCurrent - rangeInTotalScaleSpace) && rocketAngleInTotalScaleSpace < (lutPointCurrent + rangeInTotalScaleSpace))
			{
				protractorScalePoints[i].SetActivePoint(true);
				previousActivePointIndex = i;
				break;
			}
			else
			{
				protractorScalePoints[i].SetActivePoint(false);
			}
		}
	}

	private void FireRocket()
	{
		// The target point is 25 units out along the heading: Vector3.right rotated by Angle about
		// z, so 0 heads right and 90 heads up.
		Vector3 launchDestination = rocket.transform.position + (Quaternion.Euler(0, 0, rocket.Angle) * Vector3.right * 25);

		rocket.rocketFx.Begin();

		// The 3 s shake spans the 1 s delay plus the 2 s flight of the move below.
		iTween.ShakePosition(rocket.gameObject, iTween.Hash(
			"amount", new Vector3(0.2f, 0.2f, 0.2f),
			"time", 3f,
			"islocal", true
		));

		// The pivot is moved, not the rocket. iTween calls OnRocketFireComplete by name on this
		// object, so renaming that method breaks the callback.
		iTween.MoveTo(rocket.transform.parent.gameObject, iTween.Hash(
			"position", launchDestination,
			"time", 2.0f,
			"delay", 1.0f,
			"easetype", iTween.EaseType.easeInQuint,
			"oncomplete", "OnRocketFireComplete",
			"oncompletetarget", gameObject
		));
	}

	private void OnRocketFireComplete()
	{
		// During hint playback, the end of the flight also ends the help screen.
		if (isHelpPlayback)
		{
			OnHelpScreenComplete();
		}

		rocket.rocketFx.End();
	}

	public override void ResetHint()
	{
		base.ResetHint();

		// Restores the pivot position saved in Init and the rocket's local pose, and shows the
		// protractor again, since Go hides it.
		rocket.transform.parent.position = initialRocketPivotPosition;
		rocket.transform.localPosition = Vector3.zero;
		rocket.transform.localRotation = Quaternion.identity;
		rocket.rocketFx.End();
		protractorDisplayRoot.gameObject.SetActive(true);
	}

	public override void PlayHint()
	{
		base.PlayHint();
		
		// Uses the same angle-minus-90 local z that Rocket sets from touch, then fires once the
		// rotation completes.
		iTween.RotateTo(rocket.gameObject, iTween.Hash(
			"z", targetAngle - 90.0f,
			"time", 3.0f,
			"oncomplete", "OnHintRocketRotationComplete",
			"oncompletetarget", gameObject
		));
	}

	private void OnHintRocketRotationComplete()
	{
		FireRocket();
	}

	public override void OnGoButtonPressed()
	{
		goButton.gameObject.SetActive(false);
		AudioManager.Play("sfx_minigames_rocket_go");
		protractorDisplayRoot.gameObject.SetActive(false);

		countdownAnimtor.SetTrigger("countdown");

		Utility.PerformAction(this, 3.0f, () =>
		{
			ResolveSolution();
		});
	}

	protected override void OnSolutionSuccess()
	{
		AudioManager.Play("sfx_minigames_rocket_correct");
		FireRocket();
		// Base success runs after 2.5 s, before the flight's 1 s delay plus 2 s move has finished.
		Utility.PerformAction(this, 2.5f, base.OnSolutionSuccess);
	}

	protected override void OnSolutionFail()
	{
		AudioManager.Play("sfx_minigame_rocket_wrong");
		base.OnSolutionFail();
	}
}
