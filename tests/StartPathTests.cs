// The start path: boot, title, loading scene, pause on focus, and the save round trip.
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Scenes = UnityEngine.SceneManagement.SceneManager;

public class StartPathTests : GameTest
{
    /// <summary>
    /// Sets and saves the intro flag before any start scene is registered or loaded, then advances
    /// 0.2 s of game time; each fact that calls Boot makes its first assertions after that time has
    /// run.
    /// </summary>
    static void Boot(bool introViewed)
    {
        if (introViewed)
        {
            ApplicationModel.SaveData.hasViewedIntro = true;
            ApplicationModel.SaveData.Save();
        }
        StartScenes.Register();
        Scenes.LoadScene("InitScene");
        Run(0.2f);
    }

    /// <summary>
    /// Returns the first AudioSource that is playing a clip of exactly that name, or null; sources
    /// with no clip are skipped before the name is read, and callers then check the source's object
    /// name.
    /// </summary>
    static AudioSource Playing(string clip)
    {
        return Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.isPlaying && s.clip != null && s.clip.name == clip);
    }

    [Fact]
    public void BootOnFreshSaveLoadsTheIntroHiddenAndTheTitleThenUnloadsInit()
    {
        // On a fresh save the intro scene is loaded with its first root object inactive, ready for
        // Go to show it, while the title becomes the active scene.
        Boot(false);
        var intro = Scenes.GetSceneByName("NarrativeIntroScene");
        Assert.True(intro.isLoaded);
        Assert.False(intro.GetRootGameObjects()[0].activeSelf);
        Assert.Equal("TitleScene", Scenes.GetActiveScene().name);
        Assert.False(Scenes.GetSceneByName("InitScene").isLoaded);
    }

    [Fact]
    public void BootWithTheIntroSeenLoadsOnlyTheTitle()
    {
        Boot(true);
        Assert.Equal(1, Scenes.sceneCount);
        Assert.Equal("TitleScene", Scenes.GetActiveScene().name);
    }

    [Fact]
    public void TitlePlaysItsVoiceAtOneSecondAndItsMusicAtThreeAndAHalf()
    {
        Boot(true);
        // Boot has already run 0.2 s, so the checks fall at about 0.8 s (voice silent), 1.2 s
        // (voice playing, music silent) and 3.8 s (music playing), bracketing the 1 s and 3.5 s
        // cues.
        Run(0.6f);
        Assert.Null(Playing("vo_title_title"));
        Run(0.4f);
        Assert.StartsWith("vox", Playing("vo_title_title").name);
        Assert.Null(Playing("mux_title"));
        Run(2.6f);
        Assert.StartsWith("music", Playing("mux_title").name);
    }

    [Fact]
    public void GoWithTheIntroSeenGoesToTheRunnerThroughTheLoadingScene()
    {
        Boot(true);
        Object.FindObjectOfType<TitleSceneController>().OnGoPressed();
        // The additive flag is already set when OnGoPressed returns, before any frame has run.
        Assert.True(ApplicationModel.MINI_GAME_LOAD_ADDITIVE);
        Run(0.1f);
        Assert.Equal("LoadingScene", Scenes.GetActiveScene().name);
        // SceneManager here is the game's own class, not Unity's, which this file reaches as
        // Scenes; it already names RunnerScene as current while LoadingScene is still the active
        // Unity scene.
        Assert.Equal("RunnerScene", SceneManager.LevelToLoad);
        Assert.Equal("RunnerScene", SceneManager.CurrentScene);
        Assert.Equal("TitleScene", SceneManager.PreviousScene);
        Assert.True(GameObject.Find("sfx_title_play").GetComponent<AudioSource>().isPlaying);
        Run(0.6f);
        Assert.Equal("RunnerScene", Scenes.GetActiveScene().name);
    }

    [Fact]
    public void GoOnAFirstLaunchShowsTheIntro()
    {
        Boot(false);
        Object.FindObjectOfType<TitleSceneController>().OnGoPressed();
        Run(0.1f);
        var intro = Scenes.GetSceneByName("NarrativeIntroScene");
        // On a first launch Go skips LoadingScene: the preloaded intro becomes active with its
        // root shown, and the title is unloaded.
        Assert.Equal("NarrativeIntroScene", Scenes.GetActiveScene().name);
        Assert.True(intro.GetRootGameObjects()[0].activeSelf);
        Assert.False(Scenes.GetSceneByName("TitleScene").isLoaded);
    }

    [Fact]
    public void EscapeOnTheTitleAsksToQuitAndAPositiveReplyQuits()
    {
        Boot(true);
        Input.PressKey(KeyCode.Escape);
        Run(0.1f);
        // The quit request goes out as a native call and waits; Engine.QuitRequested stays false
        // until a reply arrives.
        Assert.Equal("displayConfirmationDialogue", Engine.JavaCalls.Last().method);
        Assert.False(Engine.QuitRequested);
        // The reply comes as a SendMessage to NativeMessageReceiver with the string positive;
        // after it quit is requested and the receiver object is gone.
        GameObject.Find("NativeMessageReceiver").SendMessage("ConfirmationDialogueDismissed", "positive");
        Run(0.1f);
        Assert.True(Engine.QuitRequested);
        Assert.Null(GameObject.Find("NativeMessageReceiver"));
    }

    [Fact]
    public void LoadsKeepTheCurrentAndPreviousScene()
    {
        Boot(true);
        SceneManager.LoadLevel("A");
        Run(0.1f);
        SceneManager.LoadLevel("B");
        Run(0.1f);
        Assert.Equal("B", SceneManager.CurrentScene);
        Assert.Equal("A", SceneManager.PreviousScene);
        Assert.Equal("B", Scenes.GetActiveScene().name);
        // With InitScene at build index 0 and A at index 1, LoadLevel(1) loads by index and lands
        // on A, the name taken from the scene file.
        Engine.BuildScenes.AddRange(new[] { "Assets/Scenes/InitScene.unity", "Assets/Scenes/A.unity" });
        SceneManager.LoadLevel(1);
        Run(0.1f);
        Assert.Equal("A", Scenes.GetActiveScene().name);
    }

    [Fact]
    public void LosingFocusPausesAndRegainingItUnpausesAsTheFlagsSay()
    {
        // This fact builds a lone SceneController without Boot; the 0.1 s run lets it start before
        // focus changes.
        SceneController controller = new GameObject("Scene").AddComponent<SceneController>();
        Run(0.1f);
        Engine.Focus(false);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(controller.IsPaused);
        Engine.Focus(true);
        Assert.Equal(1f, Time.timeScale);

        // With unpauseOnAppResume off, regaining focus leaves the game paused;
        // forceUnpauseOnAppResume then unpauses it even while that flag stays off.
        controller.unpauseOnAppResume = false;
        Engine.Focus(false);
        Engine.Focus(true);
        Assert.True(controller.IsPaused);
        controller.forceUnpauseOnAppResume = true;
        Engine.Focus(false);
        Engine.Focus(true);
        Assert.False(controller.IsPaused);
    }

    [Fact]
    public void ASceneLoadedWhileUnfocusedStartsPaused()
    {
        new GameObject("Scene").AddComponent<SceneController>();
        Run(0.1f);
        Engine.Focus(false);
        Engine.Scenes["Next"] = () => new GameObject("Next").AddComponent<SceneController>();
        Scenes.LoadScene("Next");
        // Time scale is set back to 1 before stepping, so the 0 seen afterwards comes from the
        // newly loaded controller starting while focus is lost.
        Time.timeScale = 1f;
        Run(0.1f);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void SaveThenAFreshLoadGivesBackTheSameValues()
    {
        SaveData save = new SaveData();
        save.currency = 1234;
        save.hasViewedIntro = true;
        save.miniGameCurriculumLevel[2] = 3;
        save.mgCompleted[4] = 7;
        save.starLevels.SetEarnedStarLevel(MiniGameType.StuntWoman, 2);
        save.missionSaveData.missionLevel = new MissionLevel { levelIndex = 5 };
        save.missionSaveData.missionLevel.missions.Add(new Mission { type = MissionType.Coins, value = 50, isComplete = true });
        save.Save();
        // Engine.Reset comes between Save and Load, so the values checked are the ones
        // SaveManager.Load reads back.
        Engine.Reset();

        SaveData loaded = SaveManager.Load<SaveData>();
        Assert.Equal(1234, loaded.currency);
        Assert.True(loaded.hasViewedIntro);
        Assert.Equal(3, loaded.miniGameCurriculumLevel[2]);
        // The loaded curriculum list holds 6 entries, not just the one written at index 2.
        Assert.Equal(6, loaded.miniGameCurriculumLevel.Count);
        Assert.Equal(7, loaded.mgCompleted[4]);
        Assert.Equal(2, loaded.starLevels.GetEarnedStarLevel(MiniGameType.StuntWoman));
        Assert.Equal(5, loaded.missionSaveData.missionLevel.levelIndex);
        Assert.True(loaded.missionSaveData.missionLevel.missions[0].IsComplete);
        Assert.Equal(MissionType.Coins, loaded.missionSaveData.missionLevel.missions[0].type);
    }
}
