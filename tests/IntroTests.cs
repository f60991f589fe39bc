// The intro story: NarrativeIntroScene with its TickingTime clock, built by the host's StartScenes.
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Scenes = UnityEngine.SceneManagement.SceneManager;

public class IntroTests : GameTest
{
    NarrativeIntroScene intro;

    /// <summary>
    /// Panels sit 20 units apart, so camera x / 20 is the index of the panel being shown.
    /// </summary>
    float CamX => intro.cam.transform.position.x;

    /// <summary>
    /// Registers the host's scene builders and loads the intro. It runs the given seconds so that
    /// tests can start past the intro's opening.
    /// </summary>
    void Open(float seconds = 0.05f)
    {
        StartScenes.Register();
        Scenes.LoadScene("NarrativeIntroScene");
        Run(seconds);
        intro = Object.FindObjectOfType<NarrativeIntroScene>();
    }

    static bool Playing(string sound)
    {
        return GameObject.Find(sound).GetComponent<AudioSource>().isPlaying;
    }

    static string Clock()
    {
        return string.Join(":", new[] { "Hours", "Minutes", "Seconds", "Milliseconds" }.Select(n => GameObject.Find(n).GetComponent<TextMesh>().text));
    }

    static void Touch(TouchPhase phase, float dx = 0f)
    {
        // A single touch at a fixed point, with one frame stepped per phase. A swipe spends two
        // Moved frames carrying the delta.
        Input.SetTouches(new Touch { phase = phase, position = new Vector2(500, 300), deltaPosition = new Vector2(dx, 0f) });
        Engine.Step(0.05f);
    }

    static void Tap()
    {
        Touch(TouchPhase.Began);
        Touch(TouchPhase.Ended);
    }

    static void Swipe(float dx)
    {
        Touch(TouchPhase.Began);
        Touch(TouchPhase.Moved, dx);
        Touch(TouchPhase.Moved, dx);
        Touch(TouchPhase.Ended);
    }

    [Fact]
    public void OpeningSavesTheFlagPlaysTheIntroThenShowsTheFirstPanelWithTheClockTicking()
    {
        Open();
        Assert.True(SaveManager.Load<SaveData>().hasViewedIntro);
        Assert.Equal("23:59:50:05", Clock());
        // A tap during the opening neither turns the panel nor starts the ambience early.
        Tap();
        Assert.Equal(0f, CamX);
        Assert.False(Playing("spaceship_ambience"));

        Run(1.1f);
        Assert.True(Playing("spaceship_ambience") && Playing("alarm_panel_0") && Playing("woosh_panel_0"));
        Assert.True(intro.panels[0].GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("parallax"));
        Assert.Equal("23:59:51:25", Clock());
        Assert.False(intro.nextButton.activeSelf);
        Run(1f);
        Assert.True(intro.nextButton.activeSelf);
        Run(9f);
        // The clock runs on past midnight, from 23:59:50 to 00:00:01 after about 11 s.
        Assert.Equal("00:00:01:25", Clock());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TapSwipeAndNextTurnThePanelsAndSwapTheirSounds()
    {
        Open(1.5f);
        Tap();
        Assert.False(intro.nextButton.activeSelf);
        Run(1.1f);
        Assert.Equal(20f, CamX, 3);
        Assert.False(Playing("alarm_panel_0"));
        Assert.True(Playing("alarm_panel_1") && Playing("hit_panel_1"));

        // A positive swipe goes back one panel and a negative one goes forward. A move of 5 is
        // enough to turn a panel.
        Swipe(20f);
        Run(1.1f);
        Assert.Equal(0f, CamX, 3);
        Swipe(-20f);
        Run(1.1f);
        Assert.Equal(20f, CamX, 3);
        Swipe(-5f);
        Run(1.1f);
        Assert.Equal(40f, CamX, 3);

        Assert.True(intro.nextButton.activeSelf);
        // Going from panel 2 to panel 3 takes longer than other turns: the camera is still at 40
        // after 1.1 s and reaches 60 by 4.7 s.
        intro.OnNextButtonPressed();
        Run(1.1f);
        Assert.Equal(40f, CamX, 3);
        Run(3.6f);
        Assert.Equal(60f, CamX, 3);
        Assert.True(Playing("scratch_panel_3"));
        Assert.False(Playing("spaceship_ambience"));
    }

    static bool MenuMusicPlaying()
    {
        PersistentMenuMusic music = Object.FindObjectOfType<PersistentMenuMusic>();
        return music != null && music.GetComponent<AudioSource>().isPlaying;
    }

    [Fact]
    public void PastTheLastPanelTheRunnerLoadsThroughTheLoadingSceneAndTheMenuMusicPlaysFromTheFifthPanelUntilThen()
    {
        RunnerScene.Register();
        Open(1.5f);
        Assert.False(MenuMusicPlaying());
        for (int panel = 1; panel < 7; panel++)
        {
            intro.OnNextButtonPressed();
            Run(panel == 3 ? 4.7f : 1.1f);
            // The camera frame shows only on panels below 4, and the menu music plays from panel 5
            // onward.
            Assert.Equal(panel < 4, intro.cameraFrame.activeSelf);
            Assert.Equal(panel >= 5, MenuMusicPlaying());
        }
        Assert.Equal(120f, CamX, 3);
        Assert.True(Playing("todolist_panel_6"));

        intro.OnNextButtonPressed();
        Run(0.1f);
        // The intro goes through LoadingScene toward RunnerScene. The menu music carries through
        // the loading and is gone once the runner has loaded.
        Assert.Equal("LoadingScene", Scenes.GetActiveScene().name);
        Assert.Equal("RunnerScene", SceneManager.LevelToLoad);
        Assert.True(MenuMusicPlaying());
        Run(0.6f);
        Assert.Equal("RunnerScene", Scenes.GetActiveScene().name);
        Run(0.5f);
        Assert.Null(Object.FindObjectOfType<PersistentMenuMusic>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheBackButtonClearsTheFlagAndReturnsToInit()
    {
        Open(1.5f);
        Input.PressKey(KeyCode.Escape);
        Run(0.1f);
        Assert.False(SaveManager.Load<SaveData>().hasViewedIntro);
        Assert.Equal("InitScene", SceneManager.CurrentScene);
        Run(0.2f);
        // After the back button, the title scene is active while the intro scene is still loaded.
        Assert.True(Scenes.GetSceneByName("NarrativeIntroScene").isLoaded);
        Assert.Equal("TitleScene", Scenes.GetActiveScene().name);
    }
}
