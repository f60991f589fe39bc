/*
 * Runs a swipeable comic-panel intro: an intro animation plays first, then touches, a delayed Next
 * button and the device back button drive the camera between panels. Awake collects panel
 * animators and every AudioSource in the scene; Start saves the intro as viewed, plays the intro
 * and snaps to panel 0. Each move stops the button timer, plays that panel's audio cues, then
 * after an optional delay tweens the camera and restarts the timer; on arrival the panel's
 * parallax trigger fires. Advancing past the last panel loads the runner scene, and a clock
 * display ticks every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public class NarrativeIntroScene : SceneController
{
	public Camera cam;
	public float[] panelDelays;
	public GameObject[] panels;
	public Animator introAnimator;
	public float cameraMoveTime = 1f;
	public float timeBeforeNextButton = 1f;
	public GameObject nextButton;
	public GameObject cameraFrame;
	public TickingTime tickingTimer;
	public int startHours;
	public int startMinutes;
	public int startSeconds;
	public int startMilliseconds;

	private List<Animator> panelAnimators = new List<Animator>();
	private int currentPanelIndex;
	private bool pageSwiped;
	private Coroutine nextButtonCoroutine;
	private float nextButtonTimer;
	private TimeSpan tickingTime;

	public override void Awake()
	{
		base.Awake();

		for (int i = 0; i < panels.Length; i++)
		{
			// Panels without an animator are skipped, so list positions match panel indices only
			// while every earlier panel has one.
			Animator animator = panels[i].GetComponentInChildren<Animator>();
			if (animator != null)
			{
				panelAnimators.Add(animator);
			}
		}

		nextButton.SetActive(false);

		// TimeSpan takes days first, so the clock starts at the configured hours, minutes, seconds
		// and milliseconds.
		tickingTime = new TimeSpan(0, startHours, startMinutes, startSeconds, startMilliseconds);
		UpdateTickingTimerDisplay();

		// Cached once; playAudio and stopAudio search this array by object name, so sources
		// created later are not found.
		audioSources = GameObject.FindObjectsOfType<AudioSource>();
	}	

	// Use this for initialization
	public void Start()
	{
		// Saved before the intro plays, so leaving partway still counts as viewed unless the back
		// button clears it.
		ApplicationModel.SaveData.hasViewedIntro = true;
		ApplicationModel.SaveData.Save();

		PlayIntro();
		// Reset snaps to panel 0, which has no cue branch in OnMoveToPanel.
		Reset();

		// The handler is registered under this key only once, while AddActionToStack runs on every
		// Start.
		if (!DeviceBackButtonManager.IsRegistered("narrative_intro"))
		{
			DeviceBackButtonManager.RegisterBackButtonAction(OnDeviceBackButtonPressed, "narrative_intro");
		}
		DeviceBackButtonManager.AddActionToStack("narrative_intro");
	}

	// Update is called once per frame
	public void Update()
	{
		// Update ticking timer
		tickingTime = tickingTime.Add(TimeSpan.FromTicks((long)(Time.deltaTime * TimeSpan.TicksPerSecond)));
		UpdateTickingTimerDisplay();
	}

	public void Reset()
	{
		currentPanelIndex = 0;
		MoveToPanel(currentPanelIndex);
	}

	public void NextPanel()
	{
		// Last Panel? Go to next scene
		if (currentPanelIndex == panels.Length - 1)
		{
			SceneManager.LoadLevelWithLoadingScene("RunnerScene");
			return;
		}

		// Else, move to next panel
		int previousPanelIndex = currentPanelIndex;
		currentPanelIndex++;
		currentPanelIndex = Mathf.Clamp(currentPanelIndex, 0, panels.Length - 1);

		if (currentPanelIndex != previousPanelIndex)
		{
			// Panel 3 waits 3.6 seconds before the camera moves; its buildup cues already play
			// from OnMoveToPanel and input stays off until then.
			if (currentPanelIndex != 3)
			{
				MoveToPanel(currentPanelIndex, cameraMoveTime);
			}
			else
			{
				MoveToPanel(currentPanelIndex, cameraMoveTime, 3.6f);
			}
			
		}		
	}

	public void PreviousPanel()
	{
		int previousPanelIndex = currentPanelIndex;
		currentPanelIndex--;
		// Clamping at 0 makes a backward swipe on the first panel do nothing.
		currentPanelIndex = Mathf.Clamp(currentPanelIndex, 0, panels.Length - 1);

		if (currentPanelIndex != previousPanelIndex)
		{
			MoveToPanel(currentPanelIndex, cameraMoveTime);
		}
	}

	/// <summary>
	/// A time of 0 snaps the camera without starting the Next button timer or calling
	/// OnMoveToPanelComplete, so that path fires no parallax trigger.
	/// </summary>
	private void MoveToPanel(int index, float time = 0f, float delay = 0f)
	{
		if (nextButtonCoroutine != null)
		{
			StopCoroutine(nextButtonCoroutine);
		}
		nextButton.SetActive(false);

		OnMoveToPanel(index);

		Vector3 pos = panels[index].transform.position;
		// Keeping the camera's own z means only x and y follow the panel.
		pos.z = cam.transform.position.z;

		// The closure captures pos, time and index from this call, but UpdateCameraFrameDisplay
		// reads currentPanelIndex when the action runs.
		Action moveAction = ()=> {
			InteractionEnabled = true;
			UpdateCameraFrameDisplay();

			if (time > 0f)
			{
				iTween.Stop(cam.gameObject);
				// oncompleteparams passes index to OnMoveToPanelComplete, called by name on this
				// object.
				iTween.MoveTo(cam.gameObject, iTween.Hash(
					"position", pos,
					"time", time, 
					"easetype", iTween.EaseType.easeOutQuad,
					"oncomplete", "OnMoveToPanelComplete",
					"oncompleteparams", index,
					"oncompletetarget", gameObject));

				StartNextButtonTimer();
			}
			else
			{
				cam.transform.position = pos;
			}
		};

		// Input stays off until the move action, possibly delayed, runs and enables it again.
		InteractionEnabled = false;
		Utility.PerformAction(this, delay, moveAction);
	}

	private void PlayIntro()
	{
		// Play animation and wait for it to finish
		AnimationUtility.PlayAnimationUsingTriggerWithCallback(introAnimator, "Intro", "Intro", OnIntroComplete, this);
	}

	private void OnIntroComplete()
	{
		// Touch handlers are attached only once the intro animation completes.
		touchController.defaultTouchDownHandler = OnTouchDown;
		touchController.defaultTouchMoveHandler = OnTouchMove;
		touchController.defaultTouchUpHandler = OnTouchUp;

		// Called directly because panel 0 was reached by a snap, which skips the completion
		// callback.
		OnMoveToPanelComplete(currentPanelIndex);

		StartNextButtonTimer();


		playAudio("spaceship_ambience");
		playAudio("alarm_panel_0");
		playAudio("woosh_panel_0");
	}

	private void OnMoveToPanel(int index)
	{
		// Cues are keyed to the panel being entered: each branch stops the cues the preceding
		// panel started and starts its own.
		if (index == 1)
		{
			stopAudio("alarm_panel_0");
			stopAudio("woosh_panel_0");
			playAudio("alarm_panel_1");
			playAudio("woosh_panel_1");
			playAudio("hit_panel_1");
		}
		else if (index == 2)
		{
			stopAudio("alarm_panel_1");
			stopAudio("woosh_panel_1");
			stopAudio("hit_panel_1");
			playAudio("alarm_panel_2");
			playAudio("woosh_panel_2");
			playAudio("hit_panel_2");
		}
		else if(index == 3)
		{
			stopAudio("alarm_panel_2");
			stopAudio("woosh_panel_2");
			stopAudio("hit_panel_2");
			playAudio("alarm_panel-buildup_2");
			playAudio("woosh_panel-buildup_2");
		}
		else if(index == 4)
		{	
			// Stops the scratch cue that OnMoveToPanelComplete starts on arrival at panel 3.
			stopAudio("scratch_panel_3");
			playAudio("cut_panel_4");
			playAudio("ambient_panel_4");
		}
		else if(index == 5)
		{
			stopAudio("cut_panel_4");
			PersistentMenuMusic.PauseMusic(false);
		}
		else if(index == 6)
		{
			playAudio("todolist_panel_6");
		}
	}

	private void OnMoveToPanelComplete(int index)
	{
		// The bounds check skips indices past the animator list.
		if(index < panelAnimators.Count)
		{
			panelAnimators[index].SetTrigger("parallax");
		}

		// Panel 3's buildup cues and the ambience stop only once the camera has arrived, then the
		// scratch cue starts.
		if (index == 3)
		{
			stopAudio("alarm_panel-buildup_2");
			stopAudio("woosh_panel-buildup_2");
			stopAudio("spaceship_ambience");
			playAudio("scratch_panel_3");
		}
	}

	private void UpdateCameraFrameDisplay()
	{
		// Panels 0 to 3 show the camera frame; from panel 4 on it is hidden.
		if(currentPanelIndex >= 4)
		{
			cameraFrame.SetActive(false);
		}
		else
		{
			cameraFrame.SetActive(true);
		}
	}

	/// <summary>
	/// Milliseconds are shown as hundredths: 456 ms displays as 45.
	/// </summary>
	private void UpdateTickingTimerDisplay()
	{
		// Need to divide by 10ms, as we display two decimal places
		tickingTimer.SetTime(tickingTime.Hours, tickingTime.Minutes, tickingTime.Seconds, (int)(tickingTime.Milliseconds / 10f));
	}

	private void StartNextButtonTimer()
	{
		if (nextButtonCoroutine != null)
		{
			StopCoroutine(nextButtonCoroutine);
		}
		nextButton.SetActive(false);

		nextButtonTimer = timeBeforeNextButton;
		nextButtonCoroutine = StartCoroutine(NextButtonTimerCoroutine());
	}

	private IEnumerator NextButtonTimerCoroutine()
	{
		// The button appears timeBeforeNextButton seconds after the latest restart; any move stops
		// this coroutine and hides the button first.
		while (nextButtonTimer > 0f)
		{
			nextButtonTimer -= Time.deltaTime;
			yield return null;
		}

		nextButton.SetActive(true);
	}

	private void OnTouchDown(TouchData touch)
	{
		pageSwiped = false;
	}

	private void OnTouchMove(TouchData touch)
	{
		if (pageSwiped)
		{
			return;
		}

		// One move event travelling more than 1% of screen width counts as a swipe, over 10.8
		// pixels on a 1080-pixel screen; leftward goes forward.
		if (Mathf.Abs(touch.deltaPosition.x) > Screen.width * 0.01f)
		{
			if (touch.deltaPosition.x < 0f)
			{
				NextPanel();
			}	
			else
			{
				PreviousPanel();
			}

			// pageSwiped limits each touch to one page turn and keeps the touch-up from advancing
			// again.
			pageSwiped = true;
		}
	}

	private void OnTouchUp(TouchData touch)
	{	
		// A touch that never swiped counts as a tap and advances.
		if (!pageSwiped)
		{
			NextPanel();
		}
	}

	public void OnNextButtonPressed()
	{
		NextPanel();
	}

	#region Device Back Button
	
	private void OnDeviceBackButtonPressed()
	{
		PersistentMenuMusic.StopMusic();

		// Clears the viewed flag saved in Start before returning to InitScene.
		ApplicationModel.SaveData.hasViewedIntro = false;
		ApplicationModel.SaveData.Save();

		SceneManager.LoadLevel("InitScene", true);		
	}
    
    #endregion
    #region Audio Methods
    private AudioSource[] audioSources;
    public AudioSource getAudio(string audioName)
    {
        // Linear search by GameObject name; the first match wins and destroyed sources are
        // skipped.
        foreach (AudioSource audio in audioSources)
        {
            if (audio != null && audio.gameObject.name == audioName)
            {
                return audio;
            }
        }
        return null;
    }

    public void playAudio(string audioName)
    {
        AudioSource audio = getAudio(audioName);
        // A name with no matching source makes getAudio return null and this call throw.
        audio.Play();
    }

    public void stopAudio(string audioName)
    {
        AudioSource audio = getAudio(audioName);
        audio.Stop();
    }
	#endregion
}
