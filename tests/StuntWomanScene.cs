// The engine's part of MiniGame_StuntWomanScene: the stunt double's objects with the inspector's values.
// An orthographic camera (76.8 px a unit); the ramp limits at x -5 and 5, so value v sits at screen x
// 128 + 7.68 v; the ramps at y -2 (screen 230.4), following a held finger off their box. Levels 0-3
// (margin 2) add, level 4 subtracts.
using System.Linq;
using StandIn;
using UnityEngine;
using static RunnerScene;

public static class StuntWomanScene
{
    public static void Register()
    {
        Engine.Scenes["MiniGame_StuntWomanScene"] = Build;
    }

    /// <summary>Loads the scene directly, the runner having left the stunt double's game at the given level, and steps until touch is on.</summary>
    public static StuntWomanMiniGameController Load(int level)
    {
        ApplicationModel.RunnerGameModel.lastMiniGameType = MiniGameType.StuntWoman;
        ApplicationModel.SaveData.SetMiniGameCurriculumLevel(MiniGameType.StuntWoman, level);
        Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("MiniGame_StuntWomanScene");
        for (int i = 0; i < 4; i++)
        {
            Engine.Step(0.05f);
        }
        return Object.FindObjectOfType<StuntWomanMiniGameController>();
    }

    public static float ScreenX(float value)
    {
        return 128f + 7.68f * value;
    }

    /// <summary>One finger pressed at (fromX, y), moved to toX in 20-pixel steps a frame, held and lifted there.</summary>
    public static void Drag(float fromX, float y, float toX)
    {
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Began, fromX, y));
        for (float x = fromX; x != toX; )
        {
            x = Mathf.MoveTowards(x, toX, 20f);
            TouchScene.Frame(TouchScene.Finger(TouchPhase.Moved, x, y));
        }
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Stationary, toX, y));
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Ended, toX, y));
    }

    static BezierCurve Curve(GameObject root, string name, params Vector3[] points)
    {
        BezierCurve curve = Child(root, name).AddComponent<BezierCurve>();
        foreach (Vector3 p in points)
        {
            Child(curve.gameObject, "Point", p).AddComponent<BezierPoint>();
        }
        return curve;
    }

    static Ramp AddRamp(GameObject root, string name, float x, Transform left, Transform right)
    {
        Ramp ramp = Fill(Child(root, name, new Vector3(x, -2f, 0f)).AddComponent<Ramp>());
        ramp.gameObject.AddComponent<BoxCollider2D>();
        ramp.leftLimit = left;
        ramp.rightLimit = right;
        ramp.onlyFireTouchMoveInBounds = ramp.onlyFireTouchEndInBounds = false;
        ramp.wheels = new[] { Child(ramp.gameObject, "Wheel").transform };
        return ramp;
    }

    static ScalePoint Point(GameObject prefabs, string name)
    {
        ScalePoint point = Fill(Child(prefabs, name).AddComponent<ScalePoint>());
        point.highlightRangeMin.localPosition = new Vector3(-0.5f, 0f, 0f);
        point.highlightRangeMax.localPosition = new Vector3(0.5f, 0f, 0f);
        point.textMeshes = new[] { Child(point.gameObject, "Label").AddComponent<TextMesh>() };
        return point;
    }

    static void Build()
    {
        Camera cam = new GameObject("Camera").AddComponent<Camera>();
        cam.orthographic = true;
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0f, 0f, -10f);
        new GameObject("TouchController").AddComponent<TouchController>();
        new GameObject("AudioManager").AddComponent<AudioManager>().channels.Add(new AudioChannelDef("sfx_loop") { category = "sfx" });

        GameObject root = new GameObject("StuntWoman");
        StuntWomanMiniGameController game = root.AddComponent<StuntWomanMiniGameController>();
        game.miniGameType = MiniGameType.StuntWoman;
        game.curriculumLevels = Enumerable.Range(0, 5).Select(i => new StuntWomanCurriculumLevel { errorMargin = 2, subtraction = i == 4 }).ToArray();
        game.leftLimit = Child(root, "LeftLimit", new Vector3(-5f, -2f, 0f)).transform;
        game.rightLimit = Child(root, "RightLimit", new Vector3(5f, -2f, 0f)).transform;
        game.leftRamp = AddRamp(root, "LeftRamp", -5f, game.leftLimit, game.rightLimit);
        game.rightRamp = AddRamp(root, "RightRamp", 5f, game.leftLimit, game.rightLimit);
        game.leftRamp.isLeftSide = true;

        GameObject prefabs = Child(root, "Prefabs");
        prefabs.SetActive(false);
        game.scaleDisplay = Child(root, "ScaleDisplay", new Vector3(0f, -3f, 0f)).AddComponent<ScaleDisplay>();
        game.scaleDisplay.initOnStart = false;
        game.scaleDisplay.minPointTransform = Child(game.scaleDisplay.gameObject, "Min").transform;
        game.scaleDisplay.maxPointTransform = Child(game.scaleDisplay.gameObject, "Max").transform;
        game.scaleDisplay.majorScalePointPrefab = Point(prefabs, "MajorPoint");
        game.scaleDisplay.minorScalePointPrefab = Point(prefabs, "MinorPoint");

        game.bikePathSuccess = Curve(root, "SuccessPath", new Vector3(-5f, -1.5f, 0f), new Vector3(-2f, 2f, 0f), new Vector3(2f, 2f, 0f), new Vector3(5f, -1.5f, 0f));
        game.bikePathFail = Curve(root, "FailPath", new Vector3(-5f, -1.5f, 0f), new Vector3(-2f, 2f, 0f), new Vector3(2f, 2f, 0f), new Vector3(5f, -4f, 0f));
        game.fireworks = Child(root, "Fireworks");
        game.fireworks.SetActive(false);
        game.explosion = Child(root, "Explosion").AddComponent<ParticleSystem>();
        game.goButton = Fill(Child(root, "GoButton", new Vector3(6f, 4f, 0f)).AddComponent<ToggleEmptyFullSlot>());
        game.goButton.gameObject.AddComponent<BoxCollider2D>();
        Fill(game, 1);
        Fill(game.characterInstructionUi);
        Fill(game.buyHintUi);
        Fill(game.helpScreen);
        root.AddComponent<MiniGameStuntWomanSceneController>();
    }
}
