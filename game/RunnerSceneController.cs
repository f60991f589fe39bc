/*
 * Runs the endless-runner scene. Awake finds the scene's managers, applies saved settings and
 * subscribes to character, mission and UI events. It keeps the object inactive until the mini-game
 * scenes are loaded, or resumes at once when loading is not additive; ResetRunner then prepares
 * the first run and the loading screen is removed. A run goes from clipboard hide to StartRun,
 * then to a crash and SuspendRunPendingContinue, then either to ContinueRun, which pays a doubling
 * coin cost, or to EndRun, which calls ResetRunner. Mini-game triggers stop the run, play a camera
 * and speech-bubble sequence and then load the mini-game; ExitMiniGame resumes the run with a coin
 * magnet on success and ends it otherwise. The shared flags runStarted, isPaused and playerCrashed
 * decide which branch the clipboard, pause and back-button handlers take.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

public class RunnerSceneController : SceneController
{
	public GameObject loadingScreen;

	public InGameUIView inGameUi;
	public ClipboardUIView clipboardUi;
	public ContinueUIView continueUi;
	public SettingsUIView settingsView;
	public ChallengeUIView challengeView;
	public ShareUIView shareView;
	public CharacterSpeechBubble speechBubble;
	public TaskCompleteUIView taskCompleteUi;

	public Animator countdownAnim;

	public Camera uiCamera;

	public float crashCameraMoveDelay = 1f;
	public float continueUiDelay = 1f;
	
	public float miniGameCameraFov = 75f;
	public float miniGameCameraTransitionTime = 1f;
	public float characterSpeechBubbleDelay = 1f;
	public float miniGameFirstTimeEnterDelay = 1f;
	public float miniGameEnterDelay = 1f;

	public TrackController mainTrackController;

	public Light directionalLight;
	public GameObject characterShadowProjector;
	
	//Action
	public event Action ResetEvent = delegate {};
	
	// Debug
	[Header("Debug")]
	public bool disableShadowProjectorInEditorDEBUG;
	
	// Private
	private CurvedMaterialManager curvedMaterialManager;
	private RunnerCharacterController runnerCharacter;
	private CameraController cameraController;
	private TrackController[] trackControllers;
	private MissionManager missionManager;
	private FilmEffectManager filmEffectManager;
	
	private RunnerGameModel runnerGameModel;
	private SaveData saveData;

	/// <summary>
	/// Set when loading finishes. ResetRunner plays the run music only after this, because the
	/// first ResetRunner call runs before OnAllLoadingComplete, which starts the music itself.
	/// </summary>
	private bool loadComplete;
	/// <summary>
	/// True from StartRun until ResetRunner. It makes a clipboard hide resume a paused run instead
	/// of starting a new one, and it lets the share view return to the continue screen.
	/// </summary>
	private bool runStarted;
	/// <summary>
	/// Set by OnPausePressed and cleared once the resume countdown ends. It suppresses the delayed
	/// continue screen after a collision.
	/// </summary>
	private bool isPaused;
	/// <summary>
	/// Set on collision impact and cleared by reset or continue. While it is set, pausing is
	/// ignored and a clipboard hide leads to the continue screen instead of starting or resuming.
	/// </summary>
	private bool playerCrashed;
	/// <summary>
	/// Character z recorded at reset. Distance is measured from here, so a z of 130 with a start of
	/// 100 gives a distance of 30.
	/// </summary>
	private float runnerStartDistance;
	/// <summary>
	/// Set when a prop is collected, which stops a later crash from taking its own screenshot. Only
	/// ResetRunner clears it, so it carries over into continued runs.
	/// </summary>
	private bool didTakePropScreenshot;
	/// <summary>
	/// Counts successful mini-games for the scene's lifetime and is never reset per run. The rating
	/// prompt is considered only when it equals exactly 2.
	/// </summary>
	private int miniGamesSuccessful;

	public override void Awake()
	{
		base.Awake();

		loadComplete = false;
		playerCrashed = false;
		
		// The loading screen stays up until OnAllLoadingComplete hides and destroys it.
		loadingScreen.SetActive(true);

		curvedMaterialManager = FindObjectOfType<CurvedMaterialManager>();
		runnerCharacter = FindObjectOfType<RunnerCharacterController>();
		cameraController = FindObjectOfType<CameraController>();
		trackControllers = FindObjectsOfType<TrackController>();
		missionManager = FindObjectOfType<MissionManager>();
		filmEffectManager = FindObjectOfType<FilmEffectManager>();
		
		runnerGameModel = ApplicationModel.RunnerGameModel;
		saveData = ApplicationModel.SaveData;

		// Visits are counted only until the rating is completed. The rating prompt compares this
		// count against 3 or 5.
		if(!saveData.ratingCompleted)
		{
			saveData.ratingVisitCount++;
			saveData.Save();
		}
		
		missionManager.Init();
		
		inGameUi.InitOnce();
		// Track difficulty follows the character's target forward speed, here and again on every
		// SpeedChangeEvent.
		mainTrackController.SetDifficulty(runnerCharacter.TargetForwardSpeed);
		
		speechBubble.gameObject.SetActive(true);
		taskCompleteUi.gameObject.SetActive(true);

		EnableLighting(saveData.isLightingEnabled);

		// Snapshot of the mission level at scene start; ResetRunner takes a fresh one for each
		// run.
		runnerGameModel.CachedMissionLevel = missionManager.MissionLevel.Clone();
		
		runnerGameModel.CurrencyChangedEvent += OnCurrencyChanged;

		runnerCharacter.CollisionImpactEvent += OnRunnerCollisionImpact;
		runnerCharacter.CollisionEndEvent += OnRunnerCollisionEnd;
		runnerCharacter.StumbleEvent += OnRunnerStumble;
		runnerCharacter.SpeedChangeEvent += OnSpeedChanged;
		
		missionManager.MissionLevelCompleteEvent += OnMissionLevelComplete;
		missionManager.NewMissionLevelEvent += OnNewMissionLevel;

		filmEffectManager.FilmEffectStoppedEvent += OnFilmEffectStopped;
		
		continueUi.ContinueConfirmEvent += OnContinueConfirmed;
		continueUi.ContinueCancelEvent += OnContinueCancelled;
		continueUi.ShareEvent += OnShare;

		clipboardUi.HideEvent += OnClipboardUIHide;
		clipboardUi.HideCompleteEvent += OnClipboardUIHideComplete;
		
		settingsView.HomePressedEvent += OnHomePressed;
		settingsView.LightingEnabledEvent += OnLightingEnabledChanged;

		challengeView.ChallengePressedEvent += OnChallengePressed;

		clipboardUi.TermsPressedEvent += OnTermsPressed;

		shareView.ShowEvent += OnShareViewShow;
		shareView.HideEvent += OnShareViewHide;
		
		// Deactivated so that Update stays idle until OnMiniGameScenesLoaded reactivates the
		// object.
		gameObject.SetActive(false);

		// Load saved settings into AudioManager
		AudioChannelCategoryDef bgmCategory = AudioManager.GetChannelCategory("music");
		
		// A mute flag maps to volume 0, otherwise to full volume 1.
		bgmCategory.Volume = saveData.isMusicMute ? 0f : 1f;
		
		AudioChannelCategoryDef sfxCategory = AudioManager.GetChannelCategory("sfx");
		AudioChannelCategoryDef voxCategory = AudioManager.GetChannelCategory("vox");

		// The single isSFXmute flag controls both the sfx and vox channels.
		sfxCategory.Volume = saveData.isSFXmute ? 0f : 1f;
		voxCategory.Volume = saveData.isSFXmute ? 0f : 1f;
		
		// Setup Device back button handling
		DontDestroyOnLoad( DeviceBackButtonManager.Instance.gameObject );
		
		// Guarded because the manager persists across scene loads and the key may already be
		// registered.
		if( !DeviceBackButtonManager.IsRegistered( "clipboard_summon_dismiss" ) )
		{
			DeviceBackButtonManager.RegisterBackButtonAction( OnDeviceBackButtonPressed, "clipboard_summon_dismiss" );
		}
		
		// With additive loading, setup continues in the callback once the mini-game scenes are
		// loaded; otherwise the callback runs immediately.
		if (ApplicationModel.MINI_GAME_LOAD_ADDITIVE)
		{
			MiniGameSceneLoader.LoadMiniGameScenes(OnMiniGameScenesLoaded);
		}
		else
		{
			OnMiniGameScenesLoaded();
		}
	}

	/// <summary>
	/// Finishes setup by warming shaders, reactivating the object, preparing the first run and
	/// clearing the loading screen. ResetRunner runs before loadComplete is set, so the music
	/// starts only once.
	/// </summary>
	private void OnMiniGameScenesLoaded()
	{
		Shader.WarmupAllShaders();
		
		gameObject.SetActive(true);
		
		ResetRunner();
		OnAllLoadingComplete();
	}

	private void OnFilmEffectsWarmedUp()
	{
		OnAllLoadingComplete();
	}
	
	private void OnAllLoadingComplete()
	{
		loadComplete = true;
		loadingScreen.SetActive(false);
		// The screen is destroyed here, so a second call to this method would find no loading
		// screen; it must run only once per scene.
		Destroy(loadingScreen);
		
		// The load voice line plays only on the first runner scene load ever; the flag is then
		// saved as false.
		if(saveData.firstRunnerSceneLoad)
		{
			AudioManager.Play("vo_game_load", 10);
			saveData.firstRunnerSceneLoad = false;
			saveData.Save();
		}
		
		PersistentMenuMusic.StopMusic();
		AudioManager.Play("mux_runner");
	}

	public void OnDestroy()
	{
		MiniGameSceneLoader.Destroy();
		
		runnerGameModel.CurrencyChangedEvent -= OnCurrencyChanged;
		
		// The back button manager outlives the scene, so the scene's back actions go with it.
		DeviceBackButtonManager.UnregisterBackButtonAction( "clipboard_summon_dismiss" );
		DeviceBackButtonManager.UnregisterBackButtonAction( "share_screen" );
		DeviceBackButtonManager.UnregisterBackButtonAction( "continue_screen" );
		
		if(AudioManager.Instance != null)
		{
			Destroy(AudioManager.Instance.gameObject);
		}
	}

	/// <summary>
	/// Going to the background during a run opens the pause clipboard, unless the run is already
	/// paused.
	/// </summary>
	public override void OnApplicationPause(bool paused)
	{
		base.OnApplicationPause(paused);

		if (paused && !isPaused && runnerCharacter.IsRunning)
		{
			OnPausePressed();
		}
	}

	/// <summary>
	/// Hard real-time shadows and the character's projector shadow are used one at a time: lighting
	/// on uses the light's shadows, lighting off falls back to the projector.
	/// </summary>
	public void EnableLighting(bool enable)
	{
		if (enable)
		{
			directionalLight.shadows = LightShadows.Hard;
			characterShadowProjector.SetActive(false);
		}
		else
		{
			directionalLight.shadows = LightShadows.None;
			characterShadowProjector.SetActive(true);
		}
	}

	public void Update()
	{
		if(runStarted && runnerCharacter.IsRunning)
		{
			// Distance changes only while a started run has its character running, so it stays
			// frozen while the character is stopped, for example during a pause.
			runnerGameModel.Distance = runnerCharacter.transform.position.z - runnerStartDistance;
			
			// The distance mission receives the distance truncated to an integer, every frame.
			missionManager.SetMissionProgress(MissionType.Distance, (int)runnerGameModel.Distance, MiniGameType.None, PropType.None);
		}

		// The curved-material speed modifier follows the character's z velocity relative to its
		// target forward speed, and it is updated even when no run is active.
		curvedMaterialManager.speedModifier = Utility.LerpRange(0f, 1f, 0f, runnerCharacter.TargetForwardSpeed, runnerCharacter.Velocity.z);
	}

	public void ResetRunner()
	{
		runStarted = false;
		isPaused = false;
		playerCrashed = false;

		runnerGameModel.Distance = 0f;
		// Currency counts this run's coins, while TotalCurrency starts from the saved balance.
		runnerGameModel.Currency = 0;
		runnerGameModel.TotalCurrency = saveData.currency;
		runnerGameModel.FilmPropCount = 0;
		runnerGameModel.SpawnMissionMiniGameCounter = 0;
		runnerGameModel.continueCost = 0;
		runnerGameModel.continueCount = 0;

		didTakePropScreenshot = false;
		
		//Load new task lists
		missionManager.Reset();

		runnerCharacter.StopRunning();
		runnerCharacter.Reset(true);
		// The start z is read after the character reset so that Distance begins at 0.
		runnerStartDistance = runnerCharacter.transform.position.z;

		cameraController.Reset();
		cameraController.UpdatePosition();
		cameraController.SwitchToFirstPerson(0f);

		ResetEvent();

		for( int i=0; i<trackControllers.Length; i++ )
		{
		    // Tracks rebuild from z 0 with both flags off, unlike ContinueRun, which starts from
		    // the camera's z.
		    trackControllers[i].Reset(0f, false, false);
		}
		
		clipboardUi.gameObject.SetActive(true);
		clipboardUi.Show(ClipboardUIView.ClipboardView.ToDo);
		
		inGameUi.gameObject.SetActive(true);
		inGameUi.Init();
		inGameUi.Hide(false);
		
		continueUi.gameObject.SetActive(false);

		shareView.Hide();

		// Baselines for this run. SuspendRunPendingContinue compares the saved distance and
		// currency with them to report new highs, and UpdateSaveData writes the distance only when
		// it exceeds the cached high score.
		runnerGameModel.CachedMissionLevel = missionManager.MissionLevel.Clone();
		runnerGameModel.cachedTotalCurrency = runnerGameModel.TotalCurrency;
		runnerGameModel.cachedDistanceHiScore = saveData.distance;

		// Setup Device back button handling
		DeviceBackButtonManager.DefaultBackActionKey = "clipboard_summon_dismiss";
		
		if(loadComplete)
		{
			AudioManager.Play("mux_runner");
		}
	}

	/// <summary>
	/// The run count and its analytics event fire only on the first start; later calls just switch
	/// the camera and restart the character.
	/// </summary>
	public void StartRun()
	{
		if(!runStarted)
		{
			saveData.numberOfRuns++;
			saveData.Save();
			
			Analytics.CustomEvent("numberOfRuns", new Dictionary<string, object>()
			{
			    { "runs", saveData.numberOfRuns }
			});
		}
		
		runStarted = true;
		cameraController.SwitchToThirdPerson(-1f);
		runnerCharacter.StartRunning();
	}
	
	/// <summary>
	/// Hides the continue screen and returns directly to the pre-run state through ResetRunner.
	/// </summary>
	public void EndRun()
	{
		continueUi.gameObject.SetActive(false);
		runnerCharacter.StopRunning();
		ResetRunner();
	}
	
	/// <summary>
	/// Resumes after a paid continue or a won mini-game. Tracks rebuild from the third-person
	/// camera's z, with the two flags set opposite ways depending on miniGameReward. A reward also
	/// turns the coin magnet on.
	/// </summary>
	public void ContinueRun(bool miniGameReward = false)
	{
		//Animate Camera back to 3rd person
		
		cameraController.CancelSwitching();
		cameraController.SwitchToThirdPerson(0f);

		//Reset tracks
		for( int i=0; i<trackControllers.Length; i++ )
		{
		    trackControllers[i].Reset(cameraController.thirdPersonTransform.position.z, !miniGameReward, miniGameReward);
		}
	
		runnerCharacter.Reset(false);
		runnerCharacter.StartRunning();
		
		playerCrashed = false;
		
		if (miniGameReward)
		{
			runnerCharacter.EnableCoinMagnet(true);
		}
		
		// Setup Device back button handling
		DeviceBackButtonManager.DefaultBackActionKey = "clipboard_summon_dismiss";
		
		AudioManager.Play("mux_runner");
	}
	
	/// <summary>
	/// Freezes the run after a crash, prices the next continue, updates missions and save data, and
	/// reports any new distance or coin highs.
	/// </summary>
	public void SuspendRunPendingContinue()
	{
		//At this stage, the player has lost and has the option to continue
		
		runnerGameModel.continueCost = runnerGameModel.INITIAL_CONTINUE_COST * (int)Mathf.Pow(2, runnerGameModel.continueCount);
		runnerGameModel.continueCount++;
		
		// Stop running
		runnerCharacter.StopRunning();

		// The voice line depends on whether the player's total can cover the continue cost.
		if(runnerGameModel.TotalCurrency >= runnerGameModel.continueCost)
		{
			AudioManager.Play("vo_game_continue_group");
		}
		else
		{
			AudioManager.Play("vo_game_gameover_end_group");
		}

		continueUi.gameObject.SetActive(true);
		continueUi.Init();
		
		//Store total coins instead of coins collected
		
		runnerGameModel.Currency = 0;
		
		missionManager.SetMissionProgress(MissionType.Distance, (int)runnerGameModel.Distance, MiniGameType.None, PropType.None);
		// The coins mission receives the running total, not this run's coins.
		missionManager.SetMissionProgress(MissionType.Coins, runnerGameModel.TotalCurrency, MiniGameType.None, PropType.None);

		// Saving comes before the high checks, which compare the freshly saved values against this
		// run's cached baselines.
		UpdateSaveData();

		if(runnerGameModel.cachedDistanceHiScore < saveData.distance)
		{
			Analytics.CustomEvent("highestDistance", new Dictionary<string, object>()
			{
			    { "distance", saveData.distance }
			});
		}
		
		if(runnerGameModel.cachedTotalCurrency < saveData.currency)
		{
			Analytics.CustomEvent("highestCoins", new Dictionary<string, object>()
			{
			    { "coins", saveData.currency }
			});
		}
	}
	
	void OnContinueConfirmed()
	{
		inGameUi.Show(true);

		// The cost is deducted and the cached total moves with it, so a later crash reports a new
		// coin high only for coins gained after paying.
		runnerGameModel.TotalCurrency -= runnerGameModel.continueCost;
		runnerGameModel.cachedTotalCurrency = runnerGameModel.TotalCurrency;

		saveData.numberOfContinues++;
		Analytics.CustomEvent("numberOfContinues", new Dictionary<string, object>()
		{
		    { "continues", saveData.numberOfContinues }
		});
		
		// The new balance and the incremented continue count are saved together.
		saveData.currency = runnerGameModel.TotalCurrency;
		saveData.Save();			
		
		// Stops the continue screen's voice line before the run resumes.
		AudioManager.Stop("vox");
		
		ContinueRun();
		continueUi.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Cancelling stops the voice line and abandons the run.
	/// </summary>
	void OnContinueCancelled()
	{
		AudioManager.Stop("vox");
		EndRun();
	}
	
	void UpdateSaveData()
	{
		missionManager.SaveMissionLevelData();
		
		// Distance is written only when it beats the high score cached at run start. With a cached
		// 500, a run of 620 saves 620, while a run of 450 leaves 500.
		if(runnerGameModel.Distance > runnerGameModel.cachedDistanceHiScore)
		{
			saveData.distance = runnerGameModel.Distance;
		}
		
		saveData.currency = runnerGameModel.TotalCurrency;
		saveData.propsCollectedCount += runnerGameModel.FilmPropCount;
		// Cleared once saved, so a continued run's next crash adds only the props found since.
		runnerGameModel.FilmPropCount = 0;
		saveData.Save();
	}
	
	private void LoadMiniGame(MiniGameType type)
	{
		MiniGameSceneLoader.LoadMiniGameScene(type, gameObject, null);
	}
	
	public void EnterMiniGame(MiniGameType type)
	{
		// The type is remembered so that ExitMiniGame can unload the matching scene and award its
		// stars.
		runnerGameModel.lastMiniGameType = type;
		
		if (ApplicationModel.MINI_GAME_LOAD_ADDITIVE)
		{
			LoadMiniGame(type);
		}
		else
		{
			SceneManager.LoadLevelWithLoadingScene(MiniGameSceneLoader.GetSceneNameByMiniGameType(type));
		}
	}
	
	public void ExitMiniGame()
	{
		// UnloadScene is repeated until it reports false, so every loaded instance of the
		// mini-game's scene is removed.
		bool success = UnityEngine.SceneManagement.SceneManager.UnloadScene(MiniGameSceneLoader.GetSceneNameByMiniGameType(runnerGameModel.lastMiniGameType));
		
		while(success)
		{
			success = UnityEngine.SceneManagement.SceneManager.UnloadScene(MiniGameSceneLoader.GetSceneNameByMiniGameType(runnerGameModel.lastMiniGameType));
		}

		// The camera snaps back to third person and the normal field of view before the outcome is
		// handled.
		cameraController.MoveToTransform(cameraController.thirdPersonTransform, 0f);
		cameraController.ResetFOV();

		if (runnerGameModel.lastMiniGameSuccess) // standard outcome
		{
			miniGamesSuccessful++;
			
			MiniGameType miniGameType = runnerGameModel.lastMiniGameType;
			int unlockedStarLevel = saveData.starLevels.GetUnlockedStarLevel(miniGameType);
			// The earned star level rises by one per success but never above the unlocked level.
			// With 2 unlocked, an earned level of 1 becomes 2, and an earned level of 2 stays at
			// 2.
			int newEarnedStarLevel = saveData.starLevels.GetEarnedStarLevel(miniGameType) + 1;
			
			if(newEarnedStarLevel <= unlockedStarLevel)
			{
				saveData.starLevels.SetEarnedStarLevel(miniGameType, newEarnedStarLevel);
			}

			// True only while cvLevel is still 0.
			bool secondCvReady = saveData.cvLevel == 0;
			int miniGameCurriculumLevel = saveData.GetMiniGameCurriculumLevel(miniGameType);

			// Once a minigame is completed for the first time it is unlocked at a 1 star level, and its CL becomes 1.
			if(secondCvReady && miniGameCurriculumLevel == 0)
			{
				saveData.SetMiniGameCurriculumLevel(miniGameType, 1);
				saveData.starLevels.SetUnlockedStarLevel(miniGameType, 1);
				
				// A first completion also clears this mini-game's attempted, completed, failed and
				// replayed counters.
				saveData.mgAttempted[(int)miniGameType] = 0;
				saveData.mgCompleted[(int)miniGameType] = 0;
				saveData.mgFailed[(int)miniGameType] = 0;
				saveData.mgReplayed[(int)miniGameType] = 0;
			}

			// The rating check runs only on the second success in this scene, after 2 seconds. It
			// needs at least 3 visits if the rating was never denied, or at least 5 after a
			// denial.
			if( !saveData.ratingCompleted && miniGamesSuccessful == 2 )
			{
				Utility.PerformAction( this, 2f, () =>
											{
												if( saveData.ratingVisitCount >= 3 && !saveData.firstRatingDenied )
												{
													ShowRatingPrompt();
												}	
												else if( saveData.ratingVisitCount >= 5 && saveData.firstRatingDenied )
												{
													ShowRatingPrompt();
												}
											});
			}
			
			// Success resumes the run with the reward flag, which turns the coin magnet on, then
			// counts mini-game mission progress and saves.
			ContinueRun( true );
			missionManager.IncreaseMissionProgress( MissionType.MiniGame, 1, miniGameType, PropType.None );
			ApplicationModel.SaveData.Save();
		}
		else // exit outcome
		{
			// Failing or exiting the mini-game abandons the run.
			EndRun();
		}
	}

	void TakeSocialScreenshot( Transform cameraLocation )
	{
		SocialScreenshotManager.TakeScreenshotAtTransform_Static( cameraLocation );
	}

	void ShowRatingPrompt()
	{
		NativeBridge.DisplayConfirmationDialogue( "Star Dash Studios", "Are you enjoying the app?",
												"Yes", "No",
												EnjoymentDialogueCallback );
	}

	void EnjoymentDialogueCallback( DialogueResult result )
	{
		// Yes leads to the rating dialogue; No records a denial and opens the support address.
		// After any result, a denied rating with 5 or more visits is marked complete, which stops
		// both visit counting and later prompts.
		if( result == DialogueResult.Positive )
		{
			NativeBridge.DisplayRatingDialogue( string.Empty, "Great! Leave a rating for Star Dash Studios.",
												"Rate it", "Later", "Cancel", 
												RatingCallback );
		}
		else if( result == DialogueResult.Negative )
		{
			saveData.firstRatingDenied = true;
			saveData.Save();

			Application.OpenURL(ApplicationModel.NN_SUPPORT_URL);
		}

		if( !saveData.ratingCompleted && saveData.firstRatingDenied && saveData.ratingVisitCount >= 5 )
		{
			saveData.ratingCompleted = true;
			saveData.Save();
		}
	}

	void RatingCallback( DialogueResult result )
	{
		// Rating now completes the rating flow. Later or Cancel counts as a denial, which raises
		// the visit threshold for the next prompt to 5.
		if( result == DialogueResult.Positive )
		{
			saveData.ratingCompleted = true;
			saveData.Save();
		}	
		else
		if( result == DialogueResult.Neutral || result == DialogueResult.Negative )
		{
			saveData.firstRatingDenied = true;
			saveData.Save();
		}
	}
	
	private void OnCurrencyChanged(int newCurrency)
	{
		// The coins mission follows the model's currency on every change.
		missionManager.SetMissionProgress(MissionType.Coins, newCurrency, MiniGameType.None, PropType.None);
	}

	public void OnPropCollected(PropType propType, FilmEffectType effectType)
	{
		runnerGameModel.FilmPropCount++;
		// The coin magnet stays on while the prop's film effect plays; OnFilmEffectStopped turns
		// it off.
		runnerCharacter.EnableCoinMagnet(true);
		
		filmEffectManager.StartEffect(effectType);
		
		// Prop missions advance only for the matching prop type.
		if(missionManager.HasMissionType(MissionType.Prop))
		{
			if(missionManager.GetMissionByType(MissionType.Prop).propType == propType)
			{
				missionManager.IncreaseMissionProgress(MissionType.Prop, 1, MiniGameType.None, propType);
			}
		}

		// Flagged at once, so a crash during the 0.5 second delay does not also take a crash
		// screenshot.
		didTakePropScreenshot = true;
		Utility.PerformAction(this, 0.5f, () => { TakeSocialScreenshot( runnerCharacter.propScreenshotTransform ); } );
	}

	private void OnFilmEffectStopped(FilmEffectType type)
	{
		runnerCharacter.EnableCoinMagnet(false);
	}
	
	/// <summary>
	/// Hides the speech bubble, restores the in-game UI and restarts the character before
	/// ExitMiniGame either continues the run or ends it.
	/// </summary>
	public void OnMiniGameExit()
	{
		speechBubble.Hide(true);
		
		inGameUi.gameObject.SetActive(true);
		runnerCharacter.StartRunning();
	
		ExitMiniGame();
	}
	
	private void OnRunnerCollisionImpact()
	{
		playerCrashed = true;
		
		inGameUi.Hide(true);

		// Coins are saved at impact, before the continue screen appears.
		saveData.currency = runnerGameModel.TotalCurrency;
		saveData.Save();

		cameraController.Shake(new Vector3(.25f, .25f, .25f), .5f);

		// The camera shakes now and moves to the crash view after crashCameraMoveDelay.
		Utility.PerformAction(this, crashCameraMoveDelay, () => { cameraController.MoveToTransform(cameraController.crashTransform, cameraController.crashMoveTime); } );

		if( !didTakePropScreenshot )
		{
			// A crash screenshot is taken 0.1 seconds later, but only if no prop screenshot was
			// taken.
			Utility.PerformAction(this, .1f, () => { TakeSocialScreenshot( runnerCharacter.crashScreenshotTransform ); } );
		}
		
		filmEffectManager.StopEffect();
		runnerCharacter.EnableCoinMagnet(false);
	}
	
	private void OnRunnerCollisionEnd()
	{
		// Pause is checked now and again when continueUiDelay ends, so the continue screen appears
		// only if the run is unpaused at both checks.
		if(!isPaused)
		{
			Utility.PerformAction(this, continueUiDelay, () =>
			{
				if(!isPaused)
				{
					SuspendRunPendingContinue();
				}
			});
		}
	}
	
	private void OnRunnerStumble()
	{
		cameraController.Shake(new Vector3(.1f, .1f, .1f), .25f);
	}
	
	private void OnSpeedChanged()
	{
		mainTrackController.SetDifficulty(runnerCharacter.TargetForwardSpeed);		
	}
	
	private void OnMissionLevelComplete(MissionLevel missionLevel)
	{
		runnerGameModel.missionLevelCompleted = missionManager.MissionLevel.IsComplete;
		// Every sixth completed mission level raises cvLevel. Progress resets to 0, cvLevel
		// increments, both pending flags are set, and each mini-game type is unlocked up to
		// cvLevel stars.
		saveData.cvLevelProgress++;

		if(saveData.cvLevelProgress >= 6)
		{
			saveData.cvLevelProgress = 0;

			MiniGameType[] miniGameTypes = Utility.GetEnumValues<MiniGameType>(MiniGameType.None);
			
			saveData.cvLevel++;
			saveData.isCvIncreasePending = true;
			saveData.isCurriculumLevelIncreasePending = true;

			for(int i = 0; i < miniGameTypes.Length; i++)
			{
				saveData.starLevels.SetUnlockedStarLevel(miniGameTypes[i], saveData.cvLevel);
			}
		}
		
		// Analytics reports the level as one-based.
		Analytics.CustomEvent("highestMissionLevelCompleted", new Dictionary<string, object>()
		{
			{ "missionLevel", missionLevel.levelIndex + 1 }
		});
	}
	
	private void OnNewMissionLevel(MissionLevel newMissionLevel)
	{
		missionManager.ResetAllMissionProgress(false);
			
		// A pending increase is used up at the next mission level. Curriculum levels rise and the
		// mini-game counters clear only when cvLevel is at least 2, so the increase to 1 just
		// clears the flag.
		if(saveData.isCurriculumLevelIncreasePending)
		{
			saveData.isCurriculumLevelIncreasePending = false;

			if(saveData.cvLevel >= 2)
			{
				saveData.IncreaseAllMiniGameCurriculumLevels();
				
				MiniGameType[] miniGameTypes = Utility.GetEnumValues<MiniGameType>(MiniGameType.None);
				
				for(int i = 0; i < miniGameTypes.Length; i++)
				{
					saveData.mgAttempted[(int)miniGameTypes[i]] = 0;
					saveData.mgCompleted[(int)miniGameTypes[i]] = 0;
					saveData.mgFailed[(int)miniGameTypes[i]] = 0;
					saveData.mgReplayed[(int)miniGameTypes[i]] = 0;
				}
			}
		}
	}

	public void OnMiniGameCollision(MiniGameTrigger miniGameTrigger)
	{
		//Audio - play crash audio
		switch(miniGameTrigger.miniGameType)
		{
			case(MiniGameType.Accountant):
				AudioManager.Play("vo_char-accounts");
				AudioManager.Play("sfx_crash-accounts");
				break;
			case(MiniGameType.ExplosivesExpert):
				AudioManager.Play("vo_char-explosives");
				AudioManager.Play("sfx_crash-explosives");
				break;
			case(MiniGameType.KeyGrip):
				AudioManager.Play("vo_char-keygrip");
				AudioManager.Play("sfx_crash-grip");
				break;
			case(MiniGameType.MakeUpArtist):
				AudioManager.Play("vo_char-makeup");
				AudioManager.Play("sfx_crash-makeup");
				break;
			case(MiniGameType.PropsDesigner):
				AudioManager.Play("vo_char-props");
				AudioManager.Play("sfx_crash-props");
				break;
			case (MiniGameType.StuntWoman) :
				AudioManager.Play("vo_char-stunts");
				AudioManager.Play("sfx_crash-stunt");
				break;
			default:
				break;
		}
		
		filmEffectManager.StopEffect();
		inGameUi.gameObject.SetActive(false);

		runnerCharacter.OnMiniGameCollision();
		
		runnerCharacter.EnableCoinMagnet(false);
		
		// Declared as null first so that the lambda can unsubscribe itself. The shake and the
		// trigger's collide animation therefore fire only on the first mid-point event.
		Action<string> animHandler = null;
        animHandler = (id) =>
        {
			cameraController.Shake(new Vector3(.25f, .25f, .25f), .5f);
			
			miniGameTrigger.GetComponentInChildren<Animator>().SetTrigger("collide");
			
			runnerCharacter.collideAnimMidPointEvent.AnimationRelayEvent -= animHandler;
        };
		
		runnerCharacter.collideAnimMidPointEvent.AnimationRelayEvent += animHandler;
		
		// Triggers without a camera transform keep the current camera position and field of view.
		if (miniGameTrigger.cameraTransform != null)
		{
			cameraController.MoveToTransform(miniGameTrigger.cameraTransform, miniGameCameraTransitionTime);
			cameraController.SetFOV(miniGameCameraFov);
		}
		
		// Entry waits for the camera move plus miniGameEnterDelay. A first meeting with a
		// character that has a speech bubble uses the first-time delay instead and also shows the
		// bubble.
		float enterDelay = miniGameCameraTransitionTime + miniGameEnterDelay;

		if (saveData.miniGameCharacterFirstTime[(int)miniGameTrigger.miniGameType] && miniGameTrigger.speechBubbleTransform != null)
		{
			// The first-time flag is cleared only in memory here; it is written out by a later
			// Save.
			saveData.miniGameCharacterFirstTime[(int)miniGameTrigger.miniGameType] = false;
			
			enterDelay = miniGameCameraTransitionTime + miniGameFirstTimeEnterDelay;
			
			Utility.PerformAction(this, characterSpeechBubbleDelay, () =>
			{
				// The anchor is projected through the main camera into screen space, then back
				// into the UI camera's world space, and moved one unit forward.
				Vector3 speechBubbleScreenPos = Camera.main.WorldToScreenPoint(miniGameTrigger.speechBubbleTransform.position);
				speechBubble.transform.position = uiCamera.ScreenToWorldPoint(speechBubbleScreenPos) + Vector3.forward;
				
				speechBubble.SetMiniGameType(miniGameTrigger.miniGameType);
				speechBubble.Show(false);
			});
		}
		
		//At this stage, the character will hit the prop and move into a minigame;
		Utility.PerformAction(this, enterDelay, () =>
		{
			EnterMiniGame(miniGameTrigger.miniGameType);
			// Music stops as the mini-game is entered.
			AudioManager.Stop("music");
		});
	}
	
	private void OnClipboardUIHide()
	{
		// Hiding the clipboard starts the first run after 0.5 seconds or resumes a paused run
		// through the countdown. After a crash it does nothing here, and OnClipboardUIHideComplete
		// opens the continue screen instead.
		AudioManager.Play("sfx_runner_ui_clipboard_down");
		
		if(!playerCrashed)
		{
			if(!runStarted)
			{
				Utility.PerformAction(this, 0.5f, () =>
				{
					inGameUi.Show(true);
					StartRun();
				});
			}
			else
			{
				OnPauseContinue();
			}
		}
	}
	
	private void OnClipboardUIHideComplete()
	{
		if(playerCrashed)
		{
			SuspendRunPendingContinue();
		}
	}

	public void OnPausePressed()
	{
		if(!playerCrashed)
		{
			isPaused = true;
			saveData.Save();
			
			runnerCharacter.StopRunning();
			runnerCharacter.animator.SetBool("end", true);
			cameraController.SwitchToFirstPerson(-1f);
			inGameUi.Hide(true);
			clipboardUi.Show(ClipboardUIView.ClipboardView.ToDo);
		}
	}

	public void OnPauseContinue()
	{
		cameraController.SwitchToThirdPerson(-1f);
		AnimationUtility.PlayAnimationUsingTriggerWithCallback(countdownAnim, "countdown", "PauseContinue1", OnPauseCountdownComplete, this, "Base Layer");
	}

	void OnPauseCountdownComplete()
	{
		// isPaused stays true until 0.15 seconds after the countdown, when the UI returns and the
		// character restarts.
		Utility.PerformAction(this, 0.15f, () => {
			isPaused = false;
			inGameUi.Show(true);
			runnerCharacter.StartRunning();
		});
	}
	
	void OnHomePressed()
	{
		SceneManager.LoadLevelWithLoadingScene( "TitleScene" );
	}

	void OnLightingEnabledChanged(bool enabled)
	{
		EnableLighting(enabled);
	}

	void OnChallengePressed()
	{
		Application.OpenURL(ApplicationModel.NN_CHALLENGE_URL);
	}

	void OnTermsPressed()
	{
		Application.OpenURL(ApplicationModel.NN_TERMS_URL);
	}
	
	public void OnShare()
	{
		shareView.Show();
	}
	
	public void OnShareViewShow()
	{
		continueUi.gameObject.SetActive(false);

		if( !DeviceBackButtonManager.IsRegistered( "share_screen" ) )
		{
			DeviceBackButtonManager.RegisterBackButtonAction( shareView.OnDeviceBackButtonPressed, "share_screen" );
		}
		// While the share view is open, the back button goes to the share view.
		DeviceBackButtonManager.DefaultBackActionKey = "share_screen";
	}
	
	public void OnShareViewHide()
	{
		// Hiding the share view returns to the continue screen only once a run has started.
		if( runStarted )
		{
			continueUi.gameObject.SetActive(true);
			DeviceBackButtonManager.DefaultBackActionKey = "continue_screen";
		}
	}
	
	void OnDeviceBackButtonPressed()
	{
		// Back closes the clipboard when its hide area is enabled, otherwise pauses a running,
		// unpaused run; in any other case it does nothing.
		if( clipboardUi.IsShowing && clipboardUi.clipboardHideTouchArea.enabled )
		{
			clipboardUi.OnClipboardHidePressed();
		}
		else if( !isPaused && runnerCharacter.IsRunning )
		{
			OnPausePressed();
		}
	}
}
