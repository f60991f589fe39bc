// The stunt double's number line: the ramp dragged by touches, Go, the bike's ride to a landing or a fall, the hint.
using System.Linq;
using System.Text.RegularExpressions;
using StandIn;
using UnityEngine;
using Xunit;

public class StuntWomanTests : GameTest
{
    /// <summary>The number in the instruction: where the right ramp must go, or the jump asked for.</summary>
    static int Asked(StuntWomanMiniGameController game)
    {
        // Takes the first run of digits in the speech bubble, so for the subtraction prompt it is
        // the jump length.
        return int.Parse(Regex.Match(game.characterInstructionUi.speechBubbleText.text, @"\d+").Value);
    }

    /// <summary>Drags the ramp by a finger to where the number line reads value.</summary>
    static void Drag(Ramp ramp, float value)
    {
        // The finger starts on the ramp's own screen x and ends at ScreenX(value); y 230.4 is the
        // screen row of world y -2. For value 40 the end is 128 + 7.68 × 40 = 435.2.
        StuntWomanScene.Drag(Camera.main.WorldToScreenPoint(ramp.transform.position).x, 230.4f, StuntWomanScene.ScreenX(value));
    }

    static float WorldX(float value)
    {
        // Maps a number-line value to world x: 0 gives -5, 50 gives 0, 100 gives 5, the two
        // limits.
        return value / 10f - 5f;
    }

    static void AssertAt(float x, float y, GameObject go)
    {
        Assert.Equal(x, go.transform.position.x, 3);
        Assert.Equal(y, go.transform.position.y, 3);
    }

    [Fact]
    public void TheRightRampDraggedWithinTheMarginAndGoFlyTheBikeAlongTheSuccessCurveWithFireworks()
    {
        StuntWomanMiniGameController game = StuntWomanScene.Load(0);
        int target = Asked(game);
        Assert.Equal(string.Format("Move the right ramp to {0:00}m to help me make the jump!", target), game.characterInstructionUi.speechBubbleText.text);
        Assert.Equal(0, target % 10);
        Assert.True(game.leftRamp.lockedRampDisplay.activeSelf);
        Assert.True(game.rightRamp.movableRampDisplay.activeSelf);
        ScalePoint[] points = game.scaleDisplay.GetComponentsInChildren<ScalePoint>();
        // The scale shows 11 points labelled 0 to 100 in tens, its ends on the limits at world x
        // -5 and 5.
        Assert.Equal(Enumerable.Range(0, 11).Select(i => (i * 10).ToString()), points.Select(p => p.textMeshes[0].text));
        Assert.Equal(-5f, points[0].transform.position.x, 3);
        Assert.Equal(5f, points[10].transform.position.x, 3);

        Quaternion wheel = game.rightRamp.wheels[0].rotation;
        // Target - 2 is at the edge of the margin of 2; the ramp stops there, yet the highlighted
        // point still reads the target.
        Drag(game.rightRamp, target - 2);
        Assert.Equal(WorldX(target - 2), game.rightRamp.transform.position.x, 3);
        Assert.Equal(target.ToString(), points.Single(p => p.highlightDisplay.activeSelf).textMeshes[0].text);
        Assert.True(Quaternion.Angle(wheel, game.rightRamp.wheels[0].rotation) > 1f);
        Assert.True(game.goButton.IsFull);

        game.OnGoButtonPressed();
        // From Go: fireworks are off at 1.4 s and on by 2.0 s with the bike still above y 1; the
        // completion count rises only by 2.7 s, when the bike rests on the success curve's last
        // point (5, -1.5).
        Run(1.4f);
        Assert.False(game.fireworks.activeSelf);
        Run(0.6f);
        Assert.True(game.fireworks.activeSelf);
        Assert.True(game.bike.transform.position.y > 1f);
        Assert.Equal(0, ApplicationModel.SaveData.mgCompleted[(int)MiniGameType.StuntWoman]);
        Run(0.7f);
        AssertAt(5f, -1.5f, game.bike);
        Assert.Equal(1, ApplicationModel.SaveData.mgCompleted[(int)MiniGameType.StuntWoman]);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AShortRampDropsTheBikeAtTheTargetExplodesAndTheBoughtHintSlidesTheRampThere()
    {
        // 150 is enough for the 100 the hint costs.
        ApplicationModel.RunnerGameModel.TotalCurrency = 150;
        StuntWomanMiniGameController game = StuntWomanScene.Load(1);
        int target = Asked(game);
        // Dragging past the line's left end leaves the ramp on the left limit, -5.
        Drag(game.rightRamp, -20f);
        Assert.Equal(-5f, game.rightRamp.transform.position.x, 3);

        game.OnGoButtonPressed();
        Run(2.1f);
        Assert.False(game.fireworks.activeSelf);
        Assert.True(game.explosion.isPlaying);
        Run(0.6f);
        // The bike comes down above the target's x at y -4, the fail curve's last y, not at the
        // ramp.
        AssertAt(WorldX(target), -4f, game.bike);
        Assert.False(game.buyHintUi.gameObject.activeSelf);
        Run(1.6f);
        Assert.True(game.buyHintUi.gameObject.activeSelf);
        Assert.Equal("100", game.buyHintUi.requiredCurrencyText.text);
        Assert.False(game.explosion.isPlaying);

        // Buying opens the help screen and puts the right ramp back on the right limit; after Play
        // the ramp's wheels are turning at about 1.5 s, and the replay button shows once the ramp
        // has reached the target.
        game.buyHintUi.OnBuyEventConfirmPressed();
        Assert.True(game.helpScreen.gameObject.activeSelf);
        Assert.Equal(5f, game.rightRamp.transform.position.x, 3);
        game.helpScreen.OnPlayPressed();
        Run(1.5f);
        Quaternion wheel = game.rightRamp.wheels[0].rotation;
        Engine.Step(0.05f);
        Assert.True(Quaternion.Angle(wheel, game.rightRamp.wheels[0].rotation) > 1f);
        Assert.False(game.helpScreen.replayButton.activeSelf);
        Run(1.05f);
        Assert.Equal(WorldX(target), game.rightRamp.transform.position.x, 3);
        Assert.True(game.helpScreen.replayButton.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Theory]
    [InlineData(4)]
    [InlineData(5)]
    public void TheSubtractionLevelLocksTheRightRampAndAsksForAHundredMinusTheLeftRampsValue(int level)
    {
        StuntWomanMiniGameController game = StuntWomanScene.Load(level);
        int jump = Asked(game);
        Assert.StartsWith("Move the left ramp to help me make a jump of", game.characterInstructionUi.speechBubbleText.text);
        Assert.True(game.rightRamp.lockedRampDisplay.activeSelf);
        // On these levels the right ramp stays on the right limit, 100 on the line, so a left ramp
        // at 100 - jump makes the asked jump.
        Drag(game.rightRamp, 60f);
        Assert.Equal(5f, game.rightRamp.transform.position.x, 3);

        Drag(game.leftRamp, 100 - jump);
        game.OnGoButtonPressed();
        Run(1.6f);
        Assert.True(game.fireworks.activeSelf);
    }

    [Fact]
    public void AValueJustOutsideTheMarginFails()
    {
        StuntWomanMiniGameController game = StuntWomanScene.Load(3);
        int target = Asked(game);
        // Target - 3 is one past the margin of 2 that every level of this scene has.
        Drag(game.rightRamp, target - 3);
        game.OnGoButtonPressed();
        Run(2.7f);
        Assert.False(game.fireworks.activeSelf);
        AssertAt(WorldX(target), -4f, game.bike);
    }
}
