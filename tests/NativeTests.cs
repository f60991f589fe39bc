// The phone's native side: dialogues and their replies through NativeMessageReceiver, the permissions check and
// the device properties.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;
using Scenes = UnityEngine.SceneManagement.SceneManager;

public class NativeTests : GameTest
{
    /// <summary>
    /// SendMessage calls the receiver's method named by message with the reply text, as the phone's
    /// side does. The 0.1 s run lets the callback and the receiver's removal take place.
    /// </summary>
    static void Reply(string message, string result)
    {
        GameObject.Find("NativeMessageReceiver").SendMessage(message, result);
        Run(0.1f);
    }

    [Fact]
    public void TheRatingPromptAfterTwoMiniGameWinsAsksThePhoneAndTheRepliesReachTheRunner()
    {
        // The saved visit count is seeded here. After two mini-game wins, the confirmation
        // dialogue is requested about 2.1 s later.
        ApplicationModel.SaveData.ratingVisitCount = 2;
        MiniGameTests.StartRun();
        for (int i = 0; i < 2; i++)
        {
            MiniGameTests.Enter();
            MiniGameTests.Go(50.5f, 9f);
        }
        Run(2.1f);
        // Engine.JavaCalls records each bridge call's class, method and arguments in call order.
        // The first call must be the confirmation dialogue.
        Assert.Equal(("net.fendebex.unityandroidnative.UnityAndroidBridge", "displayConfirmationDialogue"), (Engine.JavaCalls[0].className, Engine.JavaCalls[0].method));
        // Only the arguments after the first are compared: the question, then the positive and
        // negative button labels.
        Assert.Equal(new object[] { "Are you enjoying the app?", "Yes", "No" }, Engine.JavaCalls[0].args.Skip(1));
        // Replying "positive" leads straight to a second Java call, the rating dialogue.
        Reply("ConfirmationDialogueDismissed", "positive");
        Assert.Equal("displayRatingDialogue", Engine.JavaCalls[1].method);
        object[] rating = Engine.JavaCalls[1].args;
        // The rating dialogue's first argument is NativeBridge's private static packageName, read
        // here by reflection.
        Assert.Equal(typeof(NativeBridge).GetField("packageName", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null), rating[0]);
        Assert.StartsWith("Great! Leave a rating for ", (string)rating[2]);
        Assert.Equal(new object[] { "", "Rate it", "Later", "Cancel" }, new[] { rating[1], rating[3], rating[4], rating[5] });
        // A "neutral" reply saves firstRatingDenied without ratingCompleted. After this last
        // reply, the receiver GameObject no longer exists.
        Reply("RatingDialogueDismissed", "neutral");
        Assert.Null(GameObject.Find("NativeMessageReceiver"));
        SaveData saved = SaveManager.Load<SaveData>();
        Assert.True(saved.firstRatingDenied);
        Assert.False(saved.ratingCompleted);
    }

    [Fact]
    public void AReplyOtherThanTheThreeWordsReachesNoCallbackButRemovesTheReceiver()
    {
        StartScenes.Register();
        Scenes.LoadScene("TitleScene");
        Run(0.1f);
        // On the title scene, Escape opens the native quit confirmation, which creates the
        // receiver that the reply goes to.
        Input.PressKey(KeyCode.Escape);
        Run(0.1f);
        // "Positive" with a capital P matches none of the reply words, so no callback runs and no
        // quit is requested. The receiver is removed anyway.
        Reply("ConfirmationDialogueDismissed", "Positive");
        Assert.False(Engine.QuitRequested);
        Assert.Null(GameObject.Find("NativeMessageReceiver"));
    }

    [Fact]
    public void ThePermissionsCheckAsksThePhoneAndOnlyTrueGrants()
    {
        List<bool> answers = new List<bool>();
        // Each check makes its own Java call and its own receiver. Only the exact string "true"
        // grants, so "True" yields false.
        foreach (string reply in new[] { "true", "True" })
        {
            NativeBridge.CheckApplicationPermissions(answers.Add);
            Reply("PermissionsChecked", reply);
        }
        Assert.Equal(new[] { "checkApplicationPermissions", "checkApplicationPermissions" }, Engine.JavaCalls.ConvertAll(c => c.method));
        Assert.Equal(new[] { true, false }, answers);
        Assert.Null(GameObject.Find("NativeMessageReceiver"));
    }

    [Fact]
    public void DevicePropertiesComeFromThePhoneAndAutorotateFollowsItOnResume()
    {
        new GameObject("Scene").AddComponent<SceneController>();
        Run(0.1f);
        foreach (int setting in new[] { 2, 0 })
        {
            // Engine.JavaReturns sets what the named Java method returns. Losing and regaining
            // focus makes SceneController read the autorotate setting again.
            Engine.JavaReturns["getAutorotateSetting"] = setting;
            Engine.Focus(false);
            Engine.Focus(true);
            // Any non-zero setting turns on landscape autorotation in both directions, and 0 turns
            // it off.
            Assert.Equal(setting != 0, Screen.autorotateToLandscapeLeft);
            Assert.Equal(setting != 0, Screen.autorotateToLandscapeRight);
        }
        Engine.JavaReturns["getDeviceMaximumTextureSize"] = 4096;
        Assert.Equal(4096, NativeBridge.DeviceMaximumTextureSize());
        // The call count is taken before the last two queries: camera permission and disk space
        // come back as true and -1 without any Java call.
        int calls = Engine.JavaCalls.Count;
        Assert.True(NativeBridge.HasCameraPermission());
        Assert.Equal(-1, NativeBridge.AvailableDiskSpace());
        Assert.Equal(calls, Engine.JavaCalls.Count);
    }
}
