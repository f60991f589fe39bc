// The accountant's mini-game: the wage read from the instruction, paid in notes and coins dragged into the hand.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test loads the accountant mini-game through AccountantScene. It reads the wage from the
/// speech bubble as text, the way a player would, and pays by dragging pieces of money to Hand,
/// where the hand's catch area is expected to be.
/// </summary>
public class AccountantTests : GameTest
{
    static readonly Vector3 Hand = new Vector3(4f, 0f, 0f);

    /// <summary>
    /// Registers the scene and loads the accountant mini-game at the given curriculum level. It
    /// then runs 0.2 s of frames so the scene's setup has happened before Current is read.
    /// </summary>
    static AccountantScene Start(int level)
    {
        AccountantScene.Register();
        AccountantScene.Load("MiniGame_AccountantScene", MiniGameType.Accountant, level);
        Run(0.2f);
        return AccountantScene.Current;
    }

    /// <summary>The wage the instruction asks for, worked out as a player would.</summary>
    static double Wage(AccountantScene scene)
    {
        string text = scene.game.characterInstructionUi.speechBubbleText.text;
        // Pulls every number, whole or decimal, from the instruction in reading order.
        // InvariantCulture keeps the dot as the decimal separator whatever the machine's locale.
        double[] n = Regex.Matches(text, @"\d+(\.\d+)?").Select(m => double.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray();
        // Three wordings are handled. A worked-hours instruction multiplies its first two numbers,
        // e.g. 8 and 7.5 give 60. An extra given as a percentage of a sum gives n[0]*n[1]/100,
        // e.g. 200 and 10 give 20. Anything else is a sum plus a percentage rise, e.g. 200 and 10
        // give 220.
        if (text.StartsWith("Pay the extra.\nWorked "))
        {
            return n[0] * n[1];
        }
        return text.StartsWith("Pay the extra ") ? n[0] * n[1] / 100 : n[0] * (1 + n[1] / 100);
    }

    /// <summary>
    /// Greedy payment: walks a copy of the money list in its order, dragging each piece no larger
    /// than what is still owed and subtracting its value. The 0.001 slack keeps float rounding from
    /// skipping a piece equal to the remainder. The first test's total check relies on this landing
    /// exactly on the wage.
    /// </summary>
    static void Pay(AccountantScene scene, double amount)
    {
        foreach (Money m in scene.money.ToArray())
        {
            if (m.value <= amount + 0.001)
            {
                AccountantScene.Drag(m.transform.position, Hand);
                amount -= m.value;
            }
        }
    }

    /// <summary>
    /// Steps the engine 0.1 s at a time until the condition holds, for at most 200 steps (20 s of
    /// game time). The final assert fails the test if the cap is reached first.
    /// </summary>
    static void Until(Func<bool> done)
    {
        for (int frames = 0; !done() && frames < 200; frames++)
        {
            Engine.Step(0.1f);
        }
        Assert.True(done());
    }

    static string Total(AccountantScene scene)
    {
        return scene.game.runningTotalText.text;
    }

    [Fact]
    public void TheWagePaidInNotesAndCoinsIsHandedOverAndTheGameGoesBack()
    {
        AccountantScene scene = Start(0);
        // A freshly loaded game has nothing in the hand. Dragging the £20 note in then raises the
        // running total by its value and fills the go button.
        Assert.Equal("£0.00", Total(scene));
        Money twenty = scene.money.First(m => m.value == 20f);
        Vector3 home = twenty.transform.position;
        AccountantScene.Drag(home, Hand);
        Assert.Equal("£20.00", Total(scene));
        Assert.True(scene.game.goButton.IsFull);
        // The waits let each drag settle. A note dragged out of the hand to a point below it takes
        // its value off the total and is back at its starting position 0.6 s later.
        Run(0.6f);
        AccountantScene.Drag(twenty.transform.position, new Vector3(0f, -4f, 0f));
        Assert.Equal("£0.00", Total(scene));
        Run(0.6f);
        Assert.Equal(home, twenty.transform.position);

        // The real wage is then paid with the greedy Pay, and the total must show it to two
        // decimals with a pound sign, e.g. a wage of 62.5 shows as £62.50.
        double wage = Wage(scene);
        Pay(scene, wage);
        Assert.Equal("£" + wage.ToString("0.00", CultureInfo.InvariantCulture), Total(scene));
        // After go, the hand is still open at 0.9 s and closed by 1.1 s. At that point every
        // captured piece is hidden, and the first hand money object is shown only when the wage is
        // 50 or more.
        scene.game.OnGoButtonPressed();
        Run(0.9f);
        Assert.False(scene.game.handClosed.activeSelf);
        Run(0.2f);
        Assert.True(scene.game.handClosed.activeSelf);
        Assert.All(scene.hand.CapturedMoney, m => Assert.False(m.gameObject.activeSelf));
        Assert.True(scene.game.handMoneyObjects[0].targetTransform.gameObject.activeSelf == wage >= 50);
        // Within 4.6 s of go, the game has recorded success, asked for the title scene and raised
        // the accountant's highest curriculum level to 1.
        Run(3.5f);
        Assert.True(ApplicationModel.RunnerGameModel.lastMiniGameSuccess);
        Assert.Equal("TitleScene", SceneManager.LevelToLoad);
        Assert.Equal(1, ApplicationModel.SaveData.mgHighestCurriculumLevel[(int)MiniGameType.Accountant]);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    public void UnderpayingBringsTheLawsuitAndTheHintPaysTheWageTheInstructionStates(int level)
    {
        // Four seeds per level. The seed seed*7+level gives each level and seed its own
        // instruction, e.g. level 2 with seed 3 uses 23.
        for (int seed = 1; seed <= 4; seed++)
        {
            UnityEngine.Random.InitState(seed * 7 + level);
            AccountantScene scene = Start(level);
            // Gives the player currency before the hint is bought further down the loop.
            ApplicationModel.RunnerGameModel.TotalCurrency = 100;
            // Only the last piece in the money list goes into the hand; it is expected to fall
            // short of every wage tried, so go brings the lawsuit failure.
            AccountantScene.Drag(scene.money.Last().transform.position, Hand);
            scene.game.OnGoButtonPressed();
            Until(() => scene.game.failAnimator.gameObject.activeSelf);
            Assert.True(scene.game.failAnimator.GetBool("law_suit_anim"));
            Until(() => scene.game.buyHintUi.gameObject.activeSelf);
            // The fail animation is gone by the time the buy-hint screen shows.
            Assert.False(scene.game.failAnimator.gameObject.activeSelf);

            // Buying the hint empties the hand. Playing from the help screen then lets the hint
            // pay on its own, and once the replay button shows, the captured total must match the
            // wage parsed from the text to three decimal places.
            scene.game.buyHintUi.OnBuyEventConfirmPressed();
            Assert.Equal("£0.00", Total(scene));
            scene.game.helpScreen.OnPlayPressed();
            Until(() => scene.game.helpScreen.replayButton.activeSelf);
            Assert.Equal(Wage(scene), scene.hand.CapturedMoneyTotal, 3);
        }
    }

    [Fact]
    public void OverpayingVoidsThePayment()
    {
        AccountantScene scene = Start(0);
        // The first three pieces in list order are expected to exceed level 0's wage. Overpaying
        // brings the void animation, not the lawsuit.
        for (int i = 0; i < 3; i++)
        {
            AccountantScene.Drag(scene.money[i].transform.position, Hand);
        }
        scene.game.OnGoButtonPressed();
        Until(() => scene.game.failAnimator.gameObject.activeSelf);
        Assert.True(scene.game.failAnimator.GetBool("void_anim"));
        Assert.False(scene.game.failAnimator.GetBool("law_suit_anim"));
    }
}
