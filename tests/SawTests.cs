// The laser saw and the plank it cuts: the saw dragged between its limits and its cut animation; the plank's
// mesh between its limits and its split into two.
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using static RunnerScene;

public class SawTests : GameTest
{
    /// <summary>A saw at (0, 2) between limits at x -4 and 4, cutting down to y -1; its blades spin about x at 10.</summary>
    static Saw BuildSaw()
    {
        // Engine.Build fills this from inside its callback, so it starts null and is read only
        // after Build returns.
        Saw saw = null;
        Engine.Build(() =>
        {
            Camera cam = new GameObject("Camera").AddComponent<Camera>();
            cam.orthographic = true;
            cam.tag = "MainCamera";
            // The camera sits 10 units back on z so that screen drags in the first test map onto
            // the saw's plane at z 0.
            cam.transform.position = new Vector3(0f, 0f, -10f);
            new GameObject("TouchController").AddComponent<TouchController>();
            GameObject bench = new GameObject("Bench");
            saw = Child(bench, "Saw", new Vector3(0f, 2f, 0f)).AddComponent<Saw>();
            // A drag is expected to move the saw only when it starts on the saw, so the saw gets a
            // 2 by 1 collider for the drag to hit.
            saw.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(2f, 1f);
            saw.leftLimit = Child(bench, "SawLeft", new Vector3(-4f, 2f, 0f)).transform;
            saw.rightLimit = Child(bench, "SawRight", new Vector3(4f, 2f, 0f)).transform;
            saw.sawDownCutPosition = Child(bench, "CutDown", new Vector3(0f, -1f, 0f)).transform;
            Fill(saw, 1);
            foreach (TheJiggler2 blade in new[] { saw.sawRotator, saw.blurRotator })
            {
                // With worldPositionStays false the blades take the display's position, so they
                // ride down and up with the display during the cut.
                blade.transform.SetParent(saw.sawDisplay.transform, false);
                blade.rotation = blade.continuousRot = true;
                // The second test expects this speed of 10 to double to 20 while cutting and to
                // return to 10 afterwards.
                blade.RotSpeed = new Vector3(10f, 0f, 0f);
            }
        });
        // Lets the scene run briefly before any test drags or cuts.
        Run(0.2f);
        return saw;
    }

    /// <summary>A plank from x -5 to 5 (its limits), 0.2 lost to a cut, under a table.</summary>
    static WoodMesh Plank()
    {
        WoodMesh wood = null;
        Engine.Build(() =>
        {
            // The plank sits at x -5 under Table, so the left limit at local 0 is at world -5 and
            // the right limit at local 10 is at world 5.
            wood = Child(new GameObject("Table"), "Plank", new Vector3(-5f, 0f, 0f)).AddComponent<WoodMesh>();
            wood.leftLimit = Child(wood.gameObject, "Left").transform;
            wood.rightLimit = Child(wood.gameObject, "Right", new Vector3(10f, 0f, 0f)).transform;
            wood.leftCutSprite = Child(wood.gameObject, "LeftCut").AddComponent<SpriteRenderer>();
            wood.rightCutSprite = Child(wood.gameObject, "RightCut").AddComponent<SpriteRenderer>();
            wood.material = new Material(Shader.Find("Standard"));
            // The split tests remove this 0.2 around each cut point, 0.1 on either side.
            wood.cutSize = 0.2f;
        });
        // One step lets the plank build its mesh, which Span and UVs read.
        Engine.Step(0.05f);
        return wood;
    }

    /// <summary>
    /// World-space renderer bounds, so the asserts read plank ends in scene units.
    /// </summary>
    static Bounds Span(WoodMesh wood)
    {
        return wood.GetComponent<MeshRenderer>().bounds;
    }

    [Fact]
    public void TheSawFollowsADragWithinItsLimitsSetsAndReportsItsPlaceAlongThemAndShowsItsLaser()
    {
        Saw saw = BuildSaw();
        // At 76.8 pixels a unit the 338-pixel move is about 4.4 units, which the right limit cuts
        // to 4.
        StuntWomanScene.Drag(512f, 537.6f, 850f);
        Assert.Equal(4f, saw.transform.position.x, 3);
        Assert.Equal(2f, saw.transform.position.y, 3);
        // This starts at 819.2 (512 + 4 × 76.8), where the saw now is, and moves −119.2 pixels:
        // (307.2 − 119.2) / 76.8 = 188 / 76.8 ≈ 2.448.
        StuntWomanScene.Drag(819.2f, 537.6f, 700f);
        Assert.Equal(188f / 76.8f, saw.transform.position.x, 3);

        // Fraction 0.25 of the span from −4 to 4 gives −4 + 0.25 × 8 = −2; GetPosition(−1) is
        // expected to give the left limit rather than −12.
        saw.SetPosition(0.25f);
        Assert.Equal(-2f, saw.transform.position.x, 3);
        Assert.Equal(-4f, saw.GetPosition(-1f).x, 4);
        saw.ShowLaser(true);
        Assert.True(saw.laserDisplay.activeSelf);
        saw.ShowLaser(false);
        Assert.False(saw.laserDisplay.activeSelf);
    }

