/*
 * Builds and judges a balance puzzle. The camera's mass counts on the left pan, and the player
 * drags weights onto the left and right detectors until both totals match exactly. SetUpGoal picks
 * a whole camera mass, plants the weights of one correct answer for the level and fills up to five
 * with random fillers. It then records the answer for hint playback, shuffles the weights and
 * spawns them. Go plays the lift animation, waits one second and calls ResolveSolution. Init reads
 * curriculumLevel, so it must already be assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KeyGripMiniGameController : MiniGameController
{
	/// <summary>
	/// On indices 1 and 2, the first planted weight is drawn from MIN_WEIGHT to the camera mass
	/// minus MIN_WEIGHT.
	/// </summary>
	private const float MIN_WEIGHT = 2;
	
	public KeyGripCurriculumLevel[] curriculumLevels;
	public Transform[] weightSpawnPositions;
	public Weight weightPrefab;
	public Weight weightLargePrefab;
	
	public Animator scalesAnimator;
	public WeightDetector leftWeightDetector;
	public WeightDetector rightWeightDetector;
	public GameObject cameraPlatform;
	public TextMesh cameraMassText;
	public TextMesh cameraKgText;
	public GameObject defaultScreenDisplay;
	public GameObject correctScreenDisplay;
	public GameObject incorrectScreenDisplay;
	public Transform[] helpWeightRightMovePositions;
	public Transform helpWeightLeftMovePosition;

	public Color defaultTextColour = Color.white;
	public Color correctTextColour = Color.white;
	public Color incorrectTextColour = Color.white;
	
	private KeyGripCurriculumLevel curriculumLevel;
	private float cameraMass;
	private List<Weight> weightsList = new List<Weight>();
	/// <summary>
	/// Answer masses are kept in planted order for PlayHint: right-pan ones here, left-pan ones
	/// below.
	/// </summary>
	private List<float> rightSideCorrectMassList = new List<float>();
	private List<float> leftSideCorrectMassList = new List<float>();

	public override void Init()
	{
		base.Init();

		// The camera platform is shown only on double-sided levels.
		if (curriculumLevel.doubleSided)
		{
			cameraPlatform.SetActive(true);
		}
		else
		{
			cameraPlatform.SetActive(false);
		}

		defaultScreenDisplay.SetActive(true);
		correctScreenDisplay.SetActive(false);
		incorrectScreenDisplay.SetActive(false);

		instructionText = "Help me balance the camera by putting weights on the rig!";
		characterInstructionUi.SetSpeechText(instructionText);
		helpScreenTitleText = instructionText;

		// Terminate removes exactly these four handlers.
		leftWeightDetector.WeightAddedEvent += OnWeightAdded;
		rightWeightDetector.WeightAddedEvent += OnWeightAdded;
		leftWeightDetector.WeightRemovedEvent += OnWeightRemoved;
		rightWeightDetector.WeightRemovedEvent += OnWeightRemoved;
	}

	public override void Terminate()
	{
		base.Terminate();

		// Each spawned weight loses its drag handler and is destroyed, then the list is emptied.
		for (int i = 0; i < weightsList.Count; i++)
		{
			weightsList[i].DragStartEvent -= OnWeightStartDrag;
			Destroy(weightsList[i].gameObject);
		}

		weightsList.Clear();

		leftWeightDetector.WeightAddedEvent -= OnWeightAdded;
		rightWeightDetector.WeightAddedEvent -= OnWeightAdded;
		leftWeightDetector.WeightRemovedEvent -= OnWeightRemoved;
		rightWeightDetector.WeightRemovedEvent -= OnWeightRemoved;
	}

	public void Update()
	{
		
	}

	protected override void AssignCurrentCurriculumLevel()
	{
		curriculumLevel = curriculumLevels[Mathf.Clamp(currentCurriculumLevelIndex, 0, curriculumLevels.Length - 1)];
	}

	protected override void SetUpGoal()
	{
		// Ceil makes the camera mass whole, e.g. 7.3 becomes 8, which shows as "8" because the
		// format drops empty decimals.
		cameraMass = Mathf.Ceil(UnityEngine.Random.Range(curriculumLevel.minTargetWeight, curriculumLevel.maxTargetWeight));
		cameraMassText.text = cameraMass.ToString("##0.##");

		// There are five weights in total: each branch counts down for the answer weights it
		// plants, and the fillers take the rest.
		int massCount = 5;
		List<float> massList = new List<float>();

		if (currentCurriculumLevelIndex == 0)
		{
			//Level 1: one weight only, equal to the camera mass
			massList.Add(cameraMass);
			// Four fillers follow, drawn from the level's random range.
			massCount--;
			
			UniqueFillMassList(massCount, massList, curriculumLevel.minRandomWeight, curriculumLevel.maxRandomWeight);
		}
		else if (currentCurriculumLevelIndex == 1 || currentCurriculumLevelIndex == 2)
		{
			//Level 2, 3 summation of weights = camera mass; Level 2 only using safe numbers, level 3 using a variety of numbers
			float mass1 = Mathf.Ceil(UnityEngine.Random.Range(MIN_WEIGHT, (cameraMass - MIN_WEIGHT)));
			// The two weights sum exactly. With a camera mass of 10, a draw of 4.3 ceils to 5 and
			// the second weight is 10 - 5 = 5.
			massList.Add(mass1);
			massCount--;
			
			float mass2 = Mathf.Ceil(cameraMass - mass1);
			massList.Add(mass2);
			massCount--;

			// Index 1 draws fillers from the level's range, while index 2 draws them only up to
			// the camera mass.
			if (currentCurriculumLevelIndex == 1)
			{
				UniqueFillMassList(massCount, massList, curriculumLevel.minRandomWeight, curriculumLevel.maxRandomWeight);
			}
			else
			{
				UniqueFillMassList(massCount, massList, curriculumLevel.minRandomWeight, cameraMass);
			}
		}
		else if (currentCurriculumLevelIndex == 3)
		{
			//Level 4 summation of three weights = camera mass
			float mass1 = Mathf.Ceil(UnityEngine.Random.Range(1, (cameraMass - MIN_WEIGHT)));
			// The three weights sum exactly. With 10, a first draw of 4.2 gives 5; the second
			// range is then 1 to 4, say 2.5 giving 3; the third is 10 - 5 - 3 = 2.
			massList.Add(mass1);
			massCount--;
			
			float mass2 = Mathf.Ceil(UnityEngine.Random.Range(1, cameraMass - mass1 - 1));
			massList.Add(mass2);
			massCount--;

			float mass3 = cameraMass - mass1 - mass2;
			massList.Add(mass3);
			massCount--;

			UniqueFillMassList(massCount, massList, curriculumLevel.minRandomWeight, cameraMass);
		}
		else if (currentCurriculumLevelIndex >= 4)
		{
			//Double-sided: weights are needed on both sides of the rig
			Action massRangeRandomizer = () =>
			{
				// The first weight outweighs the camera by 1 up to a quarter more, the second is
				// light, and the third goes on the left pan.
				float mass1Min = cameraMass + 1;
				float mass1Max = cameraMass + (cameraMass * 0.25f);
				float mass2Min = curriculumLevel.minRandomWeight;
				float mass2Max = cameraMass * 0.25f;
				
				float mass1 = GetRandomMass(mass1Min, mass1Max, 1, cameraMass);
				float mass2 = GetRandomMass(mass2Min, mass2Max, 1, cameraMass, cameraMass + 0.5f);
				// Right pan mass1 + mass2 equals left pan mass3 plus the camera, e.g. camera 20
				// with 23 and 3 on the right and 6 on the left gives 26 = 26.
				float mass3 = (mass1 + mass2) - cameraMass;
				
				massList.Add(mass1);
				massList.Add(mass2);
				massList.Add(mass3);
			};
			
			massRangeRandomizer();

			int numberOfFails = 0;
			// Redraws while any two planted weights sum to the camera mass or the left weight
			// equals it. After at most 11 redraws, the last draw is kept.
			while (GetNumberOfSumPairs(massList, cameraMass) > 0 || massList[2] == cameraMass)
			{
				if (numberOfFails > 10)
				{
					break;
				}

				numberOfFails++;

				massList.Clear();
				massRangeRandomizer();
			}
			
			// This leaves two filler slots.
			massCount -= massList.Count;

			UniqueFillMassList(massCount, massList, curriculumLevel.minRandomWeight, curriculumLevel.maxRandomWeight);
		}

		//We store correct mass lists so that we can slide them to the scale in the case of the player giving up!
		if (!curriculumLevel.doubleSided)
		{
			// Indices 0 to 3 record their planted weights for the right pan. Double-sided levels
			// record the first two for the right and the third for the left.
			if (currentCurriculumLevelIndex == 0)
			{
				rightSideCorrectMassList.Add(massList[0]);
			}
			else if (currentCurriculumLevelIndex == 1)
			{
				rightSideCorrectMassList.Add(massList[0]);
				rightSideCorrectMassList.Add(massList[1]);
			}
			else if (currentCurriculumLevelIndex == 2)
			{
				rightSideCorrectMassList.Add(massList[0]);
				rightSideCorrectMassList.Add(massList[1]);
			}
			else if (currentCurriculumLevelIndex == 3)
			{
				rightSideCorrectMassList.Add(massList[0]);
				rightSideCorrectMassList.Add(massList[1]);
				rightSideCorrectMassList.Add(massList[2]);
			}
		}
		else
		{
			rightSideCorrectMassList.Add(massList[0]);
			rightSideCorrectMassList.Add(massList[1]);
			leftSideCorrectMassList.Add(massList[2]);
		}

		// Shuffling comes after recording, so the answer lists stay intact while the spawn slots
		// are randomised.
		Utility.Shuffle(massList);
		SpawnWeightObjects(massList);
	}

	protected void SpawnWeightObjects(List<float> massList)
	{
		Weight weight = null;

		for (int i = 0; i < massList.Count; i++)
		{
			// Masses of 15 and above use the large prefab.
			if (massList[i] < 15)
			{
				weight = Instantiate(weightPrefab);
			}
			else
			{
				weight = Instantiate(weightLargePrefab);
			}
			
			// Slot i gets the i-th mass, so weightSpawnPositions needs at least as many entries as
			// massList. SetParent keeps the world position.
			weight.transform.position = weightSpawnPositions[i].position;
			weight.transform.SetParent(transform);
			weight.DragStartEvent += OnWeightStartDrag;
			weight.SetMass(massList[i]);
			
			weightsList.Add(weight);
		}
	}

	protected void UniqueFillMassList(int massCount, List<float> massList, float min, float max)
	{
		FillMassList(massCount, massList, min, max);

		//Make sure no other pair of weights sums to the camera mass
		if (curriculumLevel.doubleSided)
		{
			// The first three masses are the planted answer. Each retry restores them and redraws
			// only the fillers, and gives up after 11 retries.
			List<float> backupList = new List<float>();
			backupList.Add(massList[0]);
			backupList.Add(massList[1]);
			backupList.Add(massList[2]);

			int timeoutCounter = 0;
			while (GetNumberOfSumPairs(massList, cameraMass) > 0)
			{
				if (timeoutCounter > 10)
				{
					break;
				}

				timeoutCounter++;
				massList.Clear();
				massList.AddRange(backupList);

				FillMassList(massCount, massList, min, max);
			}
		}
	}
	
	protected void FillMassList(int massCount, List<float> massList, float min, float max)
	{
		for (int i = 0; i < massCount; i++)
		{
			// Each filler avoids the camera mass and the camera mass + 0.5, and is redrawn while
			// it is already in the list. The range must offer enough distinct values for every
			// filler, or this loop keeps drawing.
			float mass = GetRandomMass(min, max, 1.0f, cameraMass, cameraMass + 0.5f);
			while (massList.Contains(mass))
			{
				mass = GetRandomMass(min, max, 1.0f, cameraMass, cameraMass + 0.5f);
			}

			massList.Add(mass);
		}
	}

	protected int GetNumberOfSumPairs(List<float> input, float sum)
	{
		int numOfPairs = 0;
		// Keys are complements still waiting for a partner. For sum 10 over [3, 5, 7, 5]: 3 stores
		// 7, 5 stores 5, 7 finds its key (count 1), and the second 5 finds its key (count 2). A
		// value that completes a pair stores nothing.
		Dictionary<float, float> lookup = new Dictionary<float, float>();

		for (int i = 0; i < input.Count; i++)
		{
			if (!lookup.ContainsKey(input[i]))
			{
				if (!lookup.ContainsKey(sum - input[i]))
				{
					lookup.Add(sum - input[i], input[i]);
				}
			}
			else
			{
				numOfPairs++;
			}
		}

		return numOfPairs;
	}

	public float GetScaleWeightDifference()
	{
		// The camera counts as left-pan mass, and a positive result means the right pan is
		// heavier, e.g. left 6 + 20 against right 26 gives 0.
		float scaleWeightLeft = leftWeightDetector.CalculateTotalWeight() + cameraMass;
		float scaleWeightRight = rightWeightDetector.CalculateTotalWeight();

		float difference = scaleWeightRight - scaleWeightLeft;

		return difference;
	}

	protected override bool CheckIfCorrect()
	{
		float scaleWeightDifference = GetScaleWeightDifference();

		// Uses exact equality with no tolerance. The log below is reached only for NaN, which
		// fails all three comparisons.
		if (scaleWeightDifference == 0)
		{
			return true;
		}
		else if (scaleWeightDifference > 0)
		{
			return false;
		}
		else if (scaleWeightDifference < 0)
		{
			return false;
		}

		Debug.LogError("KeyGripMiniGameController.CheckIfCorrect() reached impossible else case! diff was " + scaleWeightDifference);
		return true;
	}

	private void UpdateScaleWeightDisplay()
	{
		float scaleWeightLeft = leftWeightDetector.CalculateTotalWeight();
		// Shows the left-pan total, including the camera, on the camera's readout.
		cameraMassText.text = (scaleWeightLeft + cameraMass).ToString();
	}
	
	private void LiftScales()
	{
		goButton.gameObject.SetActive(false);

		foreach (Weight item in weightsList)
		{
			// Impact sounds are enabled for the lift, so each weight needs a
			// WeightCollsionAudioTrigger component.
			item.gameObject.GetComponent<WeightCollsionAudioTrigger>().allowAudioTrigger = true;
		}

		// After the "up" animation, a one-second pause runs before ResolveSolution.
		AnimationUtility.PlayAnimationUsingTriggerWithCallback(scalesAnimator, "up", "up", OnCameraLiftComplete, this);
	}

	private void OnCameraLiftComplete()
	{
		Utility.PerformAction(this, 1.0f, OnSuspenseComplete);
	}

	private void OnSuspenseComplete()
	{
		ResolveSolution();
	}

	protected override void OnSolutionSuccess()
	{
		// In hint playback only the success event is raised; the screens, colours and animation
		// are skipped.
		if (isHelpPlayback)
		{
			InvokeMiniGameSuccessEvent();
			return;
		}

		AudioManager.Play("sfx_minigames_camera_correct");
		defaultScreenDisplay.SetActive(false);
		correctScreenDisplay.SetActive(true);
		cameraMassText.color = correctTextColour;
		cameraKgText.color = correctTextColour;

		AnimationUtility.PlayAnimationUsingTriggerWithCallback(scalesAnimator, "correct", "correct", () =>
		{
			base.OnSolutionSuccess();
		}, this);
	}

	protected override void OnSolutionFail()
	{
		// The same holds for failure: hint playback raises only the fail event.
		if (isHelpPlayback)
		{
			InvokeMiniGameFailEvent();
			return;
		}
		
		AudioManager.Play("sfx_minigames_camera_wrong");
		defaultScreenDisplay.SetActive(false);
		incorrectScreenDisplay.SetActive(true);
		cameraMassText.color = incorrectTextColour;
		cameraKgText.color = incorrectTextColour;

		float difference = GetScaleWeightDifference();
		string triggerAndAnimationString = string.Empty;

		// A heavier right pan plays "incorrect_right" and a heavier left pan plays
		// "incorrect_left". A zero difference leaves the trigger empty.
		if (difference > 0)
		{
			triggerAndAnimationString = "incorrect_right";
		}
		else if (difference < 0)
		{
			triggerAndAnimationString = "incorrect_left";
		}

		// The buy-hint UI appears one second after the tilt animation finishes.
		AnimationUtility.PlayAnimationUsingTriggerWithCallback(scalesAnimator, triggerAndAnimationString, triggerAndAnimationString, () =>
		{
			Utility.PerformAction(this, 1.0f, () =>
			{
				ShowBuyHintUI(BUY_HINT_AMOUNT);
			});
		}, this);
	}

	private void OnWeightStartDrag(Draggable weight)
	{
		// On double-sided levels, the readout is refreshed whenever a drag begins.
		if (curriculumLevel.doubleSided)
		{
			UpdateScaleWeightDisplay();
		}
	}
	
	private void OnWeightAdded(Weight weight, WeightDetector detector)
	{
		// Adding a weight to either pan counts as the first interaction.
		if (isFirstInteraction)
		{
			OnFirstInteraction();
		}

		// Only the left pan feeds the camera readout, so changes on the right pan skip it.
		if (detector == leftWeightDetector)
		{
			UpdateScaleWeightDisplay();
		}
	}
	
	private void OnWeightRemoved(Weight weight, WeightDetector detector)
	{
		if (detector == leftWeightDetector)
		{
			UpdateScaleWeightDisplay();
		}
	}

	public override void OnGoButtonPressed()
	{
		AudioManager.Play("sfx_minigames_camera_go");
		goButton.gameObject.SetActive(false);
		LiftScales();
	}

	public override void ResetHint()
	{
		base.ResetHint();

		//Disable collision sound effects while the weights are reset
		foreach (Weight item in weightsList)
		{
			item.gameObject.GetComponent<WeightCollsionAudioTrigger>().allowAudioTrigger = false;
		}

		// Weights return to the slots they spawned in, because weightsList keeps spawn order.
		for (int i = 0; i < weightsList.Count; i++)
		{
			weightsList[i].transform.position = weightSpawnPositions[i].position;
			weightsList[i].transform.rotation = Quaternion.identity;
		}
		
		// The scales return to idle, and the screens and text colours return to their default
		// look.
		scalesAnimator.Play("idle");
		correctScreenDisplay.SetActive(false);
		incorrectScreenDisplay.SetActive(false);
		defaultScreenDisplay.SetActive(true);
		cameraMassText.color = defaultTextColour;
		cameraKgText.color = defaultTextColour;
	}

	public override void PlayHint()
	{
		base.PlayHint();
		
		float moveTime = 0.75f;
		float totalAnimationTime = 0.0f;

		// Answer weights move one after another, with delays growing by 0.75 s, e.g. three right
		// weights start at 0, 0.75 and 1.5 s. helpWeightRightMovePositions needs one slot per
		// right answer.
		for (int i = 0; i < rightSideCorrectMassList.Count; i++)
		{
			for (int j = 0; j < weightsList.Count; j++)
			{
				// Weights are matched by mass, so the first weight with that mass is chosen; one
				// already moving (collider off) is passed over, as two answer weights may share a mass.
				if (weightsList[j].mass == rightSideCorrectMassList[i] && weightsList[j].Collider.enabled)
				{
					// The weight is kinematic and has no collider while tweening;
					// OnHelpWeightMoveComplete restores both on arrival.
					weightsList[j].RigidBody.isKinematic = true;
					weightsList[j].Collider.enabled = false;
					
					iTween.MoveTo(weightsList[j].gameObject, iTween.Hash(
						"position", helpWeightRightMovePositions[i].position,
						"time", moveTime,
						"delay", totalAnimationTime,
						"oncomplete", "OnHelpWeightMoveComplete",
						"oncompletetarget", gameObject,
						"oncompleteparams", weightsList[j])
					);
					
					totalAnimationTime += moveTime;
					break;
				}
			}
		}

		// Left answers all go to the single left position, after the right ones.
		for (int i = 0; i < leftSideCorrectMassList.Count; i++)
		{
			for (int j = 0; j < weightsList.Count; j++)
			{
				if (weightsList[j].mass == leftSideCorrectMassList[i])
				{
					weightsList[j].RigidBody.isKinematic = true;
					weightsList[j].Collider.enabled = false;
					
					iTween.MoveTo(weightsList[j].gameObject, iTween.Hash(
						"position", helpWeightLeftMovePosition.position,
						"time", moveTime,
						"delay", totalAnimationTime,
						"oncomplete", "OnHelpWeightMoveComplete",
						"oncompletetarget", gameObject,
						"oncompleteparams", weightsList[j])
					);
					
					totalAnimationTime += moveTime;
					break;
				}
			}
		}
		
		// One extra move time lets the last weight land before OnHelpScreenComplete, e.g. three
		// moves give 2.25 + 0.75 = 3 s.
		totalAnimationTime += moveTime;
		Utility.PerformAction(this, totalAnimationTime, OnHelpScreenComplete);
	}

	/// <summary>
	/// iTween passes the weight as an object, and physics is switched back on so it settles on the
	/// pan.
	/// </summary>
	private void OnHelpWeightMoveComplete(object weight)
	{
		((Weight)weight).RigidBody.isKinematic = false;
		((Weight)weight).Collider.enabled = true;
	}

	protected float GetRandomMass(float min, float max, float toNearest, params float[] exclude)
	{
		// The mass is rounded with Utility.ToNearest and redrawn while it matches an excluded
		// value. After at most 11 redraws, the last draw is returned even if it is excluded.
		float mass = Utility.ToNearest(UnityEngine.Random.Range(min, max), toNearest);
		
		if (exclude.Length > 0)
		{
			List<float> excludeList = new List<float>(exclude);
			
			int numberOfFails = 0;
			while (excludeList.Contains(mass))
			{
				if (numberOfFails > 10)
				{
					break;
				}
				
				numberOfFails++;
				
				mass = Utility.ToNearest(UnityEngine.Random.Range(min, max), toNearest);
			}
		}
		
		return mass;
	}
}
