// Analytics: the events the game sends reach the analytics service, once Analytics.Init has run at boot.
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Scenes = UnityEngine.SceneManagement.SceneManager;

/// <summary>
/// Each test reads Engine.AnalyticsEvents, the events recorded as sent to the analytics service,
/// and looks them up by name.
/// </summary>
public class AnalyticsTests : GameTest
{
    /// <summary>
    /// Values of the one event with this name. Single fails the test if the name was sent zero
    /// times or more than once.
    /// </summary>
    static IDictionary<string, object> Event(string name)
    {
        return Engine.AnalyticsEvents.Single(e => e.name == name).values;
    }

    /// <summary>
    /// Flattens all events with this name in send order: key=value pairs joined by commas within an
    /// event, and events joined by spaces. One string compare then checks both the values and how
    /// many were sent.
    /// </summary>
    static string Values(string name)
    {
        return string.Join(" ", Engine.AnalyticsEvents.Where(e => e.name == name).Select(e => string.Join(",", e.values.Select(v => v.Key + "=" + v.Value))));
    }

    [Fact]
    public void ARunItsMissionLevelItsRecordsAndAContinueAreReportedAfterBoot()
    {
        // The save skips the intro and starts with 300 currency; the coins record expected later
        // is 305.
        ApplicationModel.SaveData.hasViewedIntro = true;
        ApplicationModel.SaveData.currency = 300;
        ApplicationModel.SaveData.Save();
        StartScenes.Register();
        RunnerScene.Register(RunnerScene.Levels(new[] { new Mission { type = MissionType.Coins, value = 3 } }, new[] { new Mission { type = MissionType.Distance, value = 500 } }));
        // Booting through InitScene is the path that runs Analytics.Init; the last test shows that
        // loading RunnerScene directly reports nothing.
        Scenes.LoadScene("InitScene");
        Run(0.2f);
        Object.FindObjectOfType<TitleSceneController>().OnGoPressed();
        Run(1f);
        RunnerScene scene = RunnerScene.Current;
        scene.clipboard.OnClipboardHidePressed();
        Run(2f);
        // Two seconds after the clipboard is hidden, the run count and the completed mission level
        // have each been reported as 1.
        Assert.Equal(1, Event("numberOfRuns")["runs"]);
        Assert.Equal(1, Event("highestMissionLevelCompleted")["missionLevel"]);

        // A rightward swipe is held as the current touch. After 4.5 s the distance record matches
        // the saved distance (40 to 45) and the coin record is 305, and a continue is then
        // reported.
        Input.SetTouches(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(100f, 0f), deltaTime = 0.05f });
        Run(4.5f);
        Assert.Equal(ApplicationModel.SaveData.distance, Event("highestDistance")["distance"]);
        Assert.InRange(ApplicationModel.SaveData.distance, 40f, 45f);
        Assert.Equal(305, Event("highestCoins")["coins"]);
        scene.continueView.OnContinueConfirm();
        Assert.Equal(1, Event("numberOfContinues")["continues"]);
        // Exactly five events in total: nothing else was sent during boot, the run or the
        // continue.
        Assert.Equal(5, Engine.AnalyticsEvents.Count);
    }

    [Fact]
    public void AMiniGamesAttemptsFailureReplayAndCompletionAreReported()
    {
        // Init is called directly because MiniGameTests.Miss loads the mini-game without going
        // through boot.
        Analytics.Init();
        ExplosivesExpertScene scene = MiniGameTests.Miss(150, 5.1f);
        // After the missed attempt, buying the hint and skipping the help screen make the replay,
        // and MiniGameTests.Go then completes the retry.
        scene.game.buyHintUi.OnBuyEventConfirmPressed();
        scene.game.helpScreen.OnSkipPressed();
        Run(0.2f);
        MiniGameTests.Go(50.5f, 9f);
        // The replay counts an attempt and a replay; the retry counts another attempt.
        Assert.Equal("miniGameType=ExplosivesExpert,curriculumLevel=1,totalAttempted=1 miniGameType=ExplosivesExpert,curriculumLevel=1,totalAttempted=3", Values("miniGameAttempted"));
        Assert.Equal("miniGameType=ExplosivesExpert,curriculumLevel=1,totalFailed=1", Values("miniGameFailed"));
        Assert.Equal("miniGameType=ExplosivesExpert,curriculumLevel=1,totalReplayed=1", Values("miniGameReplayed"));
        Assert.Equal("miniGameType=ExplosivesExpert,curriculumLevel=1,totalCompleted=1", Values("miniGameCompleted"));
        Assert.Equal("miniGameType=ExplosivesExpert,curriculumLevel=1", Values("highestCurriculumLevelCompleted"));
    }

    [Fact]
    public void WithoutInitNoEventReachesTheService()
    {
        RunnerScene.Register();
        Scenes.LoadScene("RunnerScene");
        Run(0.1f);
        RunnerScene.Current.clipboard.OnClipboardHidePressed();
        Run(1f);
        // The run is still counted in the save, so the empty event list shows that events were not
        // sent, not that nothing happened.
        Assert.Equal(1, SaveManager.Load<SaveData>().numberOfRuns);
        Assert.Empty(Engine.AnalyticsEvents);
    }
}
