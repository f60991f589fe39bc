// The engine's part of MiniGame_KeyGripScene: the parts every mini-game shares (ExplosivesExpertScene.Shared) and
// the rig: two trigger plates 3 wide at y -1 (left x -3, right x 3, z 1), five spawn points along y -3.5, the
// hint's drop points on the plates, and the weight prefabs (0.8 and, from 15 kg, 1 unit square) on layer "Weight".
using System.Linq;
using StandIn;
using UnityEngine;

/// <summary>
/// Builds the key grip mini-game's scene objects for the test engine. Register installs a factory
/// under the scene name, and that factory stores each new instance in Current, which is how tests
/// reach the controller after a load. The constructor hands ExplosivesExpertScene.Shared a callback
/// that fills the controller's fields. Those fields are the curriculum levels, weight prefabs kept
/// under an inactive parent, spawn transforms, the two detector plates and the hint's target
/// transforms.
/// </summary>
public class KeyGripScene
{
    public static KeyGripScene Current;
    public KeyGripMiniGameController game;

    public static void Register()
    {
        // Each load builds a fresh instance and overwrites Current, so a retry or reload replaces
        // the object tests hold.
        Engine.Scenes["MiniGame_KeyGripScene"] = () => Current = new KeyGripScene();
    }

    static KeyGripCurriculumLevel Level(float min, float max, bool doubleSided = false)
    {
        // Every level draws its random weights from 1 to 10; only the target range and the
        // double-sided flag vary between levels.
        return new KeyGripCurriculumLevel { minTargetWeight = min, maxTargetWeight = max, minRandomWeight = 1f, maxRandomWeight = 10f, doubleSided = doubleSided };
    }

    static Weight Prefab(GameObject prefabs, string name, float size)
    {
        GameObject go = RunnerScene.Child(prefabs, name);
        go.layer = LayerMask.NameToLayer("Weight");
        go.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<WeightCollsionAudioTrigger>();
        Weight weight = go.AddComponent<Weight>();
        weight.massText = RunnerScene.Child(go, "Mass").AddComponent<TextMesh>();
        weight.onlyFireTouchMoveInBounds = weight.onlyFireTouchEndInBounds = false;
        return weight;
    }

    static WeightDetector Plate(GameObject root, string name, float x)
    {
        BoxCollider2D box = RunnerScene.Child(root, name, new Vector3(x, -1f, 1f)).AddComponent<BoxCollider2D>();
        box.size = new Vector2(3f, 1f);
        // As a trigger, the plate does not physically block or push the weights that land on it.
        box.isTrigger = true;
        return box.gameObject.AddComponent<WeightDetector>();
    }

    KeyGripScene()
    {
        game = ExplosivesExpertScene.Shared<MiniGameKeyGripSceneController, KeyGripMiniGameController>(new GameObject("KeyGrip"), MiniGameType.KeyGrip, g =>
        {
            GameObject root = g.gameObject;
            g.curriculumLevels = new[] { Level(3f, 10f), Level(5f, 10f), Level(10f, 20f), Level(10f, 20f), Level(10f, 20f, true) };
            GameObject prefabs = RunnerScene.Child(root, "Prefabs");
            // Deactivating the parent keeps both prefab templates out of physics and rendering
            // while they serve as templates.
            prefabs.SetActive(false);
            g.weightPrefab = Prefab(prefabs, "Weight", 0.8f);
            g.weightLargePrefab = Prefab(prefabs, "WeightLarge", 1f);
            // x = -2.4 + 1.2 * i spaces the five spawns 1.2 apart and centres them on 0: -2.4,
            // -1.2, 0, 1.2 and 2.4.
            g.weightSpawnPositions = Enumerable.Range(0, 5).Select(i => RunnerScene.Child(root, "Spawn" + i, new Vector3(-2.4f + 1.2f * i, -3.5f, 0f)).transform).ToArray();
            g.leftWeightDetector = Plate(root, "LeftPlate", -3f);
            g.rightWeightDetector = Plate(root, "RightPlate", 3f);
            // Three right-side hint points sit at x 2, 3 and 4, all named HintRight; their order
            // follows the array.
            g.helpWeightRightMovePositions = new[] { 2f, 3f, 4f }.Select(x => RunnerScene.Child(root, "HintRight", new Vector3(x, -1f, 0f)).transform).ToArray();
            g.helpWeightLeftMovePosition = RunnerScene.Child(root, "HintLeft", new Vector3(-3f, -1f, 0f)).transform;
        }, "sfx_minigames_camera_correct:sfx");
    }
}
