// Missions: loading and saving the level, counting progress, completing missions and levels, and the task banners.
using System.Collections.Generic;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MissionTests : GameTest
{
    /// <summary>The MissionManager as the runner scene holds it, initialised as RunnerSceneController does.</summary>
    public static MissionManager Missions()
    {
        // The manager is built fresh on a new GameObject each call, and the shipped
        // MissionLevelCollection is set before Init, because Init picks the starting level and the
        // stored version from it. Test 1 checks that version against the save.
        MissionManager missions = new GameObject("MissionManager").AddComponent<MissionManager>();
        missions.missionLevelCollectionAsset = Resources.Load<MissionLevelCollection>("MissionLevelCollection");
        missions.Init();
        return missions;
    }

    /// <summary>A restart: the engine and the session's save are dropped; the save file stays.</summary>
    internal static void Relaunch()
    {
        // Engine.Reset drops the scene objects, and nulling ApplicationModel's private static
        // saveData leaves no session copy. The next ApplicationModel.SaveData read therefore
        // reflects what was written to the save file.
        Engine.Reset();
        typeof(ApplicationModel).GetField("saveData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    [Fact]
    public void InitOnAFreshSaveStartsTheFirstLevelWithClearedProgressAndSavesIt()
    {
        MissionManager missions = Missions();
        // With no saved level, Init starts at level index 0, and that level's three missions
        // become the current list.
        Assert.Equal(0, missions.MissionLevel.levelIndex);
        Assert.Equal(3, missions.Missions.Count);
        // Relaunching before reading the save proves that Init itself wrote the level, the
        // collection's version and zeroed progress.
        Relaunch();
        SaveData saved = ApplicationModel.SaveData;
        Assert.Equal(missions.missionLevelCollectionAsset.version, saved.currentMissionDataVersion);
        Assert.Equal(3, saved.missionSaveData.missionLevel.missions.Count);
        Assert.All(saved.missionSaveData.missionProgress, p => Assert.Equal(0, p.progressValue));
    }

    [Fact]
    public void InitResumesTheSavedLevelAndItsProgressAndAVersionChangeStartsAgain()
    {
        MissionManager missions = Missions();
        // Level 1 with two ducks counted is written to the file by SaveMissionLevelData. The
        // Relaunch that follows keeps only the file, so the next Init must resume from it.
        missions.SetMissionLevel(1);
        missions.IncreaseMissionProgress(MissionType.DuckUnderObstacle, 2);
        missions.SaveMissionLevelData();
        Relaunch();
        missions = Missions();
        Assert.Equal(1, missions.MissionLevel.levelIndex);
        Assert.Equal(2, missions.MissionProgress[(int)MissionType.DuckUnderObstacle].progressValue);

        // Only the session's copy gets the mismatching version 99. The next Init treats the stored
        // level as stale and restarts at level 0 with zero progress, and the file holds version 1
        // again afterwards.
        ApplicationModel.SaveData.currentMissionDataVersion = 99;
        missions = Missions();
        Assert.Equal(0, missions.MissionLevel.levelIndex);
        Assert.Equal(0, missions.MissionProgress[(int)MissionType.DuckUnderObstacle].progressValue);
        Assert.Equal(1, SaveManager.Load<SaveData>().currentMissionDataVersion);
    }

    [Fact]
    public void ProgressCompletesMissionsAndThenTheLevel()
    {
        MissionManager missions = Missions();
        var completed = new List<Mission>();
        MissionLevel levelDone = null;
        missions.MissionCompleteEvent += completed.Add;
        missions.MissionLevelCompleteEvent += level => levelDone = level;
        // Level 0: help the accountant's mini-game, collect 50 coins, jump over 3 obstacles.
        missions.SetMissionProgress(MissionType.Coins, 49);
        Assert.Empty(completed);
        missions.SetMissionProgress(MissionType.Coins, 50);
        missions.SetMissionProgress(MissionType.Coins, 60);
        Assert.Single(completed);
        Assert.Equal("Collect 50 coins.", MissionManager.GetMissionText(completed[0]));

        // The mini-game mission counts only its own mini-game type, here KeyGrip, and completes
        // with one win.
        missions.IncreaseMissionProgress(MissionType.MiniGame, 1, MiniGameType.KeyGrip);
        Assert.Equal("Help the Key Grip.", MissionManager.GetMissionText(completed[1]));

        GameObject obstacle = new GameObject("JumpTrigger");
        MissionTrigger trigger = obstacle.AddComponent<MissionTrigger>();
        trigger.missionType = MissionType.JumpOverObstacle;
        // Mask bit 0 selects the Default layer, which the runner's new GameObject is on.
        trigger.triggeredByLayerMask = 1 << 0;
        // Because it is not one-shot, the same trigger counts on every entry instead of only the
        // first.
        trigger.oneShotTrigger = false;
        GameObject runner = new GameObject("Runner");
        runner.AddComponent<BoxCollider>();
        // Physics never moves a kinematic Rigidbody, so the runner stays wherever the loop puts it
        // while still taking part in trigger events.
        runner.AddComponent<Rigidbody>().isKinematic = true;
        // Each pass steps once at the origin and once 10 units above it, so the trigger sees one
        // entry per pass. The third entry completes the jump mission, the last open one, and only
        // then does the level event fire.
        for (int i = 0; i < 3; i++)
        {
            Assert.Null(levelDone);
            runner.transform.position = Vector3.zero;
            Engine.Step(0.05f);
            runner.transform.position = Vector3.up * 10f;
            Engine.Step(0.05f);
        }
        Assert.Equal(3, completed.Count);
        Assert.Equal("Jump over 3 obstacles.", MissionManager.GetMissionText(completed[2]));
        // The level event hands over the current MissionLevel object itself, not a copy.
        Assert.Same(missions.MissionLevel, levelDone);
        // The finished level is written into the session's save as complete as soon as its last
        // mission completes.
        Assert.True(ApplicationModel.SaveData.missionSaveData.missionLevel.IsComplete);
    }

    [Fact]
    public void APropMissionCountsOnlyItsOwnProp()
    {
        MissionManager missions = Missions();
        // Level 2 holds a prop mission for one Cowboy Hat.
        missions.SetMissionLevel(2);
        Mission prop = missions.GetMissionByType(MissionType.Prop);
        Assert.Equal("Collect 1 Cowboy Hat.", MissionManager.GetMissionText(prop));
        // A RayGun does not count toward a CowboyHat mission: the prop type has to match as well
        // as the mission type.
        missions.IncreaseMissionProgress(MissionType.Prop, 1, MiniGameType.None, PropType.RayGun);
        Assert.False(prop.IsComplete);
        missions.IncreaseMissionProgress(MissionType.Prop, 1, MiniGameType.None, PropType.CowboyHat);
        Assert.True(prop.IsComplete);
    }

    [Fact]
    public void IncreaseMissionLevelMovesOnSavesAndStopsAtTheLast()
    {
        MissionManager missions = Missions();
        var newLevels = new List<MissionLevel>();
        missions.NewMissionLevelEvent += newLevels.Add;
        missions.SetMissionProgress(MissionType.Coins, 50);
        // Only the coins mission is complete, yet IncreaseMissionLevel still moves to level 1. It
        // raises NewMissionLevelEvent, clears the progress counters and writes the new index to
        // the save file.
        missions.IncreaseMissionLevel();
        Assert.Equal(1, newLevels[0].levelIndex);
        Assert.False(missions.MissionLevel.IsComplete);
        Assert.Equal(0, missions.MissionProgress[(int)MissionType.Coins].progressValue);
        Assert.Equal(1, SaveManager.Load<SaveData>().missionSaveData.missionLevel.levelIndex);

        // Level 29 acts as the last level. IncreaseMissionLevel leaves the index there and raises
        // no second event, so newLevels keeps its two entries.
        missions.SetMissionLevel(29);
        missions.IncreaseMissionLevel();
        Assert.Equal(29, missions.MissionLevel.levelIndex);
        Assert.Equal(2, newLevels.Count);
    }

    [Fact]
    public void EachCompletedMissionGetsABannerQueuedWhileOneShows()
    {
        MissionManager missions = Missions();
        GameObject banner = new GameObject("TaskComplete");
        banner.AddComponent<Animator>();
        TaskCompleteUIView tasks = banner.AddComponent<TaskCompleteUIView>();
        tasks.taskText = new GameObject("Text").AddComponent<Text>();
        // Two missions complete back to back. The first banner text shows at once, and the second
        // waits in the queue.
        missions.SetMissionProgress(MissionType.Coins, 50);
        missions.IncreaseMissionProgress(MissionType.MiniGame, 1, MiniGameType.KeyGrip);
        Assert.Equal("Collect 50 coins.", tasks.taskText.text);
        // Half a second in, the first banner is still up. After a further second, the queued
        // banner has replaced it.
        Run(0.5f);
        Assert.Equal("Collect 50 coins.", tasks.taskText.text);
        Run(1f);
        Assert.Equal("Help the Key Grip.", tasks.taskText.text);
    }
}
