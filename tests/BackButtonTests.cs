// The phone's back button: DeviceBackButtonManager runs the current action, else the stack's top, else the default.
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Scenes = UnityEngine.SceneManagement.SceneManager;

/// <summary>
/// Each test checks which back actions fired, and in what order, through the keys appended to ran.
/// </summary>
public class BackButtonTests : GameTest
{
    readonly List<string> ran = new List<string>();

    /// <summary>
    /// Registers one action per key, and each appends its own key to ran, so ran lists actions in
    /// the order they fired.
    /// </summary>
    void Register(params string[] keys)
    {
        foreach (string key in keys)
        {
            DeviceBackButtonManager.RegisterBackButtonAction(() => ran.Add(key), key);
        }
    }

    /// <summary>
    /// Escape acts as the phone's back key; one 0.05 s frame lets the manager's Update see the
    /// press.
    /// </summary>
    static void Escape()
    {
        Input.PressKey(KeyCode.Escape);
        Engine.Step(0.05f);
    }

    [Fact]
    public void TheBackButtonRunsTheCurrentActionOnceThenTheTopOfTheStackThenTheDefault()
    {
        // The URL button registers itself under the key rate through
        // UIButtonDeviceBackButtonAction. The frame stepped below lets that happen before the key
        // is made current.
        UIOpenUrlButton button = new GameObject("Rate").AddComponent<UIOpenUrlButton>();
        button.url = "https://example.com/rate";
        button.gameObject.AddComponent<UIButtonDeviceBackButtonAction>().key = "rate";
        Register("menu", "popup", "title");
        Engine.Step(0.05f);
        DeviceBackButtonManager.AddActionToStack("menu");
        DeviceBackButtonManager.AddActionToStack("popup");
        DeviceBackButtonManager.DefaultBackActionKey = "title";
        DeviceBackButtonManager.SetCurrentAction("rate");

        // The first press runs only the current action: the rate button opens its URL and no
        // registered action runs.
        Escape();
        Assert.Equal("https://example.com/rate", Engine.OpenedUrls.Single());
        Assert.Empty(ran);
        // The phone's message comes before the frame's Update: one action for both in that frame.
        GameObject.Find("DeviceBackButtonManager").SendMessage("Native_OnAndroidBackButtonPressed", "");
        // So the native message and this Escape together run only popup, the top of the stack.
        Escape();
        Assert.Equal(new[] { "popup" }, ran);
        // Popup and menu come off the stack as they run. With the stack empty, each further press
        // runs the default, title.
        Escape();
        Escape();
        Escape();
        Assert.Equal(new[] { "popup", "menu", "title", "title" }, ran);
        // The current action ran once only; later presses did not open the URL again.
        Assert.Single(Engine.OpenedUrls);
    }

    [Fact]
    public void DestroyingAnActionSkippedForItsKeyKeepsTheRegisteredOne()
    {
        // Two buttons claim the same key, rate. The first registration keeps it, and the second is
        // skipped.
        GameObject[] buttons = new[] { "a", "b" }.Select(url =>
        {
            UIOpenUrlButton button = new GameObject(url).AddComponent<UIOpenUrlButton>();
            button.url = url;
            button.gameObject.AddComponent<UIButtonDeviceBackButtonAction>().key = "rate";
            return button.gameObject;
        }).ToArray();
        Engine.Step(0.05f);
        // Destroying the skipped button must not remove the first button's action: the default
        // rate still opens a.
        Object.Destroy(buttons[1]);
        Engine.Step(0.05f);
        DeviceBackButtonManager.DefaultBackActionKey = "rate";
        Escape();
        Assert.Equal("a", Engine.OpenedUrls.Single());
    }

    [Fact]
    public void KeysNoLongerRegisteredAreSkippedAndAFlushedStackLeavesTheDefault()
    {
        Register("menu", "popup", "shop", "title");
        Engine.Step(0.05f);
        DeviceBackButtonManager.DefaultBackActionKey = "title";
        foreach (string key in new[] { "menu", "popup", "shop" })
        {
            DeviceBackButtonManager.AddActionToStack(key);
        }
        // shop stays on the stack even though its action is unregistered.
        DeviceBackButtonManager.UnregisterBackButtonAction("shop");
        // Removing menu from the bottom of menu, popup, shop leaves popup, shop. NextActionOnStack
        // still reports shop, but the press skips it and runs popup.
        Assert.True(DeviceBackButtonManager.RemoveActionFromStack("menu"));
        Assert.Equal("shop", DeviceBackButtonManager.NextActionOnStack());
        Escape();
        Assert.Equal(new[] { "popup" }, ran);

        DeviceBackButtonManager.AddActionToStack("menu");
        // A flush empties the stack, including the menu just added, so the next press falls to the
        // default. With AllowBackButtonExecute false, the press after that runs nothing.
        DeviceBackButtonManager.FlushActionStack();
        Escape();
        DeviceBackButtonManager.AllowBackButtonExecute = false;
        Escape();
        Assert.Equal(new[] { "popup", "title" }, ran);
    }

    [Fact]
    public void EachSceneLoadedBringsItsOwnBackActions()
    {
        foreach (string name in new[] { "Title", "Shop" })
        {
            // Each scene's load callback registers an action named after the scene and makes it
            // the default.
            Engine.Scenes[name] = () =>
            {
                Register(name);
                DeviceBackButtonManager.DefaultBackActionKey = name;
            };
        }
        // Loading Title again after Shop shows its action coming back with the scene. Each press
        // runs exactly the action of the scene just loaded.
        foreach (string name in new[] { "Title", "Shop", "Title" })
        {
            Scenes.LoadScene(name);
            Engine.Step(0.05f);
            Escape();
        }
        Assert.Equal(new[] { "Title", "Shop", "Title" }, ran);
    }
}
