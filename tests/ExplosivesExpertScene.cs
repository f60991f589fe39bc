// The engine's part of MiniGame_ExplosivesExpertScene: one root holding the mini-game's audio, touch input,
// camera, the parts every mini-game shares (Shared, for the other games' scenes too) and the rocket game:
// an orthographic camera of size 5 at z -10, the rocket's pivot at (0, -3), the rocket 2 tall pointing up.
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public class ExplosivesExpertScene
{
    public static ExplosivesExpertScene Current;
    public ExplosivesExpertMiniGameController game;
    public Camera camera;
    public Rocket rocket;

    /// <summary>Registers the builder; without levels, one level whose target is 50 (45 plus 5), within 2, on a 0-180 scale every 15.</summary>
    public static void Register(params ExplosivesExpertCurriculumLevel[] levels)
    {
        if (levels.Length == 0)
        {
            levels = new[] { new ExplosivesExpertCurriculumLevel { minAngle = 50, maxAngle = 50, targetPlusN = 5, errorMargin = 2, angleScaleMajorIncrement = 45, maxRocketAngle = 180 } };
        }
        Engine.Scenes[MiniGameSceneLoader.GetSceneNameByMiniGameType(MiniGameType.ExplosivesExpert)] = () => Current = new ExplosivesExpertScene(levels);
    }

    /// <summary>The parts every mini-game scene holds, under root: audio (the shared clips and these, "name:channel",
    /// each played once at a time), touch input, a main camera, and on "Game", built last so that its Awake (where a
    /// direct load starts the game) finds the rest awake, the controllers with their views; own sets the game's fields.</summary>
    public static TGame Shared<TScene, TGame>(GameObject root, MiniGameType type, System.Action<TGame> own, params string[] clips) where TScene : MiniGameSceneController where TGame : MiniGameController
    {
        AudioManager audio = RunnerScene.Child(root, "AudioManager").AddComponent<AudioManager>();
        audio.channels.Add(new AudioChannelDef("sfx_loop") { category = "sfx" });
        foreach (string clip in new[] { "mux_minigame:music", "vo_minigame_correct_group:vox", "vo_minigame_wrong_group:vox", "sfx_minigame_wrong:sfx" }.Concat(clips))
        {
            AudioClipDef def = StartScenes.ClipDef(clip.Split(':')[0], clip.Split(':')[1], 2f);
            def.intParam = 1;
            audio.sceneAudio.Add(def);
        }
        RunnerScene.Child(root, "TouchController").AddComponent<TouchController>();
        Camera camera = RunnerScene.Child(root, "MainCamera", new Vector3(0f, 0f, -10f)).AddComponent<Camera>();
        camera.tag = "MainCamera";
        camera.orthographic = true;
        camera.orthographicSize = 5f;

        GameObject go = RunnerScene.Child(root, "Game");
        TScene scene = go.AddComponent<TScene>();
        TGame game = go.AddComponent<TGame>();
        game.miniGameType = type;
        game.helpScreen = RunnerScene.Child(go, "HelpScreen").AddComponent<HelpScreen>();
        game.helpScreen.helpScreenDisplays = new[] { new HelpScreenDisplay { miniGameType = type, display = RunnerScene.Child(go, "HelpDisplay"), titleText = RunnerScene.Child(go, "HelpTitle").AddComponent<Text>() } };
        // Kept hidden until a hint is bought, as the scene keeps it.
        game.helpScreen.gameObject.SetActive(false);
        RunnerScene.Fill(game.helpScreen, 1);
        RunnerScene.Fill(scene, 1);
        own(game);
        RunnerScene.Fill(game, 1);
        RunnerScene.Fill(game.characterInstructionUi, 1);
        RunnerScene.Fill(game.buyHintUi, 1);
        game.goButton.gameObject.AddComponent<BoxCollider2D>();
        RunnerScene.Fill(game.goButton, 1);
        return game;
    }

    static GameObject ScalePoint(GameObject prefabs, string name)
    {
        ProtractorScalePoint point = RunnerScene.Child(prefabs, name).AddComponent<ProtractorScalePoint>();
        RunnerScene.Fill(point, 1);
        point.highlightRangeMin.localPosition = new Vector3(0f, -0.1f, 0f);
        point.highlightRangeMax.localPosition = new Vector3(0f, 0.1f, 0f);
        point.textMeshes = new[] { RunnerScene.Child(point.gameObject, "Text").AddComponent<TextMesh>() };
        point.angleTextTransforms = new[] { point.textMeshes[0].transform };
        return point.gameObject;
    }

    ExplosivesExpertScene(ExplosivesExpertCurriculumLevel[] levels)
    {
        GameObject root = new GameObject("ExplosivesExpert");
        GameObject prefabs = RunnerScene.Child(root, "Prefabs");
        prefabs.SetActive(false);
        game = Shared<MiniGameExplosivesExpertSceneController, ExplosivesExpertMiniGameController>(root, MiniGameType.ExplosivesExpert, g =>
        {
            g.curriculumLevels = levels;
            g.majorScalePrefab = ScalePoint(prefabs, "Major");
            g.minorScalePrefab = ScalePoint(prefabs, "Minor");
            g.protractorDisplayRoot = RunnerScene.Child(g.gameObject, "Protractor", new Vector3(0f, -3f, 0f)).transform;
            GameObject pivot = RunnerScene.Child(g.gameObject, "RocketPivot", new Vector3(0f, -3f, 0f));
            g.rocket = rocket = RunnerScene.Child(pivot, "Rocket").AddComponent<Rocket>();
            rocket.onlyFireTouchMoveInBounds = false;
            BoxCollider2D body = rocket.gameObject.AddComponent<BoxCollider2D>();
            body.offset = new Vector2(0f, 1f);
            body.size = new Vector2(1f, 2f);
            rocket.rocketFx = RunnerScene.Child(rocket.gameObject, "Fx").AddComponent<RocketFx>();
            rocket.rocketFx.particles = new[] { RunnerScene.Child(rocket.gameObject, "Flame").AddComponent<ParticleSystem>() };
            rocket.rocketFx.sprites = new[] { RunnerScene.Child(rocket.gameObject, "Glow").AddComponent<SpriteRenderer>() };
        }, "sfx_minigames_rocket_go:sfx", "sfx_minigames_rocket_correct:sfx", "sfx_minigame_rocket_wrong:sfx", "sfx_minigames_generic_tap:sfx",
            "sfx_minigames_generic_release:sfx", "sfx_minigames_rocket_move:sfx_loop");
        camera = root.GetComponentInChildren<Camera>();
    }
}
