// The engine's part of RunnerScene: the objects the runner's scene holds, with the inspector's values.
// Lanes at x -2, 0, 2; segments 30 long. The start segment holds three coins in the middle lane (z 8-12),
// a prop in the left lane (z 15), two coins in the right lane (z 22) and a magnet-off trigger (z 28); the
// easy segment a low obstacle in the right lane and a high one in the left lane (z 15), with their jump
// and duck triggers; the hard segment (target speed 15 and up) and the others are bare floor.
using System;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the runner scene's object graph by hand with the inspector's values, and exposes each
/// part as a public field for the runner tests.
/// </summary>
public class RunnerScene
{
    /// <summary>
    /// Current is set inside the registered builder before setup runs, so setup and the tests work
    /// on the same instance.
    /// </summary>
    public static RunnerScene Current;
    public RunnerSceneController controller;
    public RunnerCharacterController character;
    public CameraController cameraRig;
    public TrackController track;
    public MissionManager missions;
    public FilmEffectManager effects;
    public CurvedMaterialManager curves;
    public InGameUIView hud;
    public ClipboardUIView clipboard;
    public ContinueUIView continueView;
    public ShareUIView shareView;
    public SocialScreenshotManager screenshots;
    public Light light;
    public GameObject shadowProjector;
    /// <summary>
    /// prefabs is an inactive root holding every prefab, and it is replaced each time a scene is
    /// constructed.
    /// </summary>
    static GameObject prefabs;

    /// <summary>Registers the builder under "RunnerScene"; the missions default to the shipped levels; setup changes the inspector's values.</summary>
    public static void Register(MissionLevelCollection missionLevels = null, Action<RunnerScene> setup = null)
    {
        // The builder runs when SceneManager loads "RunnerScene". Null levels fall back to the
        // shipped collection. setup runs after the constructor has set every value, so what it
        // assigns (poolSize, forwardSpeedIncreaseTimes, continueSegmentPrefab) overrides the
        // defaults below.
        Engine.Scenes["RunnerScene"] = () => (setup ?? (s => { }))(Current = new RunnerScene(missionLevels ?? Resources.Load<MissionLevelCollection>("MissionLevelCollection")));
    }

    public static MissionLevelCollection Levels(params Mission[][] levels)
    {
        MissionLevelCollection collection = ScriptableObject.CreateInstance<MissionLevelCollection>();
        collection.version = 1;
        // Each level's levelIndex is its position among the arguments. The version is fixed at 1
        // for every collection built here.
        collection.missionLevels = levels.Select((m, i) => new MissionLevel { levelIndex = i, missions = m.ToList() }).ToArray();
        return collection;
    }

    public static GameObject Child(GameObject parent, string name, Vector3 position = default(Vector3))
    {
        GameObject go = new GameObject(name);
        // Passing worldPositionStays false keeps the child's position relative to its parent, so
        // position below is always local.
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        return go;
    }

    static T Add<T>(GameObject parent, string name, Vector3 position = default(Vector3)) where T : Component
    {
        return Child(parent, name, position).AddComponent<T>();
    }

    static BoxCollider Box(GameObject parent, string name, Vector3 center, Vector3 size, string layer = "Default", bool trigger = false)
    {
        BoxCollider box = Add<BoxCollider>(parent, name, center);
        box.size = size;
        box.isTrigger = trigger;
        // NameToLayer looks the layer up by name. This file uses "Default", "Floor", "Obstacle"
        // and "Ignore Raycast".
        box.gameObject.layer = LayerMask.NameToLayer(layer);
        return box;
    }

