// The key grip's mini-game: weights dragged onto the rig's plates to balance the camera.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Scenes = UnityEngine.SceneManagement.SceneManager;

public class KeyGripTests : GameTest
{
    /// <summary>
    /// Left and Right are the plate centres brought forward to z 0; Apart is the 0.9 spacing
    /// between weights dropped together.
    /// </summary>
    static readonly Vector3 Left = new Vector3(-3f, -1f, 0f), Right = new Vector3(3f, -1f, 0f), Apart = new Vector3(0.9f, 0f, 0f);

    /// <summary>
    /// Seeding Unity's Random before the scene is built makes the camera mass and weight values
    /// repeat for a given seed. The exact-sum searches in the tests rely on this. The 0.2 s run
    /// lets the scene set itself up.
    /// </summary>
    static KeyGripScene Start(int level, int seed = 1)
    {
        UnityEngine.Random.InitState(seed);
        KeyGripScene.Register();
        AccountantScene.Load("MiniGame_KeyGripScene", MiniGameType.KeyGrip, level);
        Run(0.2f);
        return KeyGripScene.Current;
    }

    static float CameraMass(KeyGripScene scene)
    {
        // The mass is read back from its label, so exact equality with weight sums depends on the
        // label's text round-tripping the value.
        return float.Parse(scene.game.cameraMassText.text);
    }

    static List<Weight> Weights(KeyGripScene scene)
    {
        return scene.game.GetComponentsInChildren<Weight>().ToList();
    }

    /// <summary>Drags the weights onto the plate, side by side, and lets a frame see them land.</summary>
    static void Put(Vector3 plate, params Weight[] weights)
    {
        for (int i = 0; i < weights.Length; i++)
        {
            // The offset centres the row on the plate: two weights land at -0.45 and +0.45 in x,
            // three at -0.9, 0 and +0.9, and a single weight at the centre.
            AccountantScene.Drag(weights[i].transform.position, plate + (i - (weights.Length - 1) / 2f) * Apart);
        }
        // One short frame after the drags lets the detectors register the weights before the
        // caller asserts.
        Engine.Step(0.05f);
    }

    /// <summary>Runs frames of dt seconds until done, for 20 seconds at most.</summary>
    static void Until(Func<bool> done, float dt = 0.1f)
    {
        // The frame cap is 20 / dt, which is 200 frames at 0.1 s and 400 at 0.05 s. The final
        // assert fails the test if the condition never held.
        for (int frames = 0; !done() && frames < 20f / dt; frames++)
        {
            Engine.Step(dt);
        }
        Assert.True(done());
    }

