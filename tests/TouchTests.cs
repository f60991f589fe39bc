// Touch routing: TouchController sends touches to what is under the finger, else to its default handlers.
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>A receiver that writes down the touch messages it gets.</summary>
public class TouchLog : BaseTouchReceiver
{
    /// <summary>
    /// Entries are added in the order the controller calls the receiver, so a test can assert the
    /// whole sequence.
    /// </summary>
    public readonly List<string> log = new List<string>();
    public override void OnTouchBegin(TouchData touch) { log.Add("Begin"); }
    public override void OnTouchEnd(TouchData touch) { log.Add("End"); }
    public override void OnTouchCancelled(TouchData touch) { log.Add("Cancelled"); }
    public override void OnTouchMove(TouchData touch) { log.Add("Move"); }
    public override void OnTouchMoveOutside(TouchData touch) { log.Add("MoveOutside"); }
}

/// <summary>
/// Each Frame sets the touches and steps one 0.05 s frame, so a Tap spans two frames.
/// </summary>
public static class TouchScene
{
    /// <summary>A camera at z -10 looking along z (orthographic: 76.8 px a unit, the screen's centre on the origin) and a TouchController.</summary>
    public static TouchController Build(bool multiTouch = false, bool orthographic = true)
    {
        TouchController controller = null;
        Engine.Build(() =>
        {
            Camera cam = new GameObject("Camera").AddComponent<Camera>();
            cam.orthographic = orthographic;
            // At z -10 the camera looks along +z at objects placed on z 0; screen x 512 is world x
            // 0, and each 76.8 px is one unit.
            cam.transform.position = new Vector3(0f, 0f, -10f);
            controller = new GameObject("TouchController").AddComponent<TouchController>();
            controller.enableMultiTouch = multiTouch;
        });
        return controller;
    }

    /// <summary>A unit box collider (3D, or 2D when flat) of the given scale with T on it.</summary>
    public static T Add<T>(string name, Vector3 position, float size = 1f, bool flat = false) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        go.transform.localScale = Vector3.one * size;
        // The flag picks the collider kind, so flat objects are met by 2D hits and the rest by 3D
        // hits.
        go.AddComponent(flat ? typeof(BoxCollider2D) : typeof(BoxCollider));
        return go.AddComponent<T>();
    }

    public static Touch Finger(TouchPhase phase, float x, float y = 384f, int id = 0)
    {
        // y 384 is the middle screen row, world y 0; deltaTime matches Frame's 0.05 s step.
        return new Touch { phase = phase, position = new Vector2(x, y), fingerId = id, deltaTime = 0.05f };
    }

    /// <summary>The touches seen in one frame.</summary>
    public static void Frame(params Touch[] touches)
    {
        Input.SetTouches(touches);
        Engine.Step(0.05f);
    }

    public static void Tap(float x, float y = 384f)
    {
        Frame(Finger(TouchPhase.Began, x, y));
        Frame(Finger(TouchPhase.Ended, x, y));
    }
}

