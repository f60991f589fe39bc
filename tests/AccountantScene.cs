// The engine's part of MiniGame_AccountantScene: the parts every mini-game shares (ExplosivesExpertScene.Shared)
// and the desk: 8 × £50, 2 × £20, £10, £5, 4 × £1 and 50p in rows on the left (z 0), the open hand on the right
// (x 4, z 1).
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Scenes = UnityEngine.SceneManagement.SceneManager;

public class AccountantScene
{
    public static readonly float[] Values = { 50f, 20f, 10f, 5f, 1f, 0.5f };
    /// <summary>
    /// Counts pairs with Values by index: 8 pieces of 50, 2 of 20, one each of 10 and 5, 4 of 1 and
    /// one of 0.5. That makes 17 pieces worth 459.5 in all.
    /// </summary>
    static readonly int[] Counts = { 8, 2, 1, 1, 4, 1 };
    /// <summary>
    /// Set each time the factory installed by Register is called.
    /// </summary>
    public static AccountantScene Current;
    public AccountantMiniGameController game;
    public MoneyTargetArea hand;
    /// <summary>
    /// Filled in creation order: row by row from 50 down to 0.5, and left to right within a row.
    /// </summary>
    public readonly List<Money> money = new List<Money>();

    public static void Register()
    {
        Engine.Scenes["MiniGame_AccountantScene"] = () => Current = new AccountantScene();
    }

    /// <summary>Loads a mini-game's scene directly, at the curriculum level saved for it, as the runner leaves it.</summary>
    public static void Load(string scene, MiniGameType type, int level)
    {
        // Type and level are saved before LoadScene, and then the engine runs one Step of 0.05.
        ApplicationModel.RunnerGameModel.lastMiniGameType = type;
        ApplicationModel.SaveData.SetMiniGameCurriculumLevel(type, level);
        Scenes.LoadScene(scene);
        Engine.Step(0.05f);
    }

    /// <summary>A finger put down on the piece at from, moved to to and lifted there.</summary>
    public static void Drag(Vector3 from, Vector3 to)
    {
        // Both ends are turned into screen pixels through Camera.main, because touches are given
        // in screen coordinates.
        Vector3 a = Camera.main.WorldToScreenPoint(from), b = Camera.main.WorldToScreenPoint(to);
        // Each phase goes in its own frame: press at from, move to to, stay there for one frame,
        // then lift at to.
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Began, a.x, a.y));
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Moved, b.x, b.y));
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Stationary, b.x, b.y));
        TouchScene.Frame(TouchScene.Finger(TouchPhase.Ended, b.x, b.y));
    }

    static AccountantCurriculumLevel Level(float min, float max, float factor)
    {
        return new AccountantCurriculumLevel { hourlyRateRangeMin = min, hourlyRateRangeMax = max, hourlyRateFactor = factor };
    }

    AccountantScene()
    {
        // Shared builds the common mini-game parts on a new object. The lambda adds the desk to
        // the controller it is given, and it fills money and hand during this constructor.
        game = ExplosivesExpertScene.Shared<MiniGameAccountantSceneController, AccountantMiniGameController>(new GameObject("Accountant"), MiniGameType.Accountant, g =>
        {
            // There are five curriculum levels, each a range of hourly rates and a factor. For
            // example, the fourth gives rates from 20 to 100 with factor 10.
            g.curriculumLevels = new[] { Level(5f, 10f, 1f), Level(5f, 10f, 1f), Level(5f, 10f, 0.5f), Level(20f, 100f, 10f), Level(20f, 60f, 1f) };
            GameObject cash = RunnerScene.Child(g.gameObject, "Money");
            for (int v = 0; v < Values.Length; v++)
            {
                for (int i = 0; i < Counts[v]; i++)
                {
                    // Row v sits at y = 3 − 1.1·v and piece i at x = −6.2 + 0.7·i. So the eight
                    // £50 pieces run from x −6.2 to −1.3 on y 3, and the 50p row lies at y −2.5.
                    GameObject piece = RunnerScene.Child(cash, "£" + Values[v], new Vector3(-6.2f + 0.7f * i, 3f - 1.1f * v, 0f));
                    // A 0.6 square collider on 0.7 spacing leaves 0.1 between neighbours, so the
                    // boxes of adjacent pieces never overlap.
                    piece.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
                    Money m = piece.AddComponent<Money>();
                    m.value = Values[v];
                    m.onlyFireTouchMoveInBounds = m.onlyFireTouchEndInBounds = false;
                    money.Add(m);
                }
            }
            hand = RunnerScene.Child(g.gameObject, "Hand", new Vector3(4f, 0f, 1f)).AddComponent<MoneyTargetArea>();
            hand.gameObject.layer = LayerMask.NameToLayer("MoneyTargetArea");
            // The box reaches 1.5 either side of the hand in x and 2.5 in y.
            hand.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(3f, 5f);
            hand.moneyTransform = cash.transform;
            hand.handDisplay = RunnerScene.Child(hand.gameObject, "HandDisplay");
            hand.stackOffset = new Vector3(0f, 0.1f, -0.01f);
            // There is one stack point per value, in the order of Values. They sit 0.5 apart, from
            // x −1.25 for 50 to 1.25 for 0.5, relative to the hand, at z −1.
            hand.moneyTargets = Values.Select((v, i) => new MoneyTargetPair { moneyValue = v, targetTransform = RunnerScene.Child(hand.gameObject, "Stack" + v, new Vector3(-1.25f + 0.5f * i, 0f, -1f)).transform }).ToArray();
            g.moneyHintMoveTarget = RunnerScene.Child(g.gameObject, "HintTarget", new Vector3(4f, 0f, 0f)).transform;
            g.handClosed = RunnerScene.Child(g.gameObject, "HandClosed");
            g.failAnimator = RunnerScene.Child(g.gameObject, "Fail").AddComponent<Animator>();
            g.failAnimator.gameObject.SetActive(false);
            // One Paid object per value sits under HandClosed, paired by moneyValue in the same
            // order as the stacks.
            g.handMoneyObjects = Values.Select(v => new MoneyTargetPair { moneyValue = v, targetTransform = RunnerScene.Child(g.handClosed, "Paid" + v).transform }).ToArray();
        });
        // This runs after Shared returns, so goButtonObject takes whatever goButton the setup left
        // on the controller.
        game.goButtonObject = game.goButton.gameObject;
    }
}