    /// <summary>Gives every unset public object field of the component an object of its own (a child), down two levels.</summary>
    public static T Fill<T>(T c, int depth = 2) where T : Component
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            // Null arrays become empty arrays before the object check, so afterwards every public
            // array field is non-null, whatever its element type.
            if (t.IsArray && f.GetValue(c) == null)
            {
                f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
            }
            // The cast to UnityEngine.Object applies Unity's null check, so a destroyed object
            // counts as unset. Fields that already hold an object, fields whose type is neither
            // GameObject nor a Component, and abstract types are skipped.
            if ((Object)(f.GetValue(c) as Object) != null || !(t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) || t.IsAbstract)
            {
                continue;
            }
            GameObject go = Child(c.gameObject, f.Name);
            // A GameObject field gets the child itself, a Transform field gets the child's
            // transform, and any other Component type gets a new component of that type on the
            // child, which is named after the field.
            Component added = t == typeof(GameObject) ? null : t == typeof(Transform) ? go.transform : go.AddComponent(t);
            f.SetValue(c, (object)added ?? go);
            // Only a newly added MonoBehaviour is filled further, one level less each time. With
            // depth 2, the added component's fields are filled but their own fields are not.
            if (depth > 1 && added is MonoBehaviour)
            {
                Fill(added, depth - 1);
            }
        }
        return c;
    }

    /// <summary>The CV pages under the view, one for each level of the shipped CvViewLevelDataCollection, holding its texts.</summary>
    public static CvPage[] CvPages(GameObject view)
    {
        CvViewLevelDataCollection cvData = Resources.Load<CvViewLevelDataCollection>("CvViewLevelDataCollection");
        // There is one page per cvViewLevelData entry, named after the view plus the index, for
        // example "cvView0". Each page gets five TextMesh children holding that entry's texts,
        // which the CV tab test compares against.
        return cvData.cvViewLevelData.Select((data, i) =>
        {
            GameObject p = Child(view, view.name + i);
            CvPage page = p.AddComponent<CvPage>();
            Func<string, string, TextMesh> text = (name, value) =>
            {
                TextMesh mesh = Child(p, name).AddComponent<TextMesh>();
                mesh.text = value;
                return mesh;
            };
            page.personalStatementText = text("PersonalStatement", data.personalStatement);
            page.jobTitleText = text("JobTitle", data.jobTitle);
            page.roleText = text("Role", data.role);
            page.skillsText = text("Skills", data.skills);
            page.previousExperienceText = text("PreviousExperience", data.previousExperience);
            return page;
        }).ToArray();
    }

    /// <summary>A prefab: a trigger box holding T, kept under an inactive root as an asset is kept out of the scene.</summary>
    static T Prefab<T>(string name, Vector3 center, Vector3 size) where T : Component
    {
        // Box places the GameObject at the root's origin. The requested offset goes onto the
        // collider's center instead, so each prefab's own position stays zero.
        BoxCollider box = Box(prefabs, name, Vector3.zero, size, "Default", true);
        box.center = center;
        return box.gameObject.AddComponent<T>();
    }

    static AbstractSegment SegmentPrefab(string name, Action<GameObject> content = null)
    {
        GameObject go = Child(prefabs, name);
        Segment segment = go.AddComponent<Segment>();
        // startTransform is the segment's own transform and End sits 30 ahead of it, giving every
        // segment a length of 30. The tests see segments at z 0, 30, 60 and so on.
        segment.startTransform = go.transform;
        segment.endTransform = Child(go, "End", new Vector3(0f, 0f, 30f)).transform;
        // The top sits above y 0: a jump ends once the runner dips below it. A trigger: the runner must not crash into it.
        segment.floorTransform = Box(go, "Floor", new Vector3(0f, -0.4f, 15f), new Vector3(8f, 1f, 30f), "Floor", true).transform;
        // Content is optional: the Continue, Reward and Hard segments are bare floor.
        if (content != null)
        {
            content(go);
        }
        return segment;
    }

    static void Coin(GameObject segment, Vector3 at)
    {
        ScoreCollectable coin = Box(segment, "Coin", at, new Vector3(0.6f, 0.6f, 0.6f), "Default", true).gameObject.AddComponent<ScoreCollectable>();
        // The "Coin" tag plus a collector mask of bit 0 make this a coin that Default-layer
        // objects such as the runner collect.
        coin.tag = "Coin";
        coin.collectorLayerMask = 1;
    }

    static T Trigger<T>(GameObject segment, string name, Vector3 at, Vector3 size) where T : Triggerable
    {
        T trigger = Box(segment, name, at, size, "Default", true).gameObject.AddComponent<T>();
        // With bit 0 only, Default-layer objects such as the runner fire the trigger.
        trigger.triggeredByLayerMask = 1;
        return trigger;
    }

    static void Block(GameObject segment, Vector3 at, Vector3 size, MissionType counts, Vector3 triggerAt, Vector3 triggerSize)
    {
        // The obstacle is a solid box on the "Obstacle" layer. Its mission trigger is named after
        // the mission type, for example "JumpOverObstacleTrigger".
        Box(segment, "Obstacle", at, size, "Obstacle").gameObject.AddComponent<Obstacle>();
        Trigger<MissionTrigger>(segment, counts + "Trigger", triggerAt, triggerSize).missionType = counts;
    }

    RunnerScene(MissionLevelCollection missionLevels)
    {
        // The scene's first root holds the controller and everything else: hidden while the mini-games load and play.
        GameObject root = new GameObject("RunnerScene");
        // The AudioManager is a separate root, outside the RunnerScene root that gets hidden
        // during mini-games.
        AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        audio.sceneAudio.Add(StartScenes.ClipDef("mux_runner", "music", 5f));
        audio.sceneAudio.Add(StartScenes.ClipDef("vo_game_gameover_end_group", "vox", 5f));
        // The project's script order wakes the AudioManager before the scene's controller.
        audio.Initialise();
        controller = root.AddComponent<RunnerSceneController>();
        prefabs = Child(root, "Prefabs");
        // Deactivating the root before any prefab is built under it keeps them all from waking.
        prefabs.SetActive(false);
        Add<TouchController>(root, "TouchController");
        Add<LaneController>(root, "LaneController");
        missions = Add<MissionManager>(root, "MissionManager");
        missions.missionLevelCollectionAsset = missionLevels;
        CollectableSFXController sfx = Add<CollectableSFXController>(root, "CollectableSFX");
        sfx.scoreCollectableClips = new[] { StartScenes.Clip("sfx_coin", 2f) };

        // The runner starts at y 0.1, the floor's top, since the floor box has center -0.4 and
        // height 1.
        GameObject runner = Child(root, "Runner", new Vector3(0f, 0.1f, 0f));
        character = runner.AddComponent<RunnerCharacterController>();
        runner.AddComponent<Rigidbody>();
        BoxCollider body = runner.AddComponent<BoxCollider>();
        body.center = new Vector3(0f, 1f, 0f);
        // The body stands 2 tall from the feet up (center 1, size 2). A duck halves it to 1, as
        // the swipe test checks.
        body.size = new Vector3(0.8f, 2f, 0.8f);
        // These are the speed tiers. The runner tests see 10 at first, 15 about 5 s into the run
        // and 20 about 5 s after that. speedChangeOverTime of 1 lets the velocity catch up to the
        // target in about a second.
        character.forwardSpeeds = new[] { 10f, 15f, 20f };
        character.forwardSpeedIncreaseTimes = new[] { 5f, 5f };
        character.speedChangeOverTime = 1f;
        character.horizontalSpeed = 10f;
        character.jumpSpeed = 8f;
        character.animator = runner.AddComponent<Animator>();
        character.rayOrigin = Child(runner, "RayOrigin", new Vector3(0f, 0.5f, 0f)).transform;
        // The magnet box is 10 wide around the runner and reaches x ±5, so from the middle lane it
        // covers both side lanes at ±2. This is how the right-lane coins get pulled in from x 0.
        // Raycasts ignore the "Ignore Raycast" layer by default.
        character.coinMagnet = Box(runner, "CoinMagnet", new Vector3(0f, 1f, 0f), new Vector3(10f, 4f, 6f), "Ignore Raycast", true).gameObject.AddComponent<CoinMagnet>();
        character.coinMagnet.collector = Child(runner, "Collector", new Vector3(0f, 1f, 0f)).transform;
        character.coinMagnet.pullTime = 0.3f;
        // Depth 1 gives each remaining unset object field of the character a bare child, including
        // the screenshot transforms that the prop and crash tests read.
        Fill(character, 1);

        // The rig sits 3 up and 6 behind the runner, which is why the tests expect the camera's z
        // to be the runner's z minus 6.
        GameObject rig = Child(root, "CameraRig", new Vector3(0f, 3f, -6f));
        cameraRig = rig.AddComponent<CameraController>();
        cameraRig.followTarget = runner.transform;
        cameraRig.xFollowModifier = 0.5f;
        cameraRig.yFollowModifier = 0.5f;
        Camera camera = Add<Camera>(rig, "MainCamera");
        camera.tag = "MainCamera";
        camera.farClipPlane = 60f;
        Fill(cameraRig, 1);
        // Fill created firstPersonTransform. Placed 1 down and 5 ahead of the rig, it lies at
        // world (0, 2, -1).
        cameraRig.firstPersonTransform.localPosition = new Vector3(0f, -1f, 5f);

        effects = Add<FilmEffectManager>(root, "FilmEffects");
        AmplifyColorEffect amplify = camera.gameObject.AddComponent<AmplifyColorEffect>();
        // There is one FilmEffect per FilmEffectType, all sharing the camera's single
        // AmplifyColorEffect. Each LUT is named "lut_" plus its type so the tests can tell which
        // effect is showing, and each effect lasts 1 s.
        effects.filmEffects = Enum.GetValues(typeof(FilmEffectType)).Cast<FilmEffectType>().Select(type =>
        {
            FilmEffect effect = Add<FilmEffect>(effects.gameObject, type.ToString());
            effect.amplifyColour = amplify;
            effect.lutTexture = new Texture2D(4, 4) { name = "lut_" + type };
            effect.effectDuration = 1f;
            return new FilmEffectByType { type = type, filmEffect = effect };
        }).ToArray();

        curves = Add<CurvedMaterialManager>(root, "CurvedMaterials");
        // One curve serves all three axes, going -1, 1, -1 over time 0 to 2. This makes the curved
        // material's _QOffset non-zero once the run moves.
        curves.xCurveShift = curves.yCurveShift = curves.zCurveShift = new AnimationCurve(new Keyframe(0f, -1f), new Keyframe(1f, 1f), new Keyframe(2f, -1f));
        curves.curvedMaterials.Add(new Material(Shader.Find("Custom/Curved/Diffuse")));

        // One prop prefab is built for each PropType except None, in enum order, and collected by
        // Default-layer objects.
        PropCollectable[] props = Enum.GetValues(typeof(PropType)).Cast<PropType>().Where(type => type != PropType.None).Select(type =>
        {
            PropCollectable prop = Prefab<PropCollectable>(type.ToString(), Vector3.zero, Vector3.one);
            prop.collectorLayerMask = 1;
            prop.type = type;
            return prop;
        }).ToArray();
        props[(int)PropType.RayGun].effectType = FilmEffectType.BMovie;
        // The project's script execution order wakes the crew spawners before their segment, so the segment tells their crew members.
        Engine.ExecutionOrder[typeof(MiniGameTriggerSpawner)] = -1;

        track = Add<TrackController>(root, "Track");
        // Enough of each segment for the whole view, 50 behind to 70 ahead of the camera: no tier waits for a recycled one.
        track.poolSize = 5;
        // Min and max are both 5, and the track tests see the mini-game segment come sixth, at z
        // 150, after five others.
        track.nextMiniGameRangeMin = track.nextMiniGameRangeMax = 5;
        track.startSegmentPrefab = SegmentPrefab("Start", go =>
        {
            // Three coins in the middle lane, at z 8, 10 and 12, lie straight in a standing
            // runner's path.
            for (int z = 8; z <= 12; z += 2)
            {
                Coin(go, new Vector3(0f, 1f, z));
            }
            // Two coins in the right lane at z 22 and 23 come just before the magnet-off trigger
            // at z 28 in that same lane.
            Coin(go, new Vector3(2f, 1f, 22f));
            Coin(go, new Vector3(2f, 1f, 23f));
            // The spawner gets every prop prefab. The track test sees exactly one prop active
            // after each spawn.
            Add<PropSpawner>(go, "PropSpawner", new Vector3(-2f, 1f, 15f)).objectPrefabs = props;
            Trigger<CoinMagnetDisableTrigger>(go, "MagnetOff", new Vector3(2f, 1f, 28f), new Vector3(1.6f, 2f, 0.5f));
        });
        track.continueSegmentPrefab = SegmentPrefab("Continue");
        track.rewardSegmentPrefab = SegmentPrefab("Reward");
        // Each of the four mini-game types gets its own segment, with a crew spawner at z 15
        // holding only that type's crew member prefab.
        track.miniGameSegmentPrefabs = new[] { MiniGameType.KeyGrip, MiniGameType.StuntWoman, MiniGameType.ExplosivesExpert, MiniGameType.Accountant }.Select(type =>
        {
            // The crew trigger is 8 wide and spans all three lanes, so the runner meets it in any
            // lane.
            MiniGameTrigger crewMember = Prefab<MiniGameTrigger>(type.ToString(), new Vector3(0f, 1f, 0f), new Vector3(8f, 2f, 1f));
            crewMember.triggeredByLayerMask = 1;
            crewMember.miniGameType = type;
            crewMember.arrowAnimator = Add<Animator>(crewMember.gameObject, "Arrow");
            crewMember.cameraTransform = Child(crewMember.gameObject, "Camera", new Vector3(0f, 2f, -4f)).transform;
            crewMember.speechBubbleTransform = Child(crewMember.gameObject, "Speech", new Vector3(0f, 3f, 0f)).transform;
            return new MiniGameTypeSegment { miniGameType = type, segmentPrefab = SegmentPrefab("MiniGame" + type, go =>
                Add<MiniGameTriggerSpawner>(go, "CrewSpawner", new Vector3(0f, 0f, 15f)).objectPrefabs = new[] { crewMember }) };
        }).ToArray();
        // Difficulty 0 supplies the Easy segment from the start. Difficulty 15 switches to Hard
        // once the target speed reaches 15, as the track test sees from z 120 on.
        track.segmentDifficultys = new[]
        {
            new SegmentDifficultyCollection { difficulty = 0f, segmentPrefabs = new[] { SegmentPrefab("Easy", go =>
            {
                // The low obstacle in the right lane is 1 high. Its jump trigger spans y 2.2 to 4,
                // above a standing runner's top at 2.1, so only a jump reaches it.
                Block(go, new Vector3(2f, 0.5f, 15f), new Vector3(1.6f, 1f, 1f), MissionType.JumpOverObstacle, new Vector3(2f, 3.1f, 15f), new Vector3(1.6f, 1.8f, 1f));
                // The high obstacle in the left lane spans y 1.5 to 4, into a standing runner's
                // 0.1 to 2.1 but clear of a ducking runner's 1.1. The duck trigger fills y 0 to
                // 1.2 beneath it.
                Block(go, new Vector3(-2f, 2.75f, 15f), new Vector3(1.6f, 2.5f, 1f), MissionType.DuckUnderObstacle, new Vector3(-2f, 0.6f, 15f), new Vector3(1.6f, 1.2f, 1f));
            }) } },
            new SegmentDifficultyCollection { difficulty = 15f, segmentPrefabs = new[] { SegmentPrefab("Hard") } }
        };

        // Fill at depth 2 builds the clipboard's views and their own fields. The controller then
        // shares the clipboard's settings and challenge views.
        clipboard = controller.clipboardUi = Fill(Add<ClipboardUIView>(root, "Clipboard"));
        clipboard.cvView.cvPages = CvPages(clipboard.cvView.gameObject);
        controller.settingsView = clipboard.settingsView;
        controller.challengeView = clipboard.challengeView;
        // Three mission entries are built, Entry0 to Entry2. In each initializer, missionText is
        // assigned first and creates the child that animator then finds by name, so the two
        // assignments must stay in this order.
        clipboard.toDoView.missionEntries = Enumerable.Range(0, 3).Select(i => new MissionEntryUI
        {
            missionText = Add<UnityEngine.UI.Text>(clipboard.toDoView.gameObject, "Entry" + i),
            animator = clipboard.toDoView.transform.Find("Entry" + i).gameObject.AddComponent<Animator>()
        }).ToArray();
        clipboard.toDoView.pageChangeCamera.gameObject.SetActive(false);
        screenshots = Fill(Add<SocialScreenshotManager>(root, "SocialScreenshot"), 1);
        // ScaleToScreen on the composite quad is sized by the final composite camera that Fill
        // created.
        screenshots.screenshotCompQuad.gameObject.AddComponent<ScaleToScreen>().cam = screenshots.finalCompCamera;
        // crashScreenshotTransform was created by Fill(character, 1) above. This gives it a fixed
        // offset from the runner.
        character.crashScreenshotTransform.localPosition = new Vector3(1f, 2f, -3f);
        shareView = controller.shareView = Add<ShareUIView>(root, "ShareUI");
        shareView.socialScreenshotManager = screenshots;
        Fill(shareView, 1);
        // The Animator is added first and the TaskCompleteUIView goes on the same GameObject, the
        // same arrangement as the banner built in the mission tests.
        controller.taskCompleteUi = Fill(Add<Animator>(root, "TaskComplete").gameObject.AddComponent<TaskCompleteUIView>());
        controller.mainTrackController = track;
        // Depth 3 fills the controller's remaining fields, among them the HUD, continue view,
        // directional light and shadow projector that the fields below copy out.
        Fill(controller, 3);
        // Only ExplosivesExpert has a speech line.
        controller.speechBubble.characterSpeechText = new[] { new MiniGameSpeechText { miniGameType = MiniGameType.ExplosivesExpert, speechText = "Boom!" } };
        hud = controller.inGameUi;
        continueView = controller.continueUi;
        light = controller.directionalLight;
        shadowProjector = controller.characterShadowProjector;
    }
}
