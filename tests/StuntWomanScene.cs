// The engine's part of MiniGame_StuntWomanScene: the parts every mini-game shares (ExplosivesExpertScene.Shared)
// and the stunt double's number line. The camera shows 76.8 px a unit; the ramp limits at x -5 and 5, so value v
// sits at screen x 128 + 7.68 v; the ramps at y -2 (screen 230.4), following a held finger off their box.
// Levels 0-3 (margin 2) add, level 4 subtracts.
using System.Linq;
using StandIn;
using UnityEngine;
using static RunnerScene;

public static class StuntWomanScene
{
    public static void Register()
    {
        Engine.Scenes[MiniGameSceneLoader.GetSceneNameByMiniGameType(MiniGameType.StuntWoman)] = Build;
    }

    /// <summary>Loads the scene directly, the runner having left the stunt double's game at the given level, and steps until touch is on.</summary>
    public static StuntWomanMiniGameController Load(int level)
    {
        Register();
        AccountantScene.Load("MiniGame_StuntWomanScene", MiniGameType.StuntWoman, level);
        for (int i = 0; i < 3; i++)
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
        Ramp ramp = Child(root, name, new Vector3(x, -2f, 0f)).AddComponent<Ramp>();
        ramp.gameObject.AddComponent<BoxCollider2D>();
        ramp.leftLimit = left;
        ramp.rightLimit = right;
        Fill(ramp);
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
        GameObject root = new GameObject("StuntWoman");
        GameObject prefabs = Child(root, "Prefabs");
        prefabs.SetActive(false);
        ExplosivesExpertScene.Shared<MiniGameStuntWomanSceneController, StuntWomanMiniGameController>(root, MiniGameType.StuntWoman, game =>
        {
            GameObject go = game.gameObject;
            game.curriculumLevels = Enumerable.Range(0, 5).Select(i => new StuntWomanCurriculumLevel { errorMargin = 2, subtraction = i == 4 }).ToArray();
            game.leftLimit = Child(go, "LeftLimit", new Vector3(-5f, -2f, 0f)).transform;
            game.rightLimit = Child(go, "RightLimit", new Vector3(5f, -2f, 0f)).transform;
            game.leftRamp = AddRamp(go, "LeftRamp", -5f, game.leftLimit, game.rightLimit);
            game.leftRamp.isLeftSide = true;
            game.rightRamp = AddRamp(go, "RightRamp", 5f, game.leftLimit, game.rightLimit);
            game.scaleDisplay = Child(go, "ScaleDisplay", new Vector3(0f, -3f, 0f)).AddComponent<ScaleDisplay>();
            game.scaleDisplay.initOnStart = false;
            game.scaleDisplay.minPointTransform = Child(game.scaleDisplay.gameObject, "Min").transform;
            game.scaleDisplay.maxPointTransform = Child(game.scaleDisplay.gameObject, "Max").transform;
            game.scaleDisplay.majorScalePointPrefab = Point(prefabs, "MajorPoint");
            game.scaleDisplay.minorScalePointPrefab = Point(prefabs, "MinorPoint");
            game.bikePathSuccess = Curve(go, "SuccessPath", new Vector3(-5f, -1.5f, 0f), new Vector3(-2f, 2f, 0f), new Vector3(2f, 2f, 0f), new Vector3(5f, -1.5f, 0f));
            game.bikePathFail = Curve(go, "FailPath", new Vector3(-5f, -1.5f, 0f), new Vector3(-2f, 2f, 0f), new Vector3(2f, 2f, 0f), new Vector3(5f, -4f, 0f));
            game.fireworks = Child(go, "Fireworks");
            game.fireworks.SetActive(false);
        });
    }
}
