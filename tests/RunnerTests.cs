// The runner: load and reset, runs, lanes and swipes, the track, coins and the magnet, props and film
// effects, obstacles and crashes, continues, pause and lighting, on RunnerScene built from the game's classes.
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Scenes = UnityEngine.SceneManagement.SceneManager;

public class RunnerTests : GameTest
{
    static RunnerScene Load(MissionLevelCollection levels = null, System.Action<RunnerScene> setup = null)
    {
        // The default is one level with three missions: 50 coins, 500 distance and one Cowboy Hat.
        // The 0.1 s run lets the loaded scene wake and start before the instance is returned.
        RunnerScene.Register(levels ?? RunnerScene.Levels(new[] { new Mission { type = MissionType.Coins, value = 50 }, new Mission { type = MissionType.Distance, value = 500 }, new Mission { type = MissionType.Prop, value = 1, propType = PropType.CowboyHat } }), setup);
        Scenes.LoadScene("RunnerScene");
        Run(0.1f);
        return RunnerScene.Current;
    }

    static RunnerScene StartRun(int savedCoins = 0, MissionLevelCollection levels = null, System.Action<RunnerScene> setup = null)
    {
        // Setting the currency before loading makes it the saved total the run starts from.
        ApplicationModel.SaveData.currency = savedCoins;
        RunnerScene scene = Load(levels, setup);
        // Hiding the clipboard starts a countdown. After 0.6 s the runner is running, matching the
        // timing the next test checks.
        scene.clipboard.OnClipboardHidePressed();
        Run(0.6f);
        return scene;
    }

