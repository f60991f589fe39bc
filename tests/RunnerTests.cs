// The runner: load and reset, runs, lanes and swipes, the track, coins and the magnet, props and film
// effects, obstacles and crashes, continues, pause and lighting, on RunnerScene built from the game's classes.
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Scenes = UnityEngine.SceneManagement.SceneManager;

public class RunnerTests : GameTest
{
    static RunnerScene Load()
    {
        RunnerScene.Register();
        Scenes.LoadScene("RunnerScene");
        Run(0.1f);
        return RunnerScene.Current;
    }

    static AudioSource Playing(string clip)
    {
        return Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.isPlaying && s.clip != null && s.clip.name == clip);
    }

    [Fact]
    public void LoadingCountsAVisitStartsMissionsAppliesSettingsLoadsTheMiniGamesAndResets()
    {
        ApplicationModel.SaveData.isMusicMute = true;
        ApplicationModel.SaveData.isLightingEnabled = true;
        ApplicationModel.SaveData.currency = 40;
        ApplicationModel.MINI_GAME_LOAD_ADDITIVE = true;
        RunnerScene scene = Load();
        Run(0.5f);

        Assert.Empty(Engine.Exceptions);
        SaveData saved = SaveManager.Load<SaveData>();
        Assert.Equal(1, saved.ratingVisitCount);
        Assert.Equal(MissionType.Coins, saved.missionSaveData.missionLevel.missions[0].type);
        Assert.Equal(0f, AudioManager.GetChannelCategory("music").Volume);
        Assert.Equal(LightShadows.Hard, scene.light.shadows);
        Assert.False(scene.shadowProjector.activeSelf);
        Assert.True(DeviceBackButtonManager.IsRegistered("clipboard_summon_dismiss"));
        Assert.True(Scenes.GetSceneByName("MiniGame_AccountantScene").isLoaded);
        Assert.True(scene.controller.gameObject.activeSelf);

        Assert.Equal(40, ApplicationModel.RunnerGameModel.TotalCurrency);
        Assert.Equal(0, ApplicationModel.RunnerGameModel.Currency);
        Assert.True(scene.cameraRig.IsFirstPerson);
        Assert.Equal(Vector3.zero, scene.character.transform.position);
        Assert.True(scene.clipboard.IsShowing);
        Assert.True(scene.clipboard.toDoView.gameObject.activeSelf);
        Assert.False(scene.hud.distanceDisplay.activeSelf);
        Assert.False(scene.continueView.gameObject.activeSelf);
        Assert.False(scene.shareView.gameObject.activeSelf);
        Assert.NotNull(Playing("mux_runner"));
    }
}