    [Fact]
    public void TwoWeightsMakingTheCamerasMassBalanceTheRigAndTheGameGoesBack()
    {
        KeyGripScene scene = Start(1);
        float camera = CameraMass(scene);
        List<Weight> weights = Weights(scene);
        Assert.Equal(5, weights.Count);
        // First throws if no two weights sum exactly to the camera mass, so the seed must yield
        // such a pair.
        Weight a = weights.First(w => weights.Any(b => b != w && w.mass + b.mass == camera));
        Put(Right, a, weights.First(b => b != a && a.mass + b.mass == camera));
        Assert.True(scene.game.goButton.IsFull);
        // Weights on the right plate leave the camera's label unchanged; the tip-left test shows
        // that the left plate adds to it.
        Assert.Equal(camera.ToString(), scene.game.cameraMassText.text);

        scene.game.OnGoButtonPressed();
        Assert.False(scene.game.goButton.gameObject.activeSelf);
        Until(() => scene.game.correctScreenDisplay.activeSelf);
        Assert.True(scene.game.scalesAnimator.GetBool("correct"));
        Engine.Step(0.05f);
        // One more frame after the correct screen lets the success clip start playing.
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "sfx_minigames_camera_correct");
        // The game ends by requesting the title scene and recording the success on the runner
        // model.
        Until(() => SceneManager.LevelToLoad == "TitleScene");
        Assert.True(ApplicationModel.RunnerGameModel.lastMiniGameSuccess);
    }

    [Fact]
    public void ARunOnTheShippedFirstLevelMeetsTheKeyGripAWinCompletesTheMiniGameMissionAndTheRunMeetsAnotherCrewMember()
    {
        UnityEngine.Random.InitState(1);
        ApplicationModel.MINI_GAME_LOAD_ADDITIVE = true;
        RunnerScene.Register();
        KeyGripScene.Register();
        Scenes.LoadScene("RunnerScene");
        Run(0.5f);
        RunnerScene runner = RunnerScene.Current;
        runner.clipboard.OnClipboardHidePressed();
        // Single, counting inactive triggers too, asserts that the track holds exactly one key
        // grip crew member.
        MiniGameTrigger crewMember = runner.track.GetComponentsInChildren<MiniGameTrigger>(true).Single(t => t.miniGameType == MiniGameType.KeyGrip);
        Until(() => crewMember.gameObject.activeInHierarchy);
        Assert.True(crewMember.arrowAnimator.gameObject.activeSelf);
        // Short frames: at top speed a 0.1 s frame would step over the crew member.
        Until(() => Scenes.GetActiveScene().name == "MiniGame_KeyGripScene", 0.05f);
        KeyGripScene scene = KeyGripScene.Current;
        // A second lets the loaded game finish setting up before its mass and weights are read.
        Run(1f);
        float camera = CameraMass(scene);
        List<Weight> weights = Weights(scene);
        // The answer prefers a pair summing to the camera mass and falls back to one weight equal
        // to it. First throws if the seed offers neither.
        Put(Right, (from a in weights from b in weights where a != b && a.mass + b.mass == camera select new[] { a, b })
            .Concat(weights.Where(w => w.mass == camera).Select(w => new[] { w })).First());
        scene.game.OnGoButtonPressed();
        // The character running again shows that control went back to the runner after Go.
        Until(() => runner.character.IsRunning);
        Assert.True(runner.missions.MissionLevel.GetMissionByType(MissionType.MiniGame).IsComplete);
        // Waits until a crew member of another type appears on the track.
        Until(() => runner.track.GetComponentsInChildren<MiniGameTrigger>().Any(t => t.miniGameType != MiniGameType.KeyGrip), 0.05f);
        Assert.Empty(Engine.Exceptions);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    [InlineData(5)]
    public void AWeightOnTheCamerasSideTipsTheRigLeftAndTheHintBalancesIt(int level)
    {
        // Each level runs four seeds, computed as seed * 7 + level; level 2, for example, uses 30,
        // 37, 44 and 51.
        for (int seed = 4; seed <= 7; seed++)
        {
            KeyGripScene scene = Start(level, seed * 7 + level);
            // 100 coins is enough for the hint, so the confirm press below buys it.
            ApplicationModel.RunnerGameModel.TotalCurrency = 100;
            float camera = CameraMass(scene);
            // With the right plate empty, even the lightest weight on the camera's side makes that
            // side heavier.
            Weight lightest = Weights(scene).OrderBy(w => w.mass).First();
            Put(Left, lightest);
            Assert.Equal((camera + lightest.mass).ToString(), scene.game.cameraMassText.text);
            scene.game.OnGoButtonPressed();
            Until(() => scene.game.incorrectScreenDisplay.activeSelf);
            Assert.True(scene.game.scalesAnimator.GetBool("incorrect_left"));
            Until(() => scene.game.buyHintUi.gameObject.activeSelf);

            // Buying clears the left plate at once, before the help screen plays.
            scene.game.buyHintUi.OnBuyEventConfirmPressed();
            Assert.Equal(0f, scene.game.leftWeightDetector.CalculateTotalWeight());
            scene.game.helpScreen.OnPlayPressed();
            // The replay button shows once the hint's playback has finished. At that point the rig
            // must be level with weights on the right.
            Until(() => scene.game.helpScreen.replayButton.activeSelf);
            Assert.Equal(0f, scene.game.GetScaleWeightDifference());
            Assert.NotEqual(0f, scene.game.rightWeightDetector.CalculateTotalWeight());
        }
    }

    [Fact]
    public void ADoubleSidedLevelNeedsAWeightOnTheCamerasSide()
    {
        // Pass 0 leaves the camera's side empty and pass 1 adds the third weight. Each pass starts
        // a fresh scene with the default seed, so both passes see the same weights.
        for (int withLeft = 0; withLeft < 2; withLeft++)
        {
            // Level 4 is the fifth curriculum entry, the only one built double-sided.
            KeyGripScene scene = Start(4);
            float camera = CameraMass(scene);
            List<Weight> weights = Weights(scene);
            // Needs three distinct weights with a + b = camera + l; First throws if the seed gives
            // none.
            var answer = (from a in weights from b in weights from l in weights
                          where a != b && a != l && b != l && a.mass + b.mass == camera + l.mass select new { a, b, l }).First();
            Put(Right, answer.a, answer.b);
            if (withLeft == 1)
            {
                Put(Left, answer.l);
            }
            scene.game.OnGoButtonPressed();
            Until(() => scene.game.correctScreenDisplay.activeSelf || scene.game.incorrectScreenDisplay.activeSelf);
            Assert.Equal(withLeft == 1, scene.game.correctScreenDisplay.activeSelf);
            // Without the left weight the right side is heavier, which the animator reports as
            // incorrect_right.
            Assert.Equal(withLeft == 0, scene.game.scalesAnimator.GetBool("incorrect_right"));
        }
    }
}
