// The scenes' small components: motion, looks, cameras, tracking, triggers and slots, on built objects.
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;
using Scenes = UnityEngine.SceneManagement.SceneManager;

public class ComponentTests : GameTest
{
    /// <summary>
    /// Builds a MeshRenderer that owns a new material of the named shader, colored red at alpha
    /// 0.8, under parent when one is given and at the root otherwise. Tests compare against this
    /// 0.8 alpha to show that the shared material was left alone.
    /// </summary>
    static Renderer Mesh(string name, string shader = "Standard", GameObject parent = null)
    {
        GameObject go = parent != null ? StartScenes.Child(parent, name) : new GameObject(name);
        Renderer renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material(Shader.Find(shader)) { color = new Color(1f, 0f, 0f, 0.8f) };
        return renderer;
    }

    /// <summary>
    /// The object is deactivated before the component is added, so the component's Awake and
    /// OnEnable wait until the test has set its fields and calls SetActive(true).
    /// </summary>
    static T Inactive<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Compares vectors to within 1e-4 so that trigonometry and division results can be checked
    /// without exact float equality. A failure message shows both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 1e-4f, expected + " != " + actual);
    }

    static Camera MainCamera(bool orthographic)
    {
        // The tag makes this camera the one that Camera.main returns. At z -10 with the default
        // rotation, the origin lies 10 units in front of it.
        Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.orthographic = orthographic;
        cam.transform.position = new Vector3(0f, 0f, -10f);
        return cam;
    }

    [Fact]
    public void ABubbleShownAtOnceDuringItsHideStaysShown()
    {
        SpeechBubble bubble = new GameObject("Bubble").AddComponent<SpeechBubble>();
        CharacterInstructionUI ui = null;
        Engine.Build(() =>
        {
            ui = new GameObject("Instruction").AddComponent<CharacterInstructionUI>();
            ui.speechBubbleDisplay = new GameObject("Speech");
            ui.characterClosedDisplay = new GameObject("Closed");
            ui.characterOpenDisplay = new GameObject("Open");
        });
        // Each display is shown, hidden, and shown again 0.2 s into the hide. After a further 1.5
        // s both must be active at full scale, so a Show made during a running hide must outlast
        // the end of that hide.
        bubble.Show(true);
        ui.ShowSpeechBubble(true);
        bubble.Hide();
        ui.HideSpeechBubble();
        Run(0.2f);
        bubble.Show(true);
        ui.ShowSpeechBubble(true);
        Run(1.5f);
        Assert.True(bubble.gameObject.activeSelf);
        Assert.Equal(Vector3.one, bubble.transform.localScale);
        Assert.True(ui.speechBubbleDisplay.activeSelf);
        Assert.Equal(Vector3.one, ui.speechBubbleDisplay.transform.localScale);
    }

    [Fact]
    public void RotSpinsFromARandomAngleAtFortyFiveDegreesASecond()
    {
        // Two Rots get different starting y angles, which is what shows that the start is random.
        // DeltaAngle compares modulo 360, so a wrap past 360 still counts as 45 degrees a second.
        Transform a = new GameObject("A").AddComponent<Rot>().transform, b = new GameObject("B").AddComponent<Rot>().transform;
        float start = a.eulerAngles.y;
        Assert.NotEqual(start, b.eulerAngles.y);
        Run(1f);
        Assert.Equal(0f, Mathf.DeltaAngle(start + 45f, a.eulerAngles.y), 2);
    }

    [Fact]
    public void TheJigglerSwingsPositionAndScaleAndRampsRotationAndPositionFromTheirStart()
    {
        TheJiggler2 jiggler = new GameObject("Jiggler").AddComponent<TheJiggler2>();
        jiggler.transform.position = new Vector3(1f, 2f, 3f);
        jiggler.transform.localEulerAngles = new Vector3(0f, 0f, 30f);
        TheJiggler2 ramp = new GameObject("Ramp").AddComponent<TheJiggler2>();
        ramp.transform.position = new Vector3(1f, 2f, 3f);
        ramp.position = ramp.continuousTran = true;
        ramp.PosSpeed = new Vector3(0.2f, 0f, 0f);
        // With speed π for 0.5 s, sin(π·0.5) = 1. The position swings to x = 1 + 2·1 = 3 and the
        // scale to 1 + 0.5·1 = 1.5. The ramp object's x moves from 1 to 2.
        jiggler.position = jiggler.rotation = jiggler.continuousRot = jiggler.scale = true;
        jiggler.PosSpeed = jiggler.ScaleSpeed = new Vector3(Mathf.PI, 0f, 0f);
        jiggler.PosAmplitude = new Vector3(2f, 0f, 0f);
        jiggler.ScaleAmplitude = new Vector3(0.5f, 0f, 0f);
        jiggler.RotSpeed = new Vector3(0f, 0f, 9f);
        Run(0.5f);
        Assert.Equal(new Vector3(3f, 2f, 3f), jiggler.transform.position);
        Assert.Equal(75f, jiggler.transform.localEulerAngles.z, 2);
        Assert.Equal(new Vector3(1.5f, 1f, 1f), jiggler.transform.localScale);
        Assert.Equal(new Vector3(2f, 2f, 3f), ramp.transform.position);
    }

    [Fact]
    public void WarningLightPulsesItsOwnAlphaInRealTime()
    {
        Renderer light = Mesh("WarningLight");
        Material shared = light.sharedMaterial;
        light.gameObject.AddComponent<WarningLightPulse>().frequency = 0.5f;
        // Scaled time is frozen, so any change in alpha can only come from real time. The expected
        // value is worked out again after every step from realtimeSinceStartup.
        Time.timeScale = 0f;
        for (int i = 0; i < 3; i++)
        {
            Engine.Step(0.3f);
            Assert.Equal(0.4f * (1f + Mathf.Sin(3.14f * Time.realtimeSinceStartup)), light.material.color.a, 4);
        }
        // The pulse changes the renderer's own material instance, so the shared material keeps the
        // alpha of 0.8 that Mesh gave it.
        Assert.Equal(0.8f, shared.color.a);
    }

    [Fact]
    public void AnimateMaterialOffsetScrollsItsOwnTextureAndWraps()
    {
        Renderer belt = Mesh("Belt");
        Material shared = belt.sharedMaterial;
        AnimateMaterialOffset scroll = belt.gameObject.AddComponent<AnimateMaterialOffset>();
        scroll.animateOnStart = true;
        scroll.speedX = 0.5f;
        // Three seconds at 0.5 is 1.5 units of travel. The expected -0.5 shows that the offset
        // moves toward negative x and is wrapped: -1.5 wraps to -0.5.
        Run(3f);
        Assert.Equal(-0.5f, belt.material.mainTextureOffset.x, 3);
        // Once animation stops, a further second leaves the offset where it was, and the shared
        // material's offset stays at zero.
        scroll.StopAnimating();
        Run(1f);
        Assert.Equal(-0.5f, belt.material.mainTextureOffset.x, 3);
        Assert.Equal(Vector2.zero, shared.mainTextureOffset);
    }

    [Fact]
    public void TileUvTilesThroughAPropertyBlockByWorldScale()
    {
        TileUv tile = Inactive<TileUv>("Floor");
        tile.gameObject.AddComponent<MeshRenderer>();
        tile.transform.localScale = new Vector3(3f, 2f, 1f);
        tile.initialOffset = new Vector2(0.1f, 0f);
        tile.gameObject.SetActive(true);
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        tile.GetComponent<Renderer>().GetPropertyBlock(block);
        // The test reads the tiling from the renderer's property block, not from a material. Each
        // expected offset is the initial offset minus (scale - 1) / 2: x gives 0.1 - (3 - 1) / 2 =
        // -0.9 and y gives 0 - (2 - 1) / 2 = -0.5.
        Assert.Equal(new Vector4(3f, 2f, -0.9f, -0.5f), block.GetVector("_MainTex_ST"));
    }

    [Fact]
    public void TileUvRuntimeRetilesItsMaterialWhenTheScaleChanges()
    {
        TileUvRuntime tile = Inactive<TileUvRuntime>("Wall");
        tile.gameObject.AddComponent<MeshRenderer>();
        tile.transform.localScale = new Vector3(3f, 1f, 1f);
        tile.gameObject.SetActive(true);
        Material material = tile.GetComponent<Renderer>().material;
        // Scale 3 gives offset -(3 - 1) / 2 = -1. After the scale changes to 5, the next frames
        // must retile the material to -(5 - 1) / 2 = -2.
        Assert.Equal(new Vector2(3f, 1f), material.mainTextureScale);
        Assert.Equal(new Vector2(-1f, 0f), material.mainTextureOffset);
        tile.transform.localScale = new Vector3(5f, 1f, 1f);
        Run(0.05f);
        Assert.Equal(new Vector2(5f, 1f), material.mainTextureScale);
        Assert.Equal(new Vector2(-2f, 0f), material.mainTextureOffset);
    }

    [Fact]
    public void MaterialRenderQueueAddsItsOffsetToTheMaterialsQueue()
    {
        MaterialRenderQueue queue = Inactive<MaterialRenderQueue>("Glass");
        queue.renderQueueOffset = 10;
        queue.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        queue.gameObject.SetActive(true);
        // The Standard shader's default queue is 2000, and adding the offset of 10 gives 2010.
        Assert.Equal(2010, queue.GetComponent<Renderer>().material.renderQueue);
    }

    [Fact]
    public void CurvedMaterialsAreRegisteredAndBentAsTheRunnerRunsThenFlattenedOnDestroy()
    {
        RunnerScene.Register();
        Scenes.LoadScene("RunnerScene");
        Run(0.1f);
        CurvedMaterialManager manager = Object.FindObjectOfType<CurvedMaterialManager>();
        GameObject segment = new GameObject("Segment");
        // The segment stays inactive while its meshes are built, so RegisterCurvedMaterials
        // registers them only when the segment is activated. The Sign object stays inactive and
        // Sky uses a plain shader, yet the manager still holds 3 materials afterwards.
        segment.SetActive(false);
        Material road = Mesh("Road", "Custom/Curved/Road", segment).sharedMaterial;
        Mesh("Sign", "Custom/Curved/Sign", segment).gameObject.SetActive(false);
        Mesh("Sky", "Standard", segment);
        segment.AddComponent<RegisterCurvedMaterials>();
        segment.SetActive(true);
        Assert.Equal(3, manager.curvedMaterials.Count);
        // Before the run starts, a registered material already has the manager's starting offset
        // of (-1, -1, -1, 0).
        Assert.Equal(new Vector4(-1f, -1f, -1f, 0f), road.GetVector("_QOffset"));

        RunnerScene.Current.controller.StartRun();
        Run(0.5f);
        Vector4 bent = road.GetVector("_QOffset");
        Assert.NotEqual(-1f, bent.x);
        // Once running, the material must hold exactly the manager's current bend and distance, so
        // the values are pushed to the registered materials as they change.
        Assert.Equal((Vector4)manager.CurrentCurvedValues, bent);
        Assert.Equal(manager.distance, road.GetFloat("_Dist"));
        // DestroyImmediate runs the manager's destruction at once, so the flattening can be
        // checked on the very next line without stepping a frame.
        Object.DestroyImmediate(manager.gameObject);
        Assert.Equal(Vector4.zero, road.GetVector("_QOffset"));
    }

    [Fact]
    public void TurnOnDepthBufferMakesItsCameraRenderDepth()
    {
        Camera cam = MainCamera(false);
        cam.gameObject.AddComponent<TurnOnDepthBuffer>();
        Run(0.05f);
        Assert.Equal(DepthTextureMode.Depth, cam.depthTextureMode);
    }

    [Fact]
    public void ScaleToScreenFillsTheMainCamerasViewJustPastTheNearPlane()
    {
        MainCamera(false);
        ScaleToScreen backdrop = new GameObject("Backdrop").AddComponent<ScaleToScreen>();
        Run(0.05f);
        // Unity's default field of view is 60 degrees, so the half angle is 30. At a distance of
        // 1.3 in front of the camera (-10 + 1.3 = -8.7) the visible height is 2·tan(30°)·1.3. The
        // expected width is that height × 1024/768, widened by 1.001.
        float height = 2f * Mathf.Tan(30f * Mathf.Deg2Rad) * 1.3f;
        Near(new Vector3(0f, 0f, -8.7f), backdrop.transform.position);
        Near(new Vector3(height * 1024f / 768f * 1.001f, height, 1f), backdrop.transform.localScale);
    }

    [Fact]
    public void CameraFramePositionerAnchorsToTheCameraEdge()
    {
        MainCamera(true);
        Transform centre = new GameObject("Frame").transform;
        centre.position = new Vector3(20f, 1f, 0f);
        CameraFramePositioner left = Inactive<CameraFramePositioner>("Left"), right = Inactive<CameraFramePositioner>("Right");
        left.frameCentreTransform = right.frameCentreTransform = centre;
        right.anchor = CameraFramePositioner.CameraEdgeAnchor.Right;
        left.gameObject.SetActive(true);
        right.gameObject.SetActive(true);
        Run(0.05f);
        // The orthographic camera keeps its default size of 5, so its half width is 5 × 1024/768 =
        // 20/3. Each positioner lands that far left or right of the frame centre at x 20, and
        // keeps the centre's y and z.
        Near(new Vector3(20f - 20f / 3f, 1f, 0f), left.transform.position);
        Near(new Vector3(20f + 20f / 3f, 1f, 0f), right.transform.position);
    }

    [Fact]
    public void TrackActiveTransformFollowsTheFirstActiveTarget()
    {
        Transform first = new GameObject("First").transform, second = new GameObject("Second").transform;
        first.gameObject.SetActive(false);
        second.position = new Vector3(5f, 0f, 0f);
        second.rotation = Quaternion.Euler(0f, 0f, 30f);
        second.localScale = new Vector3(2f, 2f, 2f);
        TrackActiveTransform tracker = new GameObject("Shadow").AddComponent<TrackActiveTransform>();
        tracker.targetTransforms = new[] { first, second };
        tracker.positionOffset = Vector3.up;
        Run(0.05f);
        // The first target is inactive and is skipped. The tracker copies the second target's
        // position plus the offset, and also its rotation and scale.
        Assert.Equal(new Vector3(5f, 1f, 0f), tracker.transform.position);
        Assert.Equal(30f, tracker.transform.eulerAngles.z, 3);
        Assert.Equal(new Vector3(2f, 2f, 2f), tracker.transform.localScale);

        first.gameObject.SetActive(true);
        first.position = new Vector3(-3f, 0f, 0f);
        Run(0.05f);
        // Once the earlier target in the array is active again, it takes priority. When no target
        // is active, the tracker stays where it was last placed.
        Assert.Equal(new Vector3(-3f, 1f, 0f), tracker.transform.position);
        first.gameObject.SetActive(false);
        second.gameObject.SetActive(false);
        Run(0.05f);
        Assert.Equal(new Vector3(-3f, 1f, 0f), tracker.transform.position);
    }

    [Fact]
    public void LoadingTextAddsADotASecondAndStartsOverAfterFour()
    {
        TextMesh text = new GameObject("LoadingText").AddComponent<TextMesh>();
        text.text = "Loading";
        text.gameObject.AddComponent<loadingText>();
        var seen = new List<string>();
        for (int i = 0; i < 8; i++)
        {
            // Two 0.6 s steps make each sample 1.2 s apart. Over 8 samples the text cycles through
            // one, two and three dots and then none.
            Engine.Step(0.6f);
            Engine.Step(0.6f);
            seen.Add(text.text);
        }
        Assert.Equal(new[] { "Loading.", "Loading..", "Loading...", "Loading", "Loading.", "Loading..", "Loading...", "Loading" }, seen);
    }

    // A gate and the triggers of a track segment, and a runner on layer 8 with a rigidbody that runs into them.
    static GameObject Zone<T>(string name, out T trigger) where T : Component
    {
        GameObject zone = new GameObject(name);
        zone.AddComponent<BoxCollider>().isTrigger = true;
        trigger = zone.AddComponent<T>();
        // Only Triggerable components get the layer mask. This lets gateGoUp, which is tested as
        // well, be built by the same helper.
        if (trigger is Triggerable)
        {
            (trigger as Triggerable).triggeredByLayerMask = 1 << 8;
        }
        zone.transform.position = new Vector3(0f, 0f, 10f);
        return zone;
    }

    static void RunIn()
    {
        // Unity sends trigger messages only when one of the colliders has a rigidbody. The runner
        // is first stepped at the origin and then moved into the zone at z 10, so the entry
        // happens as a fresh enter.
        GameObject runner = new GameObject("Runner") { layer = 8 };
        runner.AddComponent<BoxCollider>();
        runner.AddComponent<Rigidbody>();
        Run(0.05f);
        runner.transform.position = new Vector3(0f, 0f, 10f);
        Run(0.05f);
    }

    [Fact]
    public void GateGoesUpWhenSomethingEntersItsTrigger()
    {
        gateGoUp gate;
        Zone("Gate", out gate);
        gate.gateAnim = gate.gameObject.AddComponent<Animator>();
        RunIn();
        Assert.True(gate.gateAnim.GetBool("gateRaise"));
    }

    [Fact]
    public void DeactiveOnTriggerHidesItsObjectOnceUntilTheSegmentSpawns()
    {
        DeactiveOnTrigger trigger;
        GameObject zone = Zone("Barrier", out trigger);
        trigger.objectToDeactive = StartScenes.Child(zone, "Barrier");
        RunIn();
        Assert.False(trigger.objectToDeactive.activeSelf);
        Assert.False(trigger.IsEnabled);
        // The hidden object stays hidden and the trigger stays disabled until OnSpawned, which
        // shows the object again.
        trigger.OnSpawned();
        Assert.True(trigger.objectToDeactive.activeSelf);
    }

    [Fact]
    public void AnimationTriggerableSetsItsTrigger()
    {
        AnimationTriggerable trigger;
        Zone("Crane", out trigger);
        trigger.animator = trigger.gameObject.AddComponent<Animator>();
        trigger.triggerParam = "swing";
        RunIn();
        Assert.True(trigger.animator.GetCurrentAnimatorStateInfo(0).IsName("swing"));
    }

    [Fact]
    public void SendMessageTriggerRaisesItsEventOnlyForTheMasksLayers()
    {
        SendMessageTrigger trigger;
        Zone("Cue", out trigger);
        int raised = 0;
        trigger.OnTriggered = new UnityEngine.Events.UnityEvent();
        trigger.OnTriggered.AddListener(() => raised++);
        // A mask for layer 9 ignores the runner on layer 8. After the mask changes, the old runner
        // is moved out and RunIn builds a second runner that enters. Exactly one raise is expected
        // across all of these moves.
        trigger.triggeredByLayerMask = 1 << 9;
        RunIn();
        Assert.Equal(0, raised);
        trigger.triggeredByLayerMask = 1 << 8;
        GameObject.Find("Runner").transform.position = Vector3.zero;
        RunIn();
        Assert.Equal(1, raised);
    }

    [Fact]
    public void AnimationEventRelayPassesItsIdOn()
    {
        AnimationEventRelay relay = new GameObject("Clapper").AddComponent<AnimationEventRelay>();
        relay.id = "clap";
        string relayed = null;
        relay.AnimationRelayEvent += id => relayed = id;
        relay.gameObject.SendMessage("OnAnimationEvent");
        Assert.Equal("clap", relayed);
    }

    [Fact]
    public void DontDestroyOnLoadKeepsItsObjectThroughALoad()
    {
        new GameObject("Kept").AddComponent<DontDestroyOnLoad>();
        new GameObject("Dropped");
        Scenes.LoadScene("Next");
        Run(0.05f);
        Assert.NotNull(GameObject.Find("Kept"));
        Assert.Null(GameObject.Find("Dropped"));
    }

    [Fact]
    public void ToggleEmptyFullSlotShowsOneSide()
    {
        ToggleEmptyFullSlot slot = new GameObject("Slot").AddComponent<ToggleEmptyFullSlot>();
        slot.empty = StartScenes.Child(slot.gameObject, "Empty");
        slot.full = StartScenes.Child(slot.gameObject, "Full");
        Assert.False(slot.IsFull);
        slot.SetFull(true);
        Assert.True(slot.IsFull);
        Assert.False(slot.empty.activeSelf);
        slot.SetFull(false);
        Assert.True(slot.empty.activeSelf && !slot.full.activeSelf);
    }

    // What a keyboard opened elsewhere hands the input; OpenKeyboard opens one only on iOS builds.
    class TypedInput : KeyboardTextInput
    {
        public void Give(TouchScreenKeyboard opened)
        {
            keyboard = opened;
        }
    }

    [Fact]
    public void KeyboardTextInputOpensNoKeyboardHereAndHandsOnWhatAKeyboardGives()
    {
        TypedInput input = new GameObject("NameInput").AddComponent<TypedInput>();
        // With a limit of 8, "Annabelle Lee" is cut to "Annabell", and the cut text is written
        // back into the keyboard.
        input.maxInputStringLength = 8;
        string closed = null;
        input.KeyboardClosedEvent = text => closed = text;
        input.OpenKeyboard("Ann");
        Assert.Null(TouchScreenKeyboard.lastOpened);
        Assert.False(input.KeyboardActive);

        TouchScreenKeyboard keyboard = TouchScreenKeyboard.Open("Ann");
        input.Give(keyboard);
        keyboard.text = "Annabelle Lee";
        Run(0.05f);
        Assert.Equal("Annabell", input.currentEnteredText);
        Assert.Equal("Annabell", keyboard.text);
        // The submitted text is trimmed before it is passed to KeyboardClosedEvent, and the input
        // stops being active.
        keyboard.Submit(" Anna ");
        Run(0.05f);
        Assert.Equal("Anna", closed);
        Assert.False(input.KeyboardActive);
    }
}
