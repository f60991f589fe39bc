// The mini-game round trip through the explosives expert's rocket game: enter from the runner, go, success,
// failure with the hint offer and the help screen, retry; and BuyEventTimedUIView.
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Scenes = UnityEngine.SceneManagement.SceneManager;

public class MiniGameTests : GameTest
{
    /// <summary>
    /// Name compared with the active scene to tell whether the rocket game is showing.
    /// </summary>
    const string Scene = "MiniGame_ExplosivesExpertScene";

    internal static RunnerScene StartRun()
    {
        // Additive loading keeps the runner scene loaded beneath the mini-game, which the
        // return-to-run assertions need.
        ApplicationModel.MINI_GAME_LOAD_ADDITIVE = true;
        // One level whose only mission is a single explosives expert game, so a success shows as
        // progress 1 on that mission.
        RunnerScene.Register(RunnerScene.Levels(new[] { new Mission { type = MissionType.MiniGame, value = 1, miniGameType = MiniGameType.ExplosivesExpert } }));
        ExplosivesExpertScene.Register();
        Scenes.LoadScene("RunnerScene");
        Run(0.5f);
        // Dismisses the clipboard the run opens with, then runs 0.6 s more so the run is under way
        // before callers act.
        RunnerScene.Current.clipboard.OnClipboardHidePressed();
        Run(0.6f);
        return RunnerScene.Current;
    }

    internal static ExplosivesExpertScene Enter()
    {
        // Enters directly instead of running into the crew member; 0.2 s lets the scene load and
        // set Current.
        RunnerScene.Current.controller.EnterMiniGame(MiniGameType.ExplosivesExpert);
        Run(0.2f);
        return ExplosivesExpertScene.Current;
    }

    static Vector2 Screen(Vector3 world)
    {
        // Touches use screen coordinates, so world points go through the mini-game's camera.
        return ExplosivesExpertScene.Current.camera.WorldToScreenPoint(world);
    }

