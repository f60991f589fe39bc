// Buttons: UIBaseButton's effects on press and release, and the actions of its subclasses, tapped with a finger.
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Scenes = UnityEngine.SceneManagement.SceneManager;

/// <summary>
/// Touches at screen x 512 are expected to land on the button placed at the origin. The moved touch
/// at 600 is expected to be off it.
/// </summary>
public class ButtonTests : GameTest
{
    /// <summary>A camera, a touch controller and a button of type T on a unit box at the screen's centre.</summary>
    static T Button<T>() where T : UIBaseButton
    {
        TouchScene.Build();
        return TouchScene.Add<T>(typeof(T).Name, Vector3.zero);
    }

    /// <summary>
    /// True while any audio source plays the clip named sfx_click, the key UrlButton gives its
    /// sound effect.
    /// </summary>
    static bool ClickPlaying()
    {
        return Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip != null && s.clip.name == "sfx_click");
    }

    /// <summary>
    /// The AudioManager is built with the sfx_click definition before the button exists, so the
    /// sound effect can find the clip by key.
    /// </summary>
    static UIOpenUrlButton UrlButton()
    {
        AudioClipDef click = StartScenes.ClipDef("sfx_click", "sfx", 1f);
        click.intParam = 1; // how many sfx players may play it at once
        Engine.Build(() => new GameObject("AudioManager").AddComponent<AudioManager>().sceneAudio.Add(click));
        UIOpenUrlButton button = Button<UIOpenUrlButton>();
        button.url = "https://example.com";
        button.gameObject.AddComponent<AudioOnClickButtonEffect>().audioKey = "sfx_click";
        return button;
    }

    [Fact]
    public void PressShrinksTheButtonAndReleaseRestoresItPlaysItsSoundAndOpensTheUrl()
    {
        UIOpenUrlButton button = UrlButton();
        button.gameObject.AddComponent<ScaleOnClickButtonEffect>();
        Run(0.2f);
        // While the finger is down, the scale effect brings the button to 0.9 within 0.3 s, and no
        // sound plays yet.
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Began, 512f));
        Run(0.3f);
        Assert.Equal(0.9f, button.transform.localScale.x, 4);
        Assert.False(ClickPlaying());

        // Release opens the URL and starts the click sound in the same frame. The scale is back at
        // 1 within 0.3 s.
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Ended, 512f));
        Assert.Equal("https://example.com", Engine.OpenedUrls.Single());
        Assert.True(ClickPlaying());
        Run(0.3f);
        Assert.Equal(1f, button.transform.localScale.x, 4);
    }

    [Fact]
    public void AButtonLeftAndReenteredWhileShrinkingGrowsBackOnRelease()
    {
        UIOpenUrlButton button = UrlButton();
        button.gameObject.AddComponent<ScaleOnClickButtonEffect>();
        Run(0.2f);
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Began, 512f));
        // The finger leaves to x 600 and comes back while the shrink is under way. Release must
        // still return the scale to 1 rather than leave the button part-shrunk.
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Moved, 600f));
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Moved, 512f));
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Ended, 512f));
        Run(0.5f);
        Assert.Equal(1f, button.transform.localScale.x, 4);
    }

    [Fact]
    public void WithoutImmediateActionTheButtonActsOnceEveryEffectHasFinished()
    {
        UIOpenUrlButton button = UrlButton();
        button.gameObject.AddComponent<PunchOnClickButtonEffect>();
        // With executeActionImmediately off, the sound plays at the tap but the URL opens only
        // once the punch effect ends: not by 0.4 s, but by 0.5 s, when the scale is back at 1.
        button.executeActionImmediately = false;
        Run(0.2f);
        TouchScene.Tap(512f);
        Assert.True(ClickPlaying());
        Run(0.4f);
        Assert.Empty(Engine.OpenedUrls);
        Run(0.1f);
        Assert.Equal(1f, button.transform.localScale.x);
        Assert.Equal("https://example.com", Engine.OpenedUrls.Single());
    }

    [Fact]
    public void ASendMessageButtonInvokesItsEventWithItselfAfterItsPause()
    {
        UISendMessageOnClick button = Button<UISendMessageOnClick>();
        // The event fires once the 0.5 s pause is over, not before, and passes the button's own
        // game object.
        button.pause = 0.5f;
        GameObject sent = null;
        button.onClickEvent.AddListener(go => sent = go);
        Run(0.2f);
        TouchScene.Tap(512f);
        Run(0.4f);
        Assert.Null(sent);
        Run(0.1f);
        Assert.Same(button.gameObject, sent);
    }

    [Fact]
    public void ANavigateToButtonGoesThroughTheLoadingSceneOrStraightToItsScene()
    {
        StartScenes.Register();
        // Shop holds a button straight to Title, so a second tap from Shop tests the route without
        // the loader.
        Engine.Scenes["Shop"] = () => Button<UINavigateToButton>().navigateToScene = "Title";
        UINavigateToButton button = Button<UINavigateToButton>();
        button.navigateToScene = "Shop";
        // With the scene loader, the tap goes to LoadingScene first and reaches Shop within 0.8 s.
        // Without it, Shop's button reaches Title within 0.1 s and records Shop as the previous
        // scene.
        button.useSceneLoader = true;
        Run(0.2f);
        TouchScene.Tap(512f);
        Run(0.1f);
        Assert.Equal("LoadingScene", Scenes.GetActiveScene().name);
        Run(0.7f);
        Assert.Equal("Shop", Scenes.GetActiveScene().name);

        TouchScene.Tap(512f);
        Run(0.1f);
        Assert.Equal("Title", Scenes.GetActiveScene().name);
        Assert.Equal("Shop", SceneManager.PreviousScene);
    }

    [Fact]
    public void ANavigateBackButtonGoesToItsDefaultWithNoPreviousSceneThenToThePreviousOne()
    {
        // Shop's back button defaults to Menu and Menu's to Title. Shop is the first scene, so its
        // tap uses the default Menu. Menu's tap then goes to the previous scene, Shop, rather than
        // to its default.
        Engine.Scenes["Shop"] = () => Button<UINavigateBackButton>().defaultBackScene = "Menu";
        Engine.Scenes["Menu"] = () => Button<UINavigateBackButton>().defaultBackScene = "Title";
        Scenes.LoadScene("Shop");
        Run(0.2f);
        TouchScene.Tap(512f);
        Run(0.2f);
        Assert.Equal("Menu", Scenes.GetActiveScene().name);
        TouchScene.Tap(512f);
        Run(0.1f);
        Assert.Equal("Shop", Scenes.GetActiveScene().name);
    }

    [Fact]
    public void ANavigateBackButtonWithNoPreviousSceneNorDefaultGoesToTheFirstLoadedScene()
    {
        // Menu is loaded on top of Base and its back button has no default. With no previous scene
        // either, the tap leaves Base as the only loaded scene.
        Engine.Scenes["Base"] = () => new GameObject("Base");
        Engine.Scenes["Menu"] = () => Button<UINavigateBackButton>();
        Scenes.LoadScene("Base");
        Scenes.LoadScene("Menu", LoadSceneMode.Additive);
        Run(0.2f);
        TouchScene.Tap(512f);
        Run(0.1f);
        Assert.Equal(1, Scenes.sceneCount);
        Assert.Equal("Base", Scenes.GetActiveScene().name);
    }
}