public class TouchTests : GameTest
{
    [Fact]
    public void ATouchBeganOnAColliderIsCapturedAndFollowedToItsEnd()
    {
        TouchScene.Build();
        TouchLog box = TouchScene.Add<TouchLog>("Box", Vector3.zero);
        TouchScene.Tap(512f);
        // A tap before any frame has run leaves the log empty; touches are seen only after the Run
        // that follows.
        Assert.Empty(box.log);

        Run(0.1f);
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Began, 512f));
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Moved, 520f));
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Moved, 900f));
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Ended, 900f));
        TouchScene.Tap(512f);
        // 520 px is about world x 0.1, still on the box, giving Move; 900 px is about x 5.05, off
        // it, giving MoveOutside, and the release there gives Cancelled rather than End. The next
        // tap starts fresh with Begin and End.
        Assert.Equal(new[] { "Begin", "Move", "MoveOutside", "Cancelled", "Begin", "End" }, box.log);
    }

    [Fact]
    public void TheNearerOfA3DAndA2DHitWins()
    {
        TouchScene.Build(orthographic: false);
        TouchLog flat = TouchScene.Add<TouchLog>("Flat", Vector3.zero, 0.1f, true);
        TouchLog behind = TouchScene.Add<TouchLog>("Behind", Vector3.zero);
        TouchLog near = TouchScene.Add<TouchLog>("Near", new Vector3(0.4f, 0f, -9f), 0.5f);
        TouchLog far = TouchScene.Add<TouchLog>("Far", new Vector3(3f, 0f, 0f), 2f);
        Run(0.2f);
        // In perspective the tap at 512 goes straight down the axis through Flat and Behind, while
        // the one at 768 slants right, passing Near around z -9 and Far at z 0; in each pair only
        // the first-named gets the touch.
        TouchScene.Tap(512f);
        TouchScene.Tap(768f);
        Assert.Equal(new[] { "Begin", "End" }, flat.log);
        Assert.Equal(new[] { "Begin", "End" }, near.log);
        Assert.Empty(behind.log);
        Assert.Empty(far.log);
    }

    [Fact]
    public void TheDeepestCameraWhoseCullingMaskMeetsTheControllersMaskIsAskedFirst()
    {
        TouchController controller = TouchScene.Build();
        // Both boxes sit on layer 8, the only bit in the controller's mask.
        controller.layerMask = 1 << 8;
        Camera front = new GameObject("Front").AddComponent<Camera>();
        front.orthographic = true;
        front.depth = 1f;
        front.transform.position = new Vector3(100f, 0f, -10f);
        TouchLog seenByFront = TouchScene.Add<TouchLog>("A", new Vector3(100f, 0f, 0f));
        TouchLog seenByMain = TouchScene.Add<TouchLog>("B", Vector3.zero);
        seenByFront.gameObject.layer = seenByMain.gameObject.layer = 8;
        Run(0.2f);
        TouchScene.Tap(512f);
        // The first tap, at screen centre, goes through Front (depth 1, centred on x 100) to A.
        // Once Front's mask holds only layer 9 it no longer meets the controller's mask, so the
        // second tap goes through the other camera to B.
        front.cullingMask = 1 << 9;
        TouchScene.Tap(512f);
        Assert.Equal(new[] { "Begin", "End" }, seenByFront.log);
        Assert.Equal(new[] { "Begin", "End" }, seenByMain.log);
    }

    [Fact]
    public void ATouchOnNothingGoesToTheDefaultHandlers()
    {
        TouchController controller = TouchScene.Build();
        TouchLog box = TouchScene.Add<TouchLog>("Box", Vector3.zero);
        List<string> handled = new List<string>();
        controller.defaultTouchDownHandler = t => handled.Add("Down");
        controller.defaultTouchMoveHandler = t => handled.Add("Move " + t.position.x);
        controller.defaultTouchUpHandler = t => handled.Add("Up");
        Run(0.2f);
        TouchScene.Tap(512f);
        // This touch begins at about world x -5.4, on nothing, and stays with the default handlers
        // even when moved over the box at 512.
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Began, 100f));
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Moved, 512f));
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Ended, 512f));
        Assert.Equal(new[] { "Down", "Move 512", "Up" }, handled);
        Assert.Equal(new[] { "Begin", "End" }, box.log);
    }

    [Fact]
    public void AMouseClickActsAsTouchZero()
    {
        TouchScene.Build();
        TouchLog box = TouchScene.Add<TouchLog>("Box", Vector3.zero);
        Run(0.2f);
        // The held button at 512 gives Begin, the move to 515 gives Move, and the release gives
        // End, with no Touch supplied.
        Input.SetMouse(new Vector3(512f, 384f, 0f), true);
        Engine.Step(0.05f);
        Input.SetMouse(new Vector3(515f, 384f, 0f), true);
        Engine.Step(0.05f);
        Input.SetMouse(new Vector3(515f, 384f, 0f), false);
        Engine.Step(0.05f);
        Assert.Equal(new[] { "Begin", "Move", "End" }, box.log);
    }

    [Fact]
    public void APressOnTheCanvasIsTakenByTheCanvas()
    {
        Engine.Build(() =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            GameObject canvas = new GameObject("Canvas");
            canvas.AddComponent<GraphicRaycaster>();
            GameObject panel = new GameObject("Panel");
            panel.transform.SetParent(canvas.transform, false);
            panel.transform.position = new Vector3(512f, 384f, 0f);
            panel.AddComponent<RectTransform>();
            panel.AddComponent<Image>();
        });
        TouchController controller = TouchScene.Build();
        TouchLog box = TouchScene.Add<TouchLog>("Box", Vector3.zero);
        TouchLog side = TouchScene.Add<TouchLog>("Side", new Vector3(3f, 0f, 0f));
        bool defaultRan = false;
        controller.defaultTouchDownHandler = t => defaultRan = true;
        Run(0.2f);
        // The panel sits at screen centre under a GraphicRaycaster; this tap lands on it and
        // reaches neither the box under it nor the default handler, while the tap at (600, 600)
        // misses it and reaches the default.
        TouchScene.Tap(512f);
        Assert.Empty(box.log);
        Assert.False(defaultRan);
        TouchScene.Tap(600f, 600f);
        Assert.True(defaultRan);

        // Touches begun off the canvas and lifted over it still end, so the next ones are seen.
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Began, 742f));
        // Side is at world x 3, screen 512 + 3 × 76.8 = 742.4; lifting over the panel ends its
        // touch as Cancelled, and the next tap on it is seen in full.
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Ended, 512f));
        TouchScene.Tap(742f);
        Assert.Equal(new[] { "Begin", "Cancelled", "Begin", "End" }, side.log);
        // The same holds for a touch owned by the default handlers: lifted over the panel it still
        // ends, and the next off-panel tap runs the default again.
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Began, 600f, 600f));
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Ended, 512f));
        defaultRan = false;
        TouchScene.Tap(600f, 600f);
        Assert.True(defaultRan);
    }

    [Fact]
    public void OnlyTheFirstFingerCountsUntilMultiTouchIsOn()
    {
        TouchController controller = TouchScene.Build();
        // Left at world x -2 and Right at 2 are at screen x 358.4 and 665.6.
        TouchLog left = TouchScene.Add<TouchLog>("Left", new Vector3(-2f, 0f, 0f));
        TouchLog right = TouchScene.Add<TouchLog>("Right", new Vector3(2f, 0f, 0f));
        Run(0.2f);
        for (int round = 0; round < 2; round++)
        {
            // Round one has multi-touch off, so only finger 0 reaches Left; after it is switched
            // on, round two delivers both fingers, giving Left two pairs and Right one.
            TouchScene.Frame(TouchScene.Finger(TouchPhase.Began, 358.4f), TouchScene.Finger(TouchPhase.Began, 665.6f, id: 1));
            TouchScene.Frame(TouchScene.Finger(TouchPhase.Ended, 358.4f), TouchScene.Finger(TouchPhase.Ended, 665.6f, id: 1));
            controller.enableMultiTouch = true;
            Engine.Step(0.05f);
        }
        Assert.Equal(new[] { "Begin", "End", "Begin", "End" }, left.log);
        Assert.Equal(new[] { "Begin", "End" }, right.log);
    }
}