    /// <summary>Touches the rocket, drags the finger round its pivot to the angle (0 right, 90 up) and lets go.</summary>
    static void Drag(float angle)
    {
        Rocket rocket = ExplosivesExpertScene.Current.rocket;
        Vector2 pivot = Screen(rocket.transform.position);
        // Picks a point 200 pixels from the pivot in the angle's direction: 90 gives pivot + (0,
        // 200), and 0 gives pivot + (200, 0).
        Vector2 to = pivot + new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)) * 200f;
        // The touch starts one unit along the rocket's local up, so it lands on the rocket
        // whatever its current turn.
        Input.SetTouches(new Touch { phase = TouchPhase.Began, position = Screen(rocket.transform.TransformPoint(new Vector3(0f, 1f, 0f))) });
        // Each phase gets its own frame, so the game sees Began, Moved and Ended as separate
        // touches.
        Engine.Step(0.05f);
        Input.SetTouches(new Touch { phase = TouchPhase.Moved, position = to });
        Engine.Step(0.05f);
        Input.SetTouches(new Touch { phase = TouchPhase.Ended, position = to });
        Engine.Step(0.05f);
    }

    /// <summary>Turns the rocket to the angle and presses Go; the countdown, launch, payoff and end timer take 8.5 s.</summary>
    internal static void Go(float angle, float seconds)
    {
        Drag(angle);
        ExplosivesExpertScene.Current.game.OnGoButtonPressed();
        // Callers pick seconds either to stop partway and check a stage, or to cover the whole
        // sequence with 9.
        Run(seconds);
    }

    static AudioSource Playing(string clip)
    {
        // The null check skips sources that have no clip assigned.
        return Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.isPlaying && s.clip != null && s.clip.name == clip);
    }

    [Fact]
    public void RunningIntoTheCrewMemberEntersTheRocketGame()
    {
        RunnerScene runner = StartRun();
        // Allows up to 400 frames of 0.05 s, 20 s of running, for the run to reach the crew
        // member.
        for (int i = 0; i < 400 && Scenes.GetActiveScene().name != Scene; i++)
        {
            Engine.Step(0.05f);
        }
        Assert.Equal(Scene, Scenes.GetActiveScene().name);
        ExplosivesExpertMiniGameController game = ExplosivesExpertScene.Current.game;
        Assert.Equal(MiniGameType.ExplosivesExpert, ApplicationModel.RunnerGameModel.lastMiniGameType);
        Assert.False(runner.controller.gameObject.activeSelf);
        Assert.True(game.gameObject.activeInHierarchy);
        Assert.Equal("Boom!", runner.controller.speechBubble.speechText.text);
        Assert.Equal("Rotate the rocket to 50° and launch.", game.characterInstructionUi.speechBubbleText.text);
        // Before any drag the go button is empty and its collider is off.
        Assert.False(game.goButton.IsFull);
        Assert.False(game.goButton.GetComponent<Collider2D>().enabled);
        Assert.Equal("mini_game_ExplosivesExpert", DeviceBackButtonManager.DefaultBackActionKey);
        Assert.Equal(1, ApplicationModel.SaveData.mgAttempted[(int)MiniGameType.ExplosivesExpert]);
        Assert.NotNull(Playing("mux_minigame"));
        Run(1f);
        Assert.True(game.characterInstructionUi.speechBubbleDisplay.activeSelf);

        // Any drag fills the go button and enables its collider; a second later the instruction
        // bubble has closed.
        Drag(120f);
        Assert.True(game.goButton.IsFull);
        Assert.True(game.goButton.GetComponent<Collider2D>().enabled);
        Run(1f);
        Assert.False(game.characterInstructionUi.speechBubbleDisplay.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DraggingTheRocketTurnsItAboutItsPivotWithinItsRangeAndLightsTheNearestScalePoint()
    {
        StartRun();
        ExplosivesExpertScene scene = Enter();
        Transform protractor = scene.game.protractorDisplayRoot;
        // Thirteen points at 15° steps cover 0 to 180, so index 9 is 135°. Every third index is a
        // major mark: 0, 45, 90, 135 and 180.
        Assert.Equal(13, protractor.childCount);
        Assert.Equal("135°", protractor.GetChild(9).GetComponentInChildren<TextMesh>().text);
        Assert.Equal(135f, protractor.GetChild(9).localEulerAngles.z, 2);
        Assert.Equal(new[] { 0, 3, 6, 9, 12 }, Enumerable.Range(0, 13).Where(i => protractor.GetChild(i).name.StartsWith("Major")));
        bool[] Lit() => Enumerable.Range(0, 13).Select(i => protractor.GetChild(i).GetComponent<ScalePoint>().highlightDisplay.activeSelf).ToArray();
        // At the start only index 6 (90°) is lit, which matches the rocket's starting angle of 90.
        Assert.Equal(Enumerable.Range(0, 13).Select(i => i == 6), Lit());

        Drag(122f);
        Assert.Equal(122f, scene.rocket.Angle, 1);
        // The rocket's z rotation is its angle minus 90, so 122 gives 32 and angle 90 is upright.
        Assert.Equal(32f, scene.rocket.transform.localEulerAngles.z, 1);
        Assert.Equal(scene.rocket.transform.parent.position, new Vector3(0f, -3f, 0f));
        // At 122 no point is lit, while 121 lights index 8 (120°). The nearest point lights only
        // when the angle is close enough to it.
        Assert.True(Lit().All(lit => !lit));
        Drag(121f);
        Assert.Equal(Enumerable.Range(0, 13).Select(i => i == 8), Lit());
        // Angles past the ends clamp: 200 stops at 180 and -20 at 0.
        Drag(200f);
        Assert.Equal(180f, scene.rocket.Angle, 1);
        Drag(-20f);
        Assert.Equal(0f, scene.rocket.Angle, 1);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheLevelSetsTheTargetFloorsItToTheFactorAddsNWithin180AndPhrasesItLeftOrRightFromLevelFive()
    {
        // Equal min and max angles fix each level's target, so the instruction text is
        // predictable.
        ExplosivesExpertScene.Register(
            new ExplosivesExpertCurriculumLevel { minAngle = 50, maxAngle = 50, targetPlusN = 5, maxRocketAngle = 180 },
            new ExplosivesExpertCurriculumLevel { minAngle = 180, maxAngle = 180, targetPlusN = 5, maxRocketAngle = 180 });
        ApplicationModel.MINI_GAME_LOAD_ADDITIVE = true;
        ApplicationModel.RunnerGameModel.lastMiniGameType = MiniGameType.ExplosivesExpert;
        // The anchored patterns must match the whole text; index 4 expects the left-or-right
        // phrasing with a number of degrees.
        foreach (var level in new[] { (0, "^Rotate the rocket to 50° and launch.$"), (1, "^Rotate the rocket to 180° and launch.$"), (4, "^Fire the rocket to the (left|right), at an angle of [0-9]+° to the ground.$") })
        {
            ApplicationModel.SaveData.SetMiniGameCurriculumLevel(MiniGameType.ExplosivesExpert, level.Item1);
            // Loads the game through MiniGameSceneLoader, with no runner, after the save's
            // curriculum level has been set.
            MiniGameSceneLoader.LoadMiniGameScene(MiniGameType.ExplosivesExpert);
            Run(0.1f);
            Assert.Matches(level.Item2, ExplosivesExpertScene.Current.game.characterInstructionUi.speechBubbleText.text);
        }
    }

    [Fact]
    public void WithoutAdditiveLoadsTheGameLoadsInPlaceOfTheRunnerStartsItselfAndItsRetryGoesToTheTitle()
    {
        // StartScenes supplies the title scene that the retry is expected to reach.
        StartScenes.Register();
        RunnerScene.Register();
        ExplosivesExpertScene.Register();
        Scenes.LoadScene("RunnerScene");
        Run(0.1f);
        RunnerScene.Current.controller.EnterMiniGame(MiniGameType.ExplosivesExpert);
        Run(1f);
        // A scene count of one means the game replaced the runner instead of loading beside it.
        Assert.Equal(1, Scenes.sceneCount);
        Assert.Equal(Scene, Scenes.GetActiveScene().name);
        ExplosivesExpertMiniGameController game = ExplosivesExpertScene.Current.game;
        Assert.Equal("Rotate the rocket to 50° and launch.", game.characterInstructionUi.speechBubbleText.text);
        Assert.Equal(1, ApplicationModel.SaveData.mgAttempted[(int)MiniGameType.ExplosivesExpert]);
        Assert.Equal("mini_game_ExplosivesExpert", DeviceBackButtonManager.DefaultBackActionKey);
        // Skipping the help screen is the retry, and here it leads to the title.
        game.helpScreen.OnSkipPressed();
        Run(1f);
        Assert.Equal("TitleScene", Scenes.GetActiveScene().name);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GoWithinTheMarginFiresTheRocketSucceedsAndContinuesTheRunWithTheReward()
    {
        ApplicationModel.SaveData.starLevels.SetEarnedStarLevel(MiniGameType.ExplosivesExpert, 0);
        ApplicationModel.SaveData.starLevels.SetUnlockedStarLevel(MiniGameType.ExplosivesExpert, 2);
        RunnerScene runner = StartRun();
        ExplosivesExpertScene scene = Enter();
        bool succeeded = false;
        scene.game.MiniGameSuccessEvent += () => succeeded = true;
        // 51.5 counts as 52: 2 from the target of 50.
        Go(51.5f, 2.9f);
        // At 2.9 s the go button and protractor are hidden and the flame is not yet shown; 0.2 s
        // later the flame is on and the success clip plays.
        Assert.False(scene.game.goButton.gameObject.activeSelf);
        Assert.False(scene.game.protractorDisplayRoot.gameObject.activeSelf);
        Assert.False(scene.rocket.rocketFx.sprites[0].enabled);
        Run(0.2f);
        Assert.True(scene.rocket.rocketFx.sprites[0].enabled);
        Assert.NotNull(Playing("sfx_minigames_rocket_correct"));
        Run(2.6f);
        // By now the completed count and the highest curriculum level are 1, and the rocket's
        // parent has left its start at (0, -3, 0).
        Assert.Equal(1, ApplicationModel.SaveData.mgCompleted[(int)MiniGameType.ExplosivesExpert]);
        Assert.Equal(1, ApplicationModel.SaveData.mgHighestCurriculumLevel[(int)MiniGameType.ExplosivesExpert]);
        Assert.NotEqual(new Vector3(0f, -3f, 0f), scene.rocket.transform.parent.position);
        Run(1f);
        Assert.True(scene.game.runnerPayoff.activeSelf);
        Assert.NotNull(Playing("vo_minigame_correct_group"));
        // The payoff shows before the success event fires. The event fires only in the final two
        // seconds, when the game unloads and the run resumes.
        Assert.False(succeeded);
        Run(2f);

        Assert.True(succeeded);
        Assert.True(ApplicationModel.RunnerGameModel.lastMiniGameSuccess);
        Assert.False(Scenes.GetSceneByName(Scene).isLoaded);
        Assert.Equal("RunnerScene", Scenes.GetActiveScene().name);
        Assert.True(runner.controller.gameObject.activeSelf);
        Assert.True(runner.character.IsRunning);
        Assert.True(runner.character.coinMagnet.GetComponent<Collider>().enabled);
        // A segment named Reward has been added to the track, and the mission's progress has
        // reached 1.
        Assert.Contains(runner.track.GetComponentsInChildren<Segment>(), s => s.name.StartsWith("Reward"));
        Assert.Equal(1, runner.missions.MissionProgress[(int)MissionType.MiniGame].progressValue);
        // The stored copy read back by SaveManager.Load is checked apart from
        // ApplicationModel.SaveData. It holds earned stars, unlocked stars and curriculum level of
        // 1, and a completed count of 0.
        SaveData saved = SaveManager.Load<SaveData>();
        Assert.Equal(1, saved.starLevels.GetEarnedStarLevel(MiniGameType.ExplosivesExpert));
        Assert.Equal(1, saved.starLevels.GetUnlockedStarLevel(MiniGameType.ExplosivesExpert));
        Assert.Equal(1, saved.GetMiniGameCurriculumLevel(MiniGameType.ExplosivesExpert));
        Assert.Equal(0, saved.mgCompleted[(int)MiniGameType.ExplosivesExpert]);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Two visits without a refusal lead to an offer; three visits after a refusal do not.
    /// </summary>
    [Theory]
    [InlineData(2, false, true)]
    [InlineData(3, true, false)]
    public void TheSecondSuccessInASceneOffersTheRatingAfterThreeVisitsOrFiveAfterARefusalAndStarsStayAtTheUnlockedLevel(int visits, bool refused, bool offered)
    {
        SaveData save = ApplicationModel.SaveData;
        save.ratingVisitCount = visits;
        save.firstRatingDenied = refused;
        save.SetMiniGameCurriculumLevel(MiniGameType.ExplosivesExpert, 1);
        save.starLevels.SetUnlockedStarLevel(MiniGameType.ExplosivesExpert, 1);
        save.starLevels.SetEarnedStarLevel(MiniGameType.ExplosivesExpert, 1);
        StartRun();
        Enter();
        // 9 s covers the whole 8.5 s sequence, so each Go ends back in the runner.
        Go(50.5f, 9f);
        Assert.Equal("RunnerScene", Scenes.GetActiveScene().name);
        // A win at the unlocked level leaves the earned stars at 1.
        Assert.Equal(1, save.starLevels.GetEarnedStarLevel(MiniGameType.ExplosivesExpert));
        Run(2.1f);
        // The first success in this scene shows no rating dialog; only the second may.
        Assert.DoesNotContain(Engine.JavaCalls, c => c.method == "displayConfirmationDialogue");
        Enter();
        Go(50.5f, 9f);
        Assert.Equal("RunnerScene", Scenes.GetActiveScene().name);
        Run(2.1f);
        Assert.Equal(offered, Engine.JavaCalls.Any(c => c.method == "displayConfirmationDialogue"));
    }

    /// <summary>With the coins saved, enters the game and misses by turning to 52.5 (counted as 53, 3 from the target).</summary>
    internal static ExplosivesExpertScene Miss(int coins, float seconds)
    {
        ApplicationModel.SaveData.currency = coins;
        StartRun();
        ExplosivesExpertScene scene = Enter();
        // seconds sets how far past Go the caller resumes.
        Go(52.5f, seconds);
        return scene;
    }

    [Fact]
    public void GoOutsideTheMarginShakesExplodesOffersTheHintAndCancellingEndsTheRun()
    {
        ExplosivesExpertScene scene = Miss(40, 3.1f);
        RunnerScene runner = RunnerScene.Current;
        // The camera is off its rest position at (0, 0, -10) right after the miss.
        Assert.NotEqual(new Vector3(0f, 0f, -10f), scene.camera.transform.localPosition);
        Assert.NotNull(Playing("sfx_minigame_rocket_wrong"));
        Assert.False(scene.rocket.rocketFx.sprites[0].enabled);
        Assert.Equal(1, ApplicationModel.SaveData.mgFailed[(int)MiniGameType.ExplosivesExpert]);
        Run(0.5f);
        Assert.NotNull(Playing("vo_minigame_wrong_group"));
        Assert.NotNull(Playing("sfx_minigame_wrong"));
        // Half a second later the explosion plays while the hint offer stays hidden. After 1.5 s
        // more the offer is shown and the explosion has ended.
        Assert.True(scene.game.explosion.isPlaying);
        Assert.False(scene.game.buyHintUi.gameObject.activeSelf);
        Run(1.5f);
        Assert.True(scene.game.buyHintUi.gameObject.activeSelf);
        Assert.False(scene.game.explosion.isPlaying);
        // The hint costs 100 coins, and the offer shows the player's 40.
        Assert.Equal("100", scene.game.buyHintUi.requiredCurrencyText.text);
        Assert.Equal("40", scene.game.buyHintUi.totalScoreText.text);

        // Cancelling ends the mini-game as a failure: the game unloads and the runner shows
        // stopped, with the clipboard up.
        scene.game.buyHintUi.OnBuyEventCancelPressed();
        Assert.False(ApplicationModel.RunnerGameModel.lastMiniGameSuccess);
        Assert.False(Scenes.GetSceneByName(Scene).isLoaded);
        Assert.True(runner.controller.gameObject.activeSelf);
        Assert.False(runner.character.IsRunning);
        Assert.True(runner.clipboard.IsShowing);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheHintNeedsItsCoinsAndTheBackButtonCancelsIt()
    {
        ExplosivesExpertScene scene = Miss(99, 5.1f);
        // 99 coins is one short of 100, so confirming changes nothing: the offer stays, no help
        // screen opens and the coins are unchanged.
        scene.game.buyHintUi.OnBuyEventConfirmPressed();
        Assert.True(scene.game.buyHintUi.gameObject.activeSelf);
        Assert.False(scene.game.helpScreen.gameObject.activeSelf);
        Assert.Equal(99, ApplicationModel.RunnerGameModel.TotalCurrency);
        // Escape acts as the device back button, and here it unloads the game and brings back the
        // clipboard, as cancelling does.
        Input.PressKey(KeyCode.Escape);
        Run(0.1f);
        Assert.False(Scenes.GetSceneByName(Scene).isLoaded);
        Assert.True(RunnerScene.Current.clipboard.IsShowing);
    }

    [Fact]
    public void BuyingTheHintOpensTheHelpScreenThatPlaysPausesReplaysAndSkipsToAFreshRetry()
    {
        ExplosivesExpertScene scene = Miss(150, 5.1f);
        ExplosivesExpertMiniGameController game = scene.game;
        HelpScreen help = game.helpScreen;
        // Confirming with 150 coins spends 100, leaving 50 both in memory and on disk.
        game.buyHintUi.OnBuyEventConfirmPressed();
        Assert.Equal(50, ApplicationModel.RunnerGameModel.TotalCurrency);
        Assert.Equal(50, SaveManager.Load<SaveData>().currency);
        Assert.False(game.buyHintUi.gameObject.activeSelf);
        Assert.True(help.gameObject.activeSelf);
        Run(0.1f);
        Assert.Equal("Rotate the rocket to 50° and launch.", help.helpScreenDisplays[0].titleText.text);
        // The help screen puts the rocket back at 90° before it plays.
        Assert.Equal(90f, scene.rocket.Angle, 1);
        Assert.True(help.playButton.activeSelf);
        // While the help screen is up, the back button is routed to it.
        Assert.Equal("help_screen", DeviceBackButtonManager.DefaultBackActionKey);

        help.OnPlayPressed();
        Run(1f);
        // Pausing sets the time scale to 0, so the rocket's angle holds still through the next 1.1
        // s.
        help.OnPausePressed();
        Assert.Equal(0f, Time.timeScale);
        Run(0.1f);
        float angle = scene.rocket.Angle;
        Run(1f);
        Assert.Equal(angle, scene.rocket.Angle);
        help.OnPlayPressed();
        // After resuming, the demonstration reaches the 50° target and launches; the replay button
        // shows 3 s later.
        Run(3.1f);
        Assert.Equal(50f, scene.rocket.Angle, 1);
        Assert.True(scene.rocket.rocketFx.sprites[0].enabled);
        Assert.False(help.replayButton.activeSelf);
        Run(3f);
        Assert.True(help.replayButton.activeSelf);
        // Replay puts the rocket's parent back at its start and shows the pause button, as during
        // playback.
        help.OnReplayPressed();
        Run(0.1f);
        Assert.Equal(new Vector3(0f, -3f, 0f), scene.rocket.transform.parent.position);
        Assert.True(help.pauseButton.activeSelf);

        help.OnSkipPressed();
        // The attempt count is 2 straight after the skip and 3 once the retry scene has loaded.
        Assert.Equal(2, ApplicationModel.SaveData.mgAttempted[(int)MiniGameType.ExplosivesExpert]);
        Run(0.2f);
        ExplosivesExpertScene retry = ExplosivesExpertScene.Current;
        // The retry is a new scene instance with the protractor rebuilt, the rocket at 90°, the go
        // button empty and no help screen.
        Assert.NotSame(scene, retry);
        Assert.Equal(Scene, Scenes.GetActiveScene().name);
        Assert.False(RunnerScene.Current.controller.gameObject.activeSelf);
        Assert.Equal(13, retry.game.protractorDisplayRoot.childCount);
        Assert.Equal(90f, retry.rocket.Angle, 1);
        Assert.False(retry.game.goButton.IsFull);
        Assert.False(retry.game.helpScreen.gameObject.activeSelf);
        Assert.Equal(3, ApplicationModel.SaveData.mgAttempted[(int)MiniGameType.ExplosivesExpert]);
        Go(50.5f, 9f);
        Assert.True(ApplicationModel.RunnerGameModel.lastMiniGameSuccess);
        Assert.Equal("RunnerScene", Scenes.GetActiveScene().name);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AfterAnotherGamesHintWasUnloadedTheBackButtonClosesTheShownGamesHint()
    {
        // KeyGrip must be registered so the runner can load its scene later.
        KeyGripScene.Register();
        ExplosivesExpertScene scene = Miss(150, 5.1f);
        scene.game.buyHintUi.OnBuyEventConfirmPressed();
        Run(0.1f);
        scene.game.helpScreen.OnSkipPressed();
        Run(0.2f);
        Go(50.5f, 9f);
        RunnerScene.Current.controller.EnterMiniGame(MiniGameType.KeyGrip);
        Run(0.2f);
        KeyGripMiniGameController keyGrip = KeyGripScene.Current.game;
        // Pressing Go with nothing on the plates misses, and 6 s later the hint offer is up.
        keyGrip.OnGoButtonPressed();
        Run(6f);
        // 100 coins buys the key grip's hint.
        ApplicationModel.RunnerGameModel.TotalCurrency = 100;
        keyGrip.buyHintUi.OnBuyEventConfirmPressed();
        Run(0.1f);
        // Escape must reach the key grip's help screen, although the rocket game's help screen was
        // unloaded earlier.
        Input.PressKey(KeyCode.Escape);
        Run(0.2f);
        // The entry, the closed hint and the retry.
        Assert.Equal(3, ApplicationModel.SaveData.mgAttempted[(int)MiniGameType.KeyGrip]);
    }

    [Fact]
    public void SkippingAPausedHintRetriesTheGameWithTimeRunning()
    {
        ExplosivesExpertScene scene = Miss(150, 5.1f);
        scene.game.buyHintUi.OnBuyEventConfirmPressed();
        Run(0.1f);
        scene.game.helpScreen.OnPlayPressed();
        Run(0.5f);
        scene.game.helpScreen.OnPausePressed();
        // Skipping while paused must still leave time running, or the 9 s Go below could not
        // finish the retry.
        scene.game.helpScreen.OnSkipPressed();
        Run(0.2f);
        Go(50.5f, 9f);
        Assert.True(ApplicationModel.RunnerGameModel.lastMiniGameSuccess);
    }

    [Fact]
    public void TheTimedBuyOfferShrinksItsTimerBarAndCancelsWhenItRunsOut()
    {
        // The bar starts at width 2 so that its shrinking can be measured.
        BuyEventTimedUIView view = RunnerScene.Fill(new GameObject("BuyTimed").AddComponent<BuyEventTimedUIView>(), 1);
        view.timerBar.localScale = new Vector3(2f, 1f, 1f);
        bool cancelled = false;
        view.BuyCancelEvent += () => cancelled = true;
        view.Init(50);
        view.StartCountdown();
        // At 2.5 s the bar has halved to 1 and the offer is still open. By 5.1 s the offer has
        // cancelled and the bar is at 0 or below.
        Run(2.5f);
        Assert.Equal(1f, view.timerBar.localScale.x, 1);
        Assert.False(cancelled);
        Run(2.6f);
        Assert.True(cancelled);
        Assert.True(view.timerBar.localScale.x <= 0f);
    }
}