    [Fact]
    public void TheCutTakesTheSawDownAndUpWithItsBladesSpinningFasterAndParticlesInTheWoodThenCallsBack()
    {
        Saw saw = BuildSaw();
        // The blade holds still before the cut, even though continuousRot is set.
        Quaternion blade = saw.sawRotator.transform.rotation;
        Run(0.2f);
        Assert.Equal(blade, saw.sawRotator.transform.rotation);
        bool done = false;
        saw.DoCutAnimation(() => done = true, true);
        Assert.True(saw.IsAnimating);
        Assert.False(saw.CanReceiveTouch);
        Assert.Equal(20f, saw.sawRotator.RotSpeed.x);
        Assert.True(saw.blurRotator.gameObject.activeSelf);
        // Times below add up from the start of the cut: down at −1 by 1.6 s and still there at 2.9
        // s, particles stopped and rising at 3.1 s, back at 2 with the callback run by 4.1 s.
        Run(0.2f);
        Assert.True(saw.cutParticles.isPlaying);
        Assert.NotEqual(blade, saw.sawRotator.transform.rotation);
        Run(1.4f);
        Assert.Equal(-1f, saw.sawDisplay.transform.position.y, 3);
        Run(1.3f);
        Assert.True(saw.cutParticles.isPlaying);
        Assert.Equal(-1f, saw.sawDisplay.transform.position.y, 3);
        Run(0.2f);
        Assert.False(saw.cutParticles.isPlaying);
        Assert.True(saw.sawDisplay.transform.position.y > -1f);
        Assert.False(done);
        Run(1.0f);
        Assert.True(done);
        Assert.Equal(2f, saw.sawDisplay.transform.position.y, 3);
        Assert.False(saw.IsAnimating);
        Assert.True(saw.CanReceiveTouch);
        // After the cut the blade speed is back to 10, the rotator is disabled and the blur is
        // hidden.
        Assert.Equal(10f, saw.sawRotator.RotSpeed.x);
        Assert.False(saw.sawRotator.enabled);
        Assert.False(saw.blurRotator.gameObject.activeSelf);
    }

    [Fact]
    public void ThePlankIsBuiltBetweenItsLimitsAndSplitsIntoTwoPlanksWhoseTextureFollowsTheCut()
    {
        WoodMesh wood = Plank();
        Assert.Equal(-5f, Span(wood).min.x, 4);
        Assert.Equal(5f, Span(wood).max.x, 4);
        Assert.Equal(1f, Span(wood).size.y, 4);
        // Four vertices, with the left pair at u 0 and the right pair at u 1.
        Assert.Equal(new[] { 0f, 1f, 0f, 1f }, wood.UVs.Select(uv => uv.x));
        Assert.False(wood.leftCutSprite.gameObject.activeSelf);

        // Fraction 0.3 puts the cut at −5 + 0.3 × 10 = −2, so the cut width removes −2.1 to −1.9
        // and the u values meet at 0.29 and 0.31.
        WoodMesh[] pieces = wood.SplitIntoTwo(0.3f);
        Engine.Step(0.05f);
        // Unity's bool conversion is false for a destroyed object, so this passes only once the
        // step has destroyed the original plank.
        Assert.False(wood);
        Assert.All(pieces, p => Assert.Equal("Table", p.transform.parent.name));
        Assert.Equal(-5f, Span(pieces[0]).min.x, 4);
        Assert.Equal(-2.1f, Span(pieces[0]).max.x, 4);
        Assert.Equal(-1.9f, Span(pieces[1]).min.x, 4);
        Assert.Equal(5f, Span(pieces[1]).max.x, 4);
        Assert.Equal(new[] { 0f, 0.29f, 0f, 0.29f }, pieces[0].UVs.Select(uv => (float)System.Math.Round(uv.x, 4)));
        Assert.Equal(new[] { 0.31f, 1f, 0.31f, 1f }, pieces[1].UVs.Select(uv => (float)System.Math.Round(uv.x, 4)));
        Assert.True(pieces[0].leftCutSprite.gameObject.activeSelf);
        // Each piece's cut sprite is expected 0.5 in from its cut edge: −2.1 − 0.5 and −1.9 + 0.5.
        Assert.Equal(-2.6f, pieces[0].leftCutSprite.transform.position.x, 4);
        Assert.True(pieces[1].rightCutSprite.gameObject.activeSelf);
        Assert.Equal(-1.4f, pieces[1].rightCutSprite.transform.position.x, 4);
    }

    [Fact]
    public void ACutPlankCutAgainMeetsItsOtherPartAtTheCutWithTheTextureUnstretched()
    {
        WoodMesh right = Plank().SplitIntoTwo(0.3f)[1];
        Engine.Step(0.05f);
        // The right piece runs from −1.9 to 5, so 0.5 cuts at −1.9 + 0.5 × 6.9 = 1.55, leaving
        // edges at 1.45 and 1.65.
        WoodMesh[] pieces = right.SplitIntoTwo(0.5f);
        Engine.Step(0.05f);
        Assert.Equal(-1.9f, Span(pieces[0]).min.x, 4);
        Assert.Equal(1.45f, Span(pieces[0]).max.x, 4);
        Assert.Equal(1.65f, Span(pieces[1]).min.x, 4);
        Assert.Equal(5f, Span(pieces[1]).max.x, 4);
        // Texture keeps the first plank's 0.1 u per unit: 0.31 + (1.45 + 1.9) × 0.1 = 0.645 and
        // 0.31 + (1.65 + 1.9) × 0.1 = 0.665.
        Assert.Equal(0.645f, pieces[0].UVs[1].x, 4);
        Assert.Equal(0.665f, pieces[1].UVs[0].x, 4);
        // This middle piece has cuts at both ends, so both its cut sprites show.
        Assert.True(pieces[0].leftCutSprite.gameObject.activeSelf && pieces[0].rightCutSprite.gameObject.activeSelf);
    }
}