    static void Swipe(float dx, float dy)
    {
        // This is one moved touch per call, where positive dx swipes right and positive dy swipes
        // up, followed by a single 0.05 s step.
        Input.SetTouches(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(dx, dy), deltaTime = 0.05f });
        Engine.Step(0.05f);
    }

    static void RunTo(RunnerScene scene, float z)
    {
        // The loop steps in 0.05 s ticks until the runner reaches z, stops running, or uses up 400
        // steps (20 s), so a crash ends it early.
        for (int i = 0; i < 400 && scene.character.IsRunning && scene.character.transform.position.z < z; i++)
        {
            Engine.Step(0.05f);
        }
    }

    static int Progress(MissionType type)
    {
        return RunnerScene.Current.missions.MissionProgress[(int)type].progressValue;
    }

    static AudioSource Playing(string clip)
    {
        // The clip is found by name among every AudioSource that is playing. The result is null if
        // none plays it.
        return Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.isPlaying && s.clip != null && s.clip.name == clip);
    }

    [Fact]
    public void LoadingCountsAVisitStartsMissionsAppliesSettingsLoadsTheMiniGamesAndResets()
    {
        ApplicationModel.SaveData.isMusicMute = true;
        ApplicationModel.SaveData.isLightingEnabled = true;
        ApplicationModel.SaveData.currency = 40;
        // Additive loading keeps the mini-game scenes alongside the runner, so the accountant's
        // scene is loaded after the wait.
        ApplicationModel.MINI_GAME_LOAD_ADDITIVE = true;
        RunnerScene scene = Load();
        Run(0.5f);

        Assert.Empty(Engine.Exceptions);
        SaveData saved = SaveManager.Load<SaveData>();
        // Loading counts one visit and writes it to the save file.
        Assert.Equal(1, saved.ratingVisitCount);
        Assert.Equal(MissionType.Coins, saved.missionSaveData.missionLevel.missions[0].type);
        // The mute setting drives the music channel's volume to 0, and the lighting setting gives
        // the light hard shadows and hides the projector.
        Assert.Equal(0f, AudioManager.GetChannelCategory("music").Volume);
        Assert.Equal(LightShadows.Hard, scene.light.shadows);
        Assert.False(scene.shadowProjector.activeSelf);
        Assert.True(DeviceBackButtonManager.IsRegistered("clipboard_summon_dismiss"));
        Assert.True(Scenes.GetSceneByName("MiniGame_AccountantScene").isLoaded);

        // Before the run, the session total is the saved 40, the camera is in first person at z 0
        // and the clipboard is up.
        Assert.Equal(40, ApplicationModel.RunnerGameModel.TotalCurrency);
        Assert.True(scene.cameraRig.IsFirstPerson);
        Assert.Equal(0f, scene.character.transform.position.z);
        Assert.True(scene.clipboard.IsShowing);
        Assert.False(scene.hud.distanceDisplay.activeSelf);
        Assert.False(scene.continueView.gameObject.activeSelf);
        Assert.False(scene.shareView.gameObject.activeSelf);
        Assert.NotNull(Playing("mux_runner"));
    }

    [Fact]
    public void HidingTheClipboardStartsARunThatSpeedsUpAndCountsDistance()
    {
        RunnerScene scene = Load();
        scene.clipboard.OnClipboardHidePressed();
        // 0.4 s after hiding the clipboard, the run has not begun. By 0.6 s it has, and the save
        // counts one run.
        Run(0.4f);
        Assert.False(scene.character.IsRunning);
        Run(0.2f);
        Assert.True(scene.character.IsRunning);
        Assert.Equal(1, SaveManager.Load<SaveData>().numberOfRuns);
        Run(1.5f);
        Assert.False(scene.cameraRig.IsFirstPerson);
        // On the first tier at speed 10, about 1.5 s of running puts the runner near z 15.
        // Distance progress and the HUD both show the whole metres, and the three middle-lane
        // coins are already collected.
        Assert.Equal(10f, scene.character.Velocity.z);
        float z = scene.character.transform.position.z;
        Assert.InRange(z, 14f, 16f);
        Assert.Equal(z - 6f, Camera.main.transform.position.z, 1);
        Assert.Equal((int)z, Progress(MissionType.Distance));
        Assert.Equal((int)z + " m", scene.hud.distanceText.text);
        Assert.Equal("3", scene.hud.coinsCurrentText.text);
        Assert.NotEqual(Vector4.zero, scene.curves.curvedMaterials[0].GetVector("_QOffset"));
        Run(3.5f);
        // About 5 s into the run the target moves to the 15 tier. The velocity follows a second
        // later, and 20 arrives after the next 5 s.
        Assert.Equal(15f, scene.character.TargetForwardSpeed);
        Run(1f);
        Assert.Equal(15f, scene.character.Velocity.z);
        Run(5.5f);
        Assert.Equal(20f, scene.character.Velocity.z);
    }

    [Fact]
    public void SwipesChangeLaneWithinTheLanesJumpDuckAndFastFall()
    {
        RunnerScene scene = StartRun();
        Swipe(-100f, 0f);
        Run(0.3f);
        // Lanes lie at x -2, 0 and 2. A second left swipe from -2 leaves the runner there.
        Assert.Equal(-2f, scene.character.transform.position.x);
        Swipe(-100f, 0f);
        Run(0.3f);
        Assert.Equal(-2f, scene.character.transform.position.x);
        Swipe(100f, 0f);
        Run(0.3f);
        Assert.Equal(0f, scene.character.transform.position.x);

        // A duck ended by a jump: its timer must not end the duck the fast fall lands in.
        Swipe(0f, -100f);
        Swipe(0f, 100f);
        Run(0.2f);
        // The jump lifts the runner above y 1. The swipe down that follows pulls it back to the
        // floor at 0.1 within 0.2 s.
        Assert.True(scene.character.transform.position.y > 1f);
        Swipe(0f, -100f);
        Run(0.2f);
        Assert.Equal(0.1f, scene.character.transform.position.y, 3);
        BoxCollider body = scene.character.GetComponent<BoxCollider>();
        // The fast fall lands in a duck with the body halved to 1. It is still ducked 0.9 s later
        // and standing again by 1.2 s, and a fresh swipe down ducks at once.
        Assert.Equal(1f, body.size.y);
        Run(0.7f);
        Assert.Equal(1f, body.size.y);
        Run(0.3f);
        Assert.Equal(2f, body.size.y);
        Swipe(0f, -100f);
        Assert.Equal(1f, body.size.y);
    }

    [Fact]
    public void AJumpLandsOnAFloorAtHeightZero()
    {
        RunnerScene scene = StartRun();
        foreach (Segment segment in scene.track.GetComponentsInChildren<Segment>(true))
        {
            // With center -0.5 and height 1, every floor's top is exactly y 0 instead of 0.1, and
            // the jump must still end.
            segment.floorTransform.localPosition = new Vector3(0f, -0.5f, 15f);
        }
        Run(0.2f);
        Swipe(0f, 100f);
        Run(2f);
        Assert.False(scene.character.isJumping);
    }

    [Fact]
    public void CoinsCountAndSoundTheMagnetPullsThemAndItsTriggerTurnsItOff()
    {
        RunnerScene scene = StartRun(10);
        scene.character.EnableCoinMagnet(true);
        // With the magnet on, running to z 20 in the middle lane takes the three coins at z 8 to
        // 12, so the total is 10 + 3 = 13.
        RunTo(scene, 20f);
        Assert.Equal(3, ApplicationModel.RunnerGameModel.Currency);
        Assert.Equal(13, ApplicationModel.RunnerGameModel.TotalCurrency);
        Assert.Equal(3, Progress(MissionType.Coins));
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.GetComponent<CollectableAudioSource>());
        RunTo(scene, 24f);
        // By z 24 the magnet has pulled in the two right-lane coins at z 22 and 23 from the middle
        // lane, making 5 in all.
        Assert.Equal(5, ApplicationModel.RunnerGameModel.Currency);
        Collider magnet = scene.character.coinMagnet.GetComponent<Collider>();
        Assert.True(magnet.enabled);
        Swipe(100f, 0f);
        // Moving to the right lane takes the runner through the magnet-off trigger at z 28, which
        // disables the magnet's collider.
        RunTo(scene, 29f);
        Assert.False(magnet.enabled);
    }

    [Fact]
    public void APropCountsTurnsTheMagnetOnTakesAScreenshotAndPlaysItsFilmEffectUntilItEnds()
    {
        RunnerScene scene = StartRun();
        // The start segment holds the single prop, at z 15 in the left lane. Its type is picked
        // when it spawns, so the mission progress expected below depends on it.
        PropCollectable prop = scene.track.GetComponentsInChildren<PropCollectable>().Single();
        Swipe(-100f, 0f);
        RunTo(scene, 16f);
        Assert.False(prop.gameObject.activeSelf);
        Assert.Equal(1, ApplicationModel.RunnerGameModel.FilmPropCount);
        Assert.Equal(prop.type == PropType.CowboyHat ? 1 : 0, Progress(MissionType.Prop));
        AmplifyColorEffect amplify = Camera.main.GetComponent<AmplifyColorEffect>();
        Run(0.6f);
        var shot = Assert.Single(Engine.Renders);
        // 0.6 s after the pickup, one render has been taken from the character's prop screenshot
        // transform, and the prop's film effect is fully blended in.
        Assert.Equal(scene.character.propScreenshotTransform.position.x, shot.position.x, 3);
        Assert.True(amplify.enabled);
        Assert.Equal("lut_" + prop.effectType, amplify.LutTexture.name);
        Assert.Equal(1f, amplify.BlendAmount);
        Assert.True(scene.character.coinMagnet.GetComponent<Collider>().enabled);
        // 1.6 s later the effect has ended and switched off, and the magnet the prop turned on is
        // off again as well.
        Run(1.6f);
        Assert.False(amplify.enabled);
        Assert.False(scene.character.coinMagnet.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void AFilmEffectStartedWhileOneRunsWaitsUntilTheFirstStops()
    {
        RunnerScene scene = StartRun();
        AmplifyColorEffect amplify = Camera.main.GetComponent<AmplifyColorEffect>();
        scene.controller.OnPropCollected(PropType.CowboyHat, FilmEffectType.Western);
        Run(0.6f);
        // The second effect starts while Western is still showing. At 0.9 s Western is fading out,
        // and the BMovie LUT appears only once Western has stopped.
        scene.controller.OnPropCollected(PropType.RayGun, FilmEffectType.BMovie);
        Run(0.3f);
        Assert.Equal("lut_Western", amplify.LutTexture.name);
        Assert.True(amplify.BlendAmount < 1f);
        Run(0.5f);
        Assert.Equal("lut_BMovie", amplify.LutTexture.name);
    }

    [Fact]
    public void JumpsOverAndDucksUnderObstaclesCount()
    {
        RunnerScene scene = StartRun();
        Swipe(100f, 0f);
        // In the right lane, the low obstacle of the easy segment at z 30 sits at z 45. Jumping at
        // z 41 carries the runner through its jump trigger.
        RunTo(scene, 41f);
        Swipe(0f, 100f);
        RunTo(scene, 50f);
        Assert.Equal(1, Progress(MissionType.JumpOverObstacle));
        Swipe(-100f, 0f);
        Run(0.3f);
        // Two left swipes go from the right lane to the left lane. The duck at z 70 passes under
        // the high obstacle of the easy segment at z 60, at z 75.
        Swipe(-100f, 0f);
        RunTo(scene, 70f);
        Swipe(0f, -100f);
        RunTo(scene, 80f);
        Assert.Equal(1, Progress(MissionType.DuckUnderObstacle));
        Assert.True(scene.character.IsRunning);
    }

    static RunnerScene Crash(RunnerScene scene)
    {
        // The runner moves to the right lane at once and runs without jumping into the low
        // obstacle at z 45, missing the middle-lane coins but taking the two at z 22 and 23.
        Swipe(100f, 0f);
        RunTo(scene, 100f);
        return scene;
    }

    [Fact]
    public void ACrashSavesTheCoinsMovesTheCameraAndOffersAContinue()
    {
        RunnerScene scene = Crash(StartRun(100));
        Assert.False(scene.character.IsRunning);
        Assert.Equal(44.5f, scene.character.transform.position.z, 1);
        // The crash saves 100 + 2 coins = 102. The continue view appears only after the camera's
        // crash move, within 1.2 s, at a first cost of 250.
        Assert.Equal(102, SaveManager.Load<SaveData>().currency);
        Assert.False(scene.continueView.gameObject.activeSelf);
        Run(1.2f);
        Assert.Same(scene.cameraRig.crashTransform, Camera.main.transform.parent);
        Assert.True(scene.continueView.gameObject.activeSelf);
        Assert.Equal(250, ApplicationModel.RunnerGameModel.continueCost);
        Assert.NotNull(Playing("vo_game_gameover_end_group"));
    }

    [Fact]
    public void HittingAnObstacleMidLaneChangeIntoAFreeLaneOnlyStumblesAndGetsBackToTheTierSpeed()
    {
        RunnerScene scene = StartRun(0, null, s => s.character.forwardSpeedIncreaseTimes = new[] { 20f, 20f });
        Swipe(100f, 0f);
        // The speed tiers are pushed out to 20 s so the tier stays 10. A left swipe at z 43 runs
        // into the right-lane obstacle during the change toward the free middle lane.
        RunTo(scene, 43f);
        Swipe(-100f, 0f);
        Run(0.5f);
        // The stumble first drops the speed below 10. The runner then finishes the change into the
        // middle lane and keeps running without a continue, and the speed returns to 10.
        Assert.True(scene.character.Velocity.z < 10f);
        Run(1.5f);
        Assert.True(scene.character.IsRunning);
        Assert.Equal(0f, scene.character.transform.position.x);
        Assert.False(scene.continueView.gameObject.activeSelf);
        Run(0.5f);
        Assert.Equal(10f, scene.character.Velocity.z);
    }

    [Fact]
    public void AMidAirCrashIsOneImpactTakingOneScreenshot()
    {
        RunnerScene scene = StartRun();
        RunTo(scene, 20f);
        // The runner takes the middle coins, moves to the left lane and jumps at z 40 into the
        // high obstacle at z 45. The mid-air hit counts as one impact with a single render.
        Swipe(-100f, 0f);
        RunTo(scene, 40f);
        Swipe(0f, 100f);
        RunTo(scene, 100f);
        Run(0.5f);
        Assert.False(scene.character.IsRunning);
        Assert.Single(Engine.Renders);
    }

    [Fact]
    public void AContinueCostsMoreEachTimeAndDecliningEndsTheRunAndReArmsTheTrack()
    {
        RunnerScene scene = Crash(StartRun(600));
        Run(1.2f);
        Assert.True(scene.continueView.continueButtonCollider.enabled);
        scene.continueView.OnContinueConfirm();
        // 600 + 2 coins - 250 for the first continue = 352, saved at once. The runner resumes from
        // the crash point, z 44.5.
        Assert.Equal(352, ApplicationModel.RunnerGameModel.TotalCurrency);
        SaveData saved = SaveManager.Load<SaveData>();
        Assert.Equal(352, saved.currency);
        Assert.Equal(1, saved.numberOfContinues);
        Assert.False(scene.continueView.gameObject.activeSelf);
        Assert.True(scene.character.IsRunning);
        Assert.Equal(44.5f, scene.character.transform.position.z, 1);

        RunTo(scene, 200f);
        Run(1.2f);
        // The second continue costs 500, more than the 352 held, so confirming it does nothing and
        // the runner stays stopped.
        Assert.Equal(500, ApplicationModel.RunnerGameModel.continueCost);
        scene.continueView.OnContinueConfirm();
        Assert.Equal(352, ApplicationModel.RunnerGameModel.TotalCurrency);
        Assert.False(scene.character.IsRunning);

        // Declining resets the run. The runner returns to z 0 with the clipboard up, the continue
        // count goes back to 0, and the start segment's five coins and magnet-off trigger are
        // re-armed.
        scene.continueView.OnContinueCancel();
        Run(0.1f);
        Assert.True(scene.clipboard.IsShowing);
        Assert.Equal(0f, scene.character.transform.position.z);
        Assert.Equal(0, ApplicationModel.RunnerGameModel.continueCount);
        Assert.Equal(5, scene.track.GetComponentsInChildren<ScoreCollectable>().Length);
        Assert.True(scene.track.GetComponentInChildren<CoinMagnetDisableTrigger>().IsEnabled);
    }

    [Fact]
    public void PropsAreSavedOnceWhenAContinuedRunCrashesAgain()
    {
        RunnerScene scene = StartRun(600);
        // The prop collected before the first crash is saved then. The continued run's second
        // crash must not add it again.
        scene.controller.OnPropCollected(PropType.CowboyHat, FilmEffectType.Western);
        Crash(scene);
        Run(1.2f);
        Assert.Equal(1, SaveManager.Load<SaveData>().propsCollectedCount);
        scene.continueView.OnContinueConfirm();
        RunTo(scene, 200f);
        Run(1.2f);
        Assert.Equal(1, SaveManager.Load<SaveData>().propsCollectedCount);
    }

    [Fact]
    public void ATrackedRotationTurnsThePivotOffsetByItsAngle()
    {
        Transform target = new GameObject("Target").transform, pivot = new GameObject("Pivot").transform;
        target.position = new Vector3(5f, 0f, 0f);
        target.rotation = Quaternion.Euler(0f, 0f, 90f);
        // The pivot's offset (1, 0, 0) turned 90 degrees about z becomes (0, 1, 0). The tracker
        // ends at the target minus that offset, which is (5, -1).
        pivot.position = Vector3.right;
        TrackActiveTransform tracker = new GameObject("Tracker").AddComponent<TrackActiveTransform>();
        tracker.targetTransforms = new[] { target };
        tracker.trackRotationPivotTransform = pivot;
        Engine.Step(0.05f);
        Assert.Equal(5f, tracker.transform.position.x, 3);
        Assert.Equal(-1f, tracker.transform.position.y, 3);
    }

    [Fact]
    public void TheBackButtonPausesTheRunAndHidingTheClipboardCountsDownAndResumes()
    {
        RunnerScene scene = StartRun();
        Run(1f);
        // Escape pauses the run and shows the clipboard. Position and camera then stay unchanged
        // while paused.
        Input.PressKey(KeyCode.Escape);
        Run(0.1f);
        Assert.False(scene.character.IsRunning);
        Assert.True(scene.clipboard.IsShowing);
        float z = scene.character.transform.position.z;
        Run(1f);
        Assert.Equal(z, scene.character.transform.position.z);
        Assert.True(scene.cameraRig.IsFirstPerson);
        scene.clipboard.OnClipboardHidePressed();
        // Hiding the clipboard again counts down before resuming: the runner is still stopped at
        // 0.5 s and running again by 1.5 s, back in third person.
        Run(0.5f);
        Assert.False(scene.character.IsRunning);
        Run(1f);
        Assert.True(scene.character.IsRunning);
        Assert.False(scene.cameraRig.IsFirstPerson);
    }

    [Fact]
    public void AfterHomeAndGoTheBackKeyStillPausesTheRunAndStepsTheContinueScreen()
    {
        // A saved hasViewedIntro goes past the intro. The trip from title to runner, home and back
        // to runner again must leave the back key working in the new runner scene.
        ApplicationModel.SaveData.hasViewedIntro = true;
        ApplicationModel.SaveData.Save();
        StartScenes.Register();
        RunnerScene.Register();
        Scenes.LoadScene("InitScene");
        Run(0.2f);
        Object.FindObjectOfType<TitleSceneController>().OnGoPressed();
        Run(1f);
        RunnerScene.Current.clipboard.settingsView.OnHomeButtonPressed();
        Run(1f);
        Object.FindObjectOfType<TitleSceneController>().OnGoPressed();
        Run(1f);
        RunnerScene scene = RunnerScene.Current;
        scene.clipboard.OnClipboardHidePressed();
        Run(1.6f);
        Input.PressKey(KeyCode.Escape);
        Run(0.1f);
        Assert.False(scene.character.IsRunning);
        Assert.True(scene.clipboard.IsShowing);
        scene.clipboard.OnClipboardHidePressed();
        Run(1.5f);
        Crash(scene);
        Run(1.2f);
        // After the second visit's crash, Escape on the continue screen moves it on to its coins
        // view without any exception.
        Input.PressKey(KeyCode.Escape);
        Run(0.1f);
        Assert.True(scene.continueView.coinsView.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OnAFreshSaveTheCvTabTypesInTheFirstPage()
    {
        RunnerScene scene = Load();
        // On a fresh save, the CV tab shows page 0 with the first entry's job title after 1.5 s.
        scene.clipboard.OnCvSelected();
        Run(1.5f);
        CvPage page = scene.clipboard.cvView.cvPages[0];
        Assert.True(page.gameObject.activeSelf);
        Assert.Equal(Resources.Load<CvViewLevelDataCollection>("CvViewLevelDataCollection").cvViewLevelData[0].jobTitle, page.jobTitleText.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheLightingSettingSwapsHardShadowsForTheShadowProjector()
    {
        RunnerScene scene = Load();
        // On a fresh save, lighting is off: no shadows on the light, and the shadow projector
        // shown. The setting toggles both and is saved at once.
        Assert.Equal(LightShadows.None, scene.light.shadows);
        Assert.True(scene.shadowProjector.activeSelf);
        scene.clipboard.settingsView.OnLightingPressed();
        Assert.Equal(LightShadows.Hard, scene.light.shadows);
        Assert.False(scene.shadowProjector.activeSelf);
        Assert.True(SaveManager.Load<SaveData>().isLightingEnabled);
    }

    [Fact]
    public void TheTrackSpawnsAheadRecyclesBehindHardensWithSpeedAndFavoursTheMissionsProp()
    {
        RunnerScene scene = StartRun();
        // Each segment is written as its name without "(Clone)" plus its rounded z, ordered by z.
        System.Func<string> segments = () => string.Join(",", scene.track.GetComponentsInChildren<AbstractSegment>()
            .OrderBy(s => s.transform.position.z).Select(s => s.name.Replace("(Clone)", "") + Mathf.Round(s.transform.position.z)));
        Assert.Equal("Start0,Easy30,Easy60", segments());
        PropSpawner spawner = scene.track.GetComponentInChildren<PropSpawner>(true);
        int hats = 0;
        // CowboyHat is the level's prop mission. Over 200 respawns it must be chosen between 100
        // and 140 times.
        for (int i = 0; i < 200; i++)
        {
            spawner.OnSpawned();
            hats += scene.track.GetComponentsInChildren<PropCollectable>().Single().type == PropType.CowboyHat ? 1 : 0;
        }
        Assert.InRange(hats, 100, 140);
        RunTo(scene, 90f);
        // At z 90, Start0 and Easy30 have been recycled behind the runner. The target speed has
        // reached 15, so Hard segments follow, and the mini-game segment comes sixth, at z 150.
        Assert.Matches("^Easy60,Easy90,Hard120,MiniGame[A-Za-z]+150,Hard180$", segments());
        MiniGameTrigger crewMember = scene.track.GetComponentInChildren<MiniGameTrigger>();
        // The crew member can be triggered, but its arrow stays hidden because the level holds no
        // mini-game mission.
        Assert.True(crewMember.IsEnabled);
        Assert.False(crewMember.arrowAnimator.gameObject.activeSelf);
    }

    static string Segments(RunnerScene scene)
    {
        return string.Join(",", scene.track.GetComponentsInChildren<AbstractSegment>().OrderBy(s => s.transform.position.z)
            .Select(s => s.name.Replace("(Clone)", "") + Mathf.Round(s.transform.position.z)));
    }

    [Fact]
    public void WithEveryPoolOfTheTierInUseTheTrackWaitsForARecycledSegment()
    {
        // With one copy of each segment, the second Easy has no free copy, so the track holds only
        // Start0 and Easy30 at first. By z 150 only Hard120 is left, and the runner keeps running.
        RunnerScene scene = StartRun(0, null, s => s.track.poolSize = 1);
        Assert.Equal("Start0,Easy30", Segments(scene));
        RunTo(scene, 150f);
        Assert.Equal("Hard120", Segments(scene));
        Assert.True(scene.character.IsRunning);
    }

    [Fact]
    public void AMiniGameDueWhileEveryMiniGameSegmentIsOnTheTrackIsSkippedInsteadOfFreezing()
    {
        RunnerScene scene = StartRun(0, null, s =>
        {
            // A mini-game is due after every segment, with KeyGrip the only mini-game segment.
            // While that one copy is on the track, the next due mini-game is skipped and Easy
            // segments fill in.
            s.track.nextMiniGameRangeMin = s.track.nextMiniGameRangeMax = 1;
            s.track.miniGameSegmentPrefabs = s.track.miniGameSegmentPrefabs.Take(1).ToArray();
        });
        RunTo(scene, 30f);
        Assert.Equal("Start0,MiniGameKeyGrip30,Easy60,Easy90", Segments(scene));
    }

    [Fact]
    public void WithoutAContinueSegmentAContinuedRunsTrackStartsWhereTheContinueAsks()
    {
        // With no continue segment, the continued run's track starts with an Easy segment at the
        // third-person camera position's rounded z.
        RunnerScene scene = Crash(StartRun(600, null, s => s.track.continueSegmentPrefab = null));
        Run(1.2f);
        scene.continueView.OnContinueConfirm();
        Assert.StartsWith("Easy" + Mathf.Round(scene.cameraRig.thirdPersonTransform.position.z) + ",", Segments(scene));
    }

    [Fact]
    public void TheCrewMembersArrowShowsForAnUnfinishedMiniGameMissionOfItsTypeOnly()
    {
        // The only mission is a StuntWoman mini-game. By z 90 the StuntWoman crew member is the
        // one active, with its arrow showing.
        RunnerScene scene = StartRun(0, RunnerScene.Levels(new[] { new Mission { type = MissionType.MiniGame, value = 1, miniGameType = MiniGameType.StuntWoman } }));
        RunTo(scene, 90f);
        MiniGameTrigger[] crew = scene.track.GetComponentsInChildren<MiniGameTrigger>(true);
        Assert.Equal(MiniGameType.StuntWoman, crew.Single(t => t.gameObject.activeInHierarchy).miniGameType);
        Assert.True(crew.Single(t => t.miniGameType == MiniGameType.StuntWoman).arrowAnimator.gameObject.activeSelf);
        MiniGameTrigger keyGrip = crew.Single(t => t.miniGameType == MiniGameType.KeyGrip);
        // Spawning KeyGrip's segment again leaves its arrow hidden, because no unfinished KeyGrip
        // mission exists.
        keyGrip.transform.parent.GetComponent<Segment>().OnSegmentSpawned();
        Assert.False(keyGrip.arrowAnimator.gameObject.activeSelf);
    }
}
