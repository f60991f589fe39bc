// Sharing: the run's screenshot, the share screen (Facebook, Twitter, Instagram) and the share test screen.
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using Fabric.Twitter;
using StandIn;
using UnityEngine;
using Xunit;
using Scenes = UnityEngine.SceneManagement.SceneManager;

public class SharingTests : GameTest
{
    /// <summary>
    /// xUnit builds a fresh instance for each test, so this clears the Facebook and Twitter login
    /// and record state before every test.
    /// </summary>
    public SharingTests()
    {
        FB.LogOut();
        FB.Shared.Clear();
        Twitter.LogOut();
        Twitter.Composed.Clear();
    }

    /// <summary>The store link the game's SocialManager holds.</summary>
    static string StoreLink
    {
        // Reads a private static field through reflection, so the asserts compare against whatever
        // link the game itself holds.
        get { return (string)typeof(SocialManager).GetField("storeLink", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
    }

    static string SharedImage
    {
        // The file that the Twitter and Instagram paths are expected to write and hand on.
        get { return Path.Combine(Application.persistentDataPath, "shared", "social_output.jpg"); }
    }

    /// <summary>Runs into the right lane's low obstacle (z 45), then presses share on the continue screen.</summary>
    static RunnerScene CrashAndShare(NetworkReachability network = NetworkReachability.ReachableViaLocalAreaNetwork)
    {
        // Set before the scene loads, so the network check in each share button sees this value.
        Application.internetReachability = network;
        RunnerScene.Register();
        Scenes.LoadScene("RunnerScene");
        Run(0.1f);
        RunnerScene scene = RunnerScene.Current;
        // The clipboard is dismissed first so that the run can start.
        scene.clipboard.OnClipboardHidePressed();
        Run(2f);
        // A 100-pixel swipe to the right moves the runner into the right lane before the obstacle
        // at z 45.
        Input.SetTouches(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(100f, 0f), deltaTime = 0.05f });
        // After 4.5 s the crash has happened and the continue screen is up; the assert guards the
        // rest of the helper.
        Run(4.5f);
        Assert.True(scene.continueView.gameObject.activeSelf);
        scene.continueView.OnShareButtonPressed();
        return scene;
    }

    /// <summary>Width and height from a baseline JPEG's frame header.</summary>
    static (int, int) JpegSize(string path)
    {
        // Throws on a missing file, and the first assert requires the JPEG start marker FF D8.
        byte[] b = File.ReadAllBytes(path);
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, b.Take(2));
        // Finds the first FF C0 marker, the baseline frame header; a file without one makes First
        // throw, so a progressive JPEG fails here.
        int i = Enumerable.Range(2, b.Length - 9).First(k => b[k] == 0xFF && b[k + 1] == 0xC0);
        // Within the header, height is the big-endian pair at offsets 5–6 and width at 7–8, so the
        // tuple comes back as width then height.
        return (b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
    }

    [Fact]
    public void ACrashRendersTheScreenshotFromTheCrashViewAndTheSocialImageComposesItWithTheDistance()
    {
        RunnerScene scene = CrashAndShare();
        SocialScreenshotManager shots = scene.screenshots;
        // The first render is the screenshot camera drawing the crash view into a 1200 by 630
        // target.
        var shot = Engine.Renders[0];
        Assert.Same(shots.screenShotCamera, shot.camera);
        Assert.Equal((1200, 630), (shot.target.width, shot.target.height));
        Assert.Equal(scene.character.crashScreenshotTransform.position, shot.position);
        // After rendering, the camera is expected to be back under the screenshot manager at local
        // zero with no target texture.
        Assert.Same(shots.transform, shots.screenShotCamera.transform.parent);
        Assert.Equal(Vector3.zero, shots.screenShotCamera.transform.localPosition);
        Assert.Null(shots.screenShotCamera.targetTexture);

        // The last render composes the screenshot on a quad through the final camera into 1024 by
        // 768.
        var comp = Engine.Renders.Last();
        Assert.Same(shots.finalCompCamera, comp.camera);
        Assert.Equal((1024, 768), (comp.target.width, comp.target.height));
        Assert.Same(shot.target, shots.screenshotCompQuad.material.GetTexture("_MainTex"));
        Assert.Equal(1024f / 768f, shots.aspectRatioFitter.aspectRatio);
        Assert.InRange(ApplicationModel.RunnerGameModel.Distance, 40f, 45f);
        // Distance is between 40 and 45, so the text is six zeros then two digits, for example
        // "00000042".
        Assert.Equal("000000" + (int)ApplicationModel.RunnerGameModel.Distance, shots.distanceText.text);
        Texture2D preview = (Texture2D)scene.shareView.shareImagePreview.material.GetTexture("_MainTex");
        Assert.Equal((1024, 768), (preview.width, preview.height));
        // No render texture may be left active once composing ends.
        Assert.Null(RenderTexture.active);
    }

    [Fact]
    public void TheShareScreenTakesThePlaceOfTheContinueScreenUntilBackHidesIt()
    {
        RunnerScene scene = CrashAndShare();
        Assert.True(scene.shareView.gameObject.activeSelf);
        Assert.True(scene.shareView.twitterButton.activeSelf);
        Assert.False(scene.continueView.gameObject.activeSelf);
        // The back key action follows the visible screen: share_screen here, continue_screen after
        // Escape.
        Assert.Equal("share_screen", DeviceBackButtonManager.DefaultBackActionKey);
        Input.PressKey(KeyCode.Escape);
        Run(0.1f);
        Assert.False(scene.shareView.gameObject.activeSelf);
        Assert.True(scene.continueView.gameObject.activeSelf);
        Assert.Equal("continue_screen", DeviceBackButtonManager.DefaultBackActionKey);
    }

    [Fact]
    public void FacebookLogsInThenSharesTheStoreLink()
    {
        RunnerScene scene = CrashAndShare();
        scene.shareView.OnFacebookButtonPressed();
        Assert.True(FB.IsLoggedIn);
        FeedShareRecord share = FB.Shared.Single();
        // Only the store link and a name ending in ": Maths Games" are shared, not the image.
        Assert.Equal(StoreLink, share.Link.ToString());
        Assert.EndsWith(": Maths Games", share.LinkName);
    }

    [Fact]
    public void TwitterOpensItsStorePageWithoutItsAppElseWritesTheImageSignsInAndComposesACard()
    {
        // On a carrier network the share still goes ahead; only NotReachable brings up the alert.
        RunnerScene scene = CrashAndShare(NetworkReachability.ReachableViaCarrierDataNetwork);
        scene.shareView.OnTwitterButtonPressed();
        // With checkPackageInstalled not set to return true, the app counts as missing: the store
        // page opens and no image is written.
        Assert.Equal("market://details?id=com.twitter.android", Engine.OpenedUrls.Single());
        Assert.Equal(new object[] { "com.twitter.android" }, Engine.JavaCalls.Single().args);
        Assert.False(File.Exists(SharedImage));

        Engine.JavaReturns["checkPackageInstalled"] = true;
        scene.shareView.OnTwitterButtonPressed();
        // With the app present the image is written at 800 by 420, a sign-in happens and the card
        // points at the written file.
        Assert.Equal((800, 420), JpegSize(SharedImage));
        Assert.NotNull(Twitter.Session);
        Card card = Twitter.Composed.Single();
        Assert.Equal("file://" + SharedImage, card.ImageUri);
        Assert.Equal(StoreLink, "https://play.google.com/store/apps/details?id=" + card.GooglePlayId);
        // The second press opens no URL, so the list still holds only the store page from the
        // first press.
        Assert.Single(Engine.OpenedUrls);
    }

    [Fact]
    public void InstagramGetsASquareImageThroughThePhone()
    {
        RunnerScene scene = CrashAndShare();
        Engine.JavaReturns["shareViaInstagram"] = true;
        scene.shareView.OnInstagramButtonPressed();
        // Instagram gets an 820 by 820 square, handed to the phone by path, with no URL opened.
        Assert.Equal((820, 820), JpegSize(SharedImage));
        Assert.Equal(new object[] { SharedImage }, Engine.JavaCalls.Single(c => c.method == "shareViaInstagram").args);
        Assert.Empty(Engine.OpenedUrls);
    }

    [Fact]
    public void OfflineEachServiceShowsTheAlertInstead()
    {
        RunnerScene scene = CrashAndShare(NetworkReachability.NotReachable);
        scene.shareView.OnFacebookButtonPressed();
        scene.shareView.OnTwitterButtonPressed();
        scene.shareView.OnInstagramButtonPressed();
        // Offline, each of the three buttons makes exactly one call, the alert, and nothing else
        // happens.
        Assert.Equal(3, Engine.JavaCalls.Count);
        Assert.All(Engine.JavaCalls, c =>
        {
            Assert.Equal("displayAlertDialogue", c.method);
            Assert.Equal(new object[] { "Not connected to internet", "Please connect to the internet to use this feature.", "OK" }, c.args);
        });
        Assert.False(FB.IsLoggedIn);
        Assert.Null(Twitter.Session);
        Assert.False(File.Exists(SharedImage));
        Assert.Empty(Engine.OpenedUrls);
    }

    [Fact]
    public void TheShareTestScreensButtonsShareThroughEachServiceAndOpenTheRatingDialogue()
    {
        new GameObject("SocialTest").AddComponent<SocialTest>();
        Run(0.1f);
        // Four clicks across the top of the screen; the asserts below expect one Facebook share,
        // one Twitter card, one Instagram call and then the rating dialogue.
        foreach (float x in new[] { 100f, 400f, 700f, 900f })
        {
            GUI.ClickGUIPoint(new Vector2(x, 50f));
            Run(0.1f);
        }
        Assert.Single(FB.Shared);
        Assert.Equal("file://" + Application.streamingAssetsPath + "/twitterAppCard.png", Twitter.Composed.Single().ImageUri);
        string copy = Application.persistentDataPath + "/shared/instagramShareAndroid.jpg";
        // The Instagram image is copied byte for byte from streaming assets into the shared folder
        // and passed on by that path.
        Assert.Equal(File.ReadAllBytes(Application.streamingAssetsPath + "/instagramShareAndroid.jpg"), File.ReadAllBytes(copy));
        Assert.Equal(new object[] { copy }, Engine.JavaCalls.Single(c => c.method == "shareViaInstagram").args);
        // The phone could not open Instagram: its store page instead.
        Assert.Equal("market://details?id=com.instagram.android", Engine.OpenedUrls.Single());
        var rate = Engine.JavaCalls.Last();
        Assert.Equal("displayRatingDialogue", rate.method);
        Assert.StartsWith("Rate ", (string)rate.args[1]);
        // The test screen is expected to create this receiver for replies from the phone.
        Assert.NotNull(GameObject.Find("NativeMessageReceiver"));
    }
}
