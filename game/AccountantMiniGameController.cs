/*
 * Runs the accountant money mini game, in which the player must drop the right amount of money
 * into a MoneyTargetArea. SetUpGoal picks a target amount for the current curriculum level and
 * shows the matching instruction, reading settings from the level chosen by
 * AssignCurrentCurriculumLevel. Init also reads that level, so it must already be assigned when
 * Init runs. Each add or remove in the area raises MoneyChangedEvent, which refreshes the running
 * total here. The go button waits one second and then resolves the answer. CheckIfCorrect compares
 * the area's total with the target: success moves the money into the hand stack, failure plays an
 * animation and then offers the hint purchase. PlayHint splits the target into notes and coins and
 * tweens them into the area one after another.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// Mini Games Controller
/// extends: MiniGameController <see cref="MiniGameController.cs"/>
/// </summary>
////////////////////////////////////////////////////////////////////////////////
public class AccountantMiniGameController : MiniGameController
{
    ////////////////////////////////////////////////////////////////////////////
    // CONSTANTS
    ////////////////////////////////////////////////////////////////////////////

    const string INSTRUCTION_TEXT_STANDARD_FORMAT = "Pay the extra.\nWorked {0}hrs at £{1} per hour.";
    const string RUNNING_TOTAL_TEXT_FORMAT = "£{0}";

    ////////////////////////////////////////////////////////////////////////////
    // PUBLIC MEMBERS
    ////////////////////////////////////////////////////////////////////////////

    public AccountantCurriculumLevel[] curriculumLevels;

    public GameObject totalTextContainer;
    public GameObject goButtonObject;

    public Text runningTotalText;

    public Transform moneyHintMoveTarget;

    public GameObject handOpen;
    public GameObject handClosed;

    public Animator failAnimator;

    public MoneyTargetPair[] handMoneyObjects;

    public float hintMoneyMoveTime = 1f;
    public float hintMoneyDelayTime = 1f;

    ////////////////////////////////////////////////////////////////////////////
    // PRIVATE MEMBERS
    ////////////////////////////////////////////////////////////////////////////

    AccountantCurriculumLevel curriculumLevel = null;

    float moneyTarget = -1f;

    MoneyTargetArea moneyTargetArea = null;

    /// <summary>
    /// Maps each denomination value to the Money pieces of that value found under this object.
    /// PlayHint takes the first N pieces of each list, so every denomination the hint uses must
    /// have a key here with enough pieces behind it.
    /// </summary>
    Dictionary<float, List<Money>> moneyDenominationsDict = new Dictionary<float, List<Money>>();

    ////////////////////////////////////////////////////////////////////////////
    // METHODS
    ////////////////////////////////////////////////////////////////////////////
	
    ////////////////////////////////////////////////////////////////////////////
    // Init <see cref="MiniGameController"/>
    ////////////////////////////////////////////////////////////////////////////
    public override void Init()
    {
        base.Init();

        // Takes the first MoneyTargetArea found in the scene. Every later step that reads or
        // changes the captured money goes through this reference.
        moneyTargetArea = FindObjectOfType<MoneyTargetArea>();

        // hand money stack
        {
            handOpen.SetActive(true);
            handClosed.SetActive(false);

            goButtonObject.SetActive(true);

            var handMoneyStackLength = handMoneyObjects.Length;
            for (var i = 0; i < handMoneyStackLength; i++)
            {
                // The hand-stack objects stay hidden until a correct answer reveals them.
                handMoneyObjects[i].targetTransform.gameObject.SetActive(false);
            }
        }

        // populate money denominations dict
        {
            var moneyObjects = GetComponentsInChildren<Money>();
            for (var i = 0; i < moneyObjects.Length; i++)
            {
                // Pieces with the same value share one list, because the key is the value itself.
                if (!moneyDenominationsDict.ContainsKey(moneyObjects[i].value))
                {
                    moneyDenominationsDict.Add(moneyObjects[i].value, new List<Money>());
                }

                moneyDenominationsDict[moneyObjects[i].value].Add(moneyObjects[i]);
            }
        }

        // total hud
        {
            // curriculumLevel is null until AssignCurrentCurriculumLevel runs, so reading it here
            // depends on that call coming first.
            if (curriculumLevel.includeRunningTotal)
            {
                runningTotalText.gameObject.SetActive(true);

                // Starts the display at "£0.00".
                UpdateRunningTotalText(0f);
            }
            else
            {
                // Only this branch hides the container. When the running total is shown, the
                // container is left as it was set up in the scene.
                totalTextContainer.gameObject.SetActive(false);

                runningTotalText.gameObject.SetActive(false);
            }
        }

        // event hookups
        {
            // Removed again in OnDestroy.
            moneyTargetArea.MoneyChangedEvent += OnMoneyChanged;
        }
    }

    ////////////////////////////////////////////////////////////////////////////
    // OnDestroy <see cref="MiniGameController"/>
    ////////////////////////////////////////////////////////////////////////////
    public override void OnDestroy()
    {
        // event unhooks
        {
            // The area can still be null if the object is destroyed before Init has found it.
            if (moneyTargetArea != null)
            { 
                moneyTargetArea.MoneyChangedEvent -= OnMoneyChanged;
            }
        }

        base.OnDestroy();
    }

    ////////////////////////////////////////////////////////////////////////////
    // AssignCurrentCurriculumLevel <see cref="MiniGameController"/>
    ////////////////////////////////////////////////////////////////////////////
    protected override void AssignCurrentCurriculumLevel()
    {
        // Keeps the index inside the array. For example, with 5 levels, index 7 uses level 4 and
        // index -1 uses level 0.
        curriculumLevel = curriculumLevels[Mathf.Clamp(currentCurriculumLevelIndex, 0, curriculumLevels.Length - 1)];
    }

    ////////////////////////////////////////////////////////////////////////////
    // SetUpGoal <see cref="MiniGameController"/>
    ////////////////////////////////////////////////////////////////////////////
    protected override void SetUpGoal()
    {
        // Every value starts at 0, so the values a level does not use reach UpdateInstructionText
        // as 0.
        var emptyFloat = 0f;

        var hours = emptyFloat;
        var rate = emptyFloat;
        var fee = emptyFloat;
        var feePercentage = emptyFloat;

        // Level 1: overtime
        if (currentCurriculumLevelIndex == 0)
        {
            var possibleHoursArray = new int[] { 2, 4, 5, 10 };                                                 // hours random between 2, 4, 5, or 10
            // Picks one of the listed hours with equal chance, because the int Range has an
            // exclusive upper bound equal to the array length.
            hours = possibleHoursArray[UnityEngine.Random.Range(0, possibleHoursArray.Length)];
            // The rate is a random value in the level's range, passed through Utility.ToNearest
            // with hourlyRateFactor, with hourlyRatePlusN added afterwards. For example, 5 hours
            // at a rate of 12 gives a target of 60.
            rate = Utility.ToNearest(Random.Range(curriculumLevel.hourlyRateRangeMin, curriculumLevel.hourlyRateRangeMax), curriculumLevel.hourlyRateFactor) + curriculumLevel.hourlyRatePlusN;
            moneyTarget = hours * rate;
        }

        // Level 2: hourly rounding
        else if (currentCurriculumLevelIndex == 1)
        {
            var possibleHoursArray = new int[] { 2, 3, 4, 5, 10 };                                              // hours random between 2, 3, 4, 5, or 10
            hours = possibleHoursArray[UnityEngine.Random.Range(0, possibleHoursArray.Length)];
            var possibleHourlyRateArray = new int[] { 15, 25, 35 };                                             // hourlyRate random between 15, 25, 35 
            rate = possibleHourlyRateArray[UnityEngine.Random.Range(0, possibleHourlyRateArray.Length)];
            // For example, 3 hours at 25 gives a target of 75.
            moneyTarget = hours * rate;
        }

        // Level 3
        else if (currentCurriculumLevelIndex == 2)
        {
            // Both the hour range and the rate settings come from the level asset set in the
            // Inspector.
            hours = Random.Range(curriculumLevel.minHours, curriculumLevel.maxHours);                                                                                                 // random Between hour ranges in Inspector
            rate = Utility.ToNearest(Random.Range(curriculumLevel.hourlyRateRangeMin, curriculumLevel.hourlyRateRangeMax), curriculumLevel.hourlyRateFactor) + curriculumLevel.hourlyRatePlusN;
            moneyTarget = hours * rate;
        }

        // Level 4: base pay percentage
        else if (currentCurriculumLevelIndex == 3)
        {
            fee = Utility.ToNearest(Random.Range(curriculumLevel.hourlyRateRangeMin, curriculumLevel.hourlyRateRangeMax), curriculumLevel.hourlyRateFactor);
            var possibleExtraFeeArray = new float[] { 0.1f, 0.2f, 0.5f };                                                                                                                                                                       // extraFeeRand between 10%, 20%, 50%
            feePercentage = possibleExtraFeeArray[UnityEngine.Random.Range(0, possibleExtraFeeArray.Length)];                                                                               
            // At this level the target is only the extra amount, not the fee. For example, a fee
            // of 40 at 20% gives a target of 8.
            moneyTarget = fee * feePercentage;
        }

        // Level 5: backpay
        else if (currentCurriculumLevelIndex == 4)
        {
            var possibleExtraFeeArray = new float[] { 0.1f, 0.2f, 0.5f };                                       // extraFeeRand between 10%, 20%, 50%
            feePercentage = possibleExtraFeeArray[UnityEngine.Random.Range(0, possibleExtraFeeArray.Length)];

            var roundTo = 0f;
            // Exact comparison works here because feePercentage was copied from these same float
            // literals. A fee rounded to 5 for 10% and 20%, or to 1 for 50%, keeps the extra
            // amount payable in the available denominations.
            if (feePercentage == 0.1f || feePercentage == 0.2f)
            {
                roundTo = 5;
            }
            else if (feePercentage == 0.5f)
            {
                roundTo = 1;
            }
            fee = Utility.ToNearest(Random.Range(curriculumLevel.hourlyRateRangeMin, curriculumLevel.hourlyRateRangeMax), roundTo);

            // The target is the fee plus its increase. For example, a fee of 45 at 20% gives 45 +
            // 9 = 54.
            moneyTarget = fee + (fee * feePercentage);
        }

        // update instruction text
        {
            UpdateInstructionText(hours, rate, fee, feePercentage);
        }
    }

    protected void UpdateInstructionText(float hours, float rate, float fee, float feePercentage)
    {
        // Levels 0 to 2 share the hours-and-rate sentence. An index above 4 matches no branch and
        // keeps the previous text.
        if (currentCurriculumLevelIndex < 3)
        {
            // The "##.00" format drops a leading zero, so a rate of 7.5 shows as "7.50" and a rate
            // of 0.5 shows as ".50".
            instructionText = string.Format(INSTRUCTION_TEXT_STANDARD_FORMAT, hours, rate.ToString("##.00"));
        }
        else if (currentCurriculumLevelIndex == 3)
        {
            // The percentage is shown as a whole number: 0.2 becomes 20. The "##" format prints
            // the fee with no decimals.
            instructionText = "Pay the extra " + ((int)(feePercentage * 100)) + "% of their" + " £" + fee.ToString("##") + " fee.";
        }
        else if (currentCurriculumLevelIndex == 4)
        {
            instructionText = "The extra earned £" + fee.ToString("##.00") + " yesterday. Pay them " + ((int)(feePercentage * 100)) + "% more today.";
        }

        // The same text is used as the help screen title and as the character's speech.
        helpScreenTitleText = instructionText;
        characterInstructionUi.SetSpeechText(instructionText);
    }

    protected void UpdateRunningTotalText(float total)
    {
        // The "##0.00" format always keeps one digit before the point, so 0 shows as "£0.00" and
        // 7.5 shows as "£7.50".
        runningTotalText.text = string.Format(RUNNING_TOTAL_TEXT_FORMAT, total.ToString("##0.00"));
    }

    ////////////////////////////////////////////////////////////////////////////
    // CheckIfCorrect <see cref="MiniGameController"/>
    ////////////////////////////////////////////////////////////////////////////
    protected override bool CheckIfCorrect()
    {
        // This is exact float equality. For example, a target of 54 passes only when the captured
        // pieces add up to exactly 54.
        return moneyTargetArea.CapturedMoneyTotal == moneyTarget;
    }

    ////////////////////////////////////////////////////////////////////////////
    // OnSolutionSuccess <see cref="MiniGameController"/>
    ////////////////////////////////////////////////////////////////////////////
    protected override void OnSolutionSuccess()
    {
        // hand the captured money over
        {
            // Each captured piece is hidden and replaced by the first hand-stack object with an
            // exactly equal moneyValue. Several pieces of the same value all reveal that same
            // single object.
            var capturedMoneyCount = moneyTargetArea.CapturedMoney.Count;
            for (var i = 0; i < capturedMoneyCount; i++)
            {
                moneyTargetArea.CapturedMoney[i].gameObject.SetActive(false);

                var handMoneyStackLength = handMoneyObjects.Length;
                for (var j = 0; j < handMoneyStackLength; j++)
                {
                    if (moneyTargetArea.CapturedMoney[i].value == handMoneyObjects[j].moneyValue)
                    {
                        handMoneyObjects[j].targetTransform.gameObject.SetActive(true);
                        break;
                    }
                }
            }

            // Swaps to the closed hand once the payment has moved across.
            handOpen.SetActive(false);
            handClosed.SetActive(true);
        }
        
        AudioManager.Play("sfx_minigames_money_correct");

        // The base success handling runs after the money has moved and the sound has started.
        base.OnSolutionSuccess();
    }

    ////////////////////////////////////////////////////////////////////////////
    // OnSolutionFail <see cref="MiniGameController"/>
    ////////////////////////////////////////////////////////////////////////////
    protected override void OnSolutionFail()
    {
        PlayFailVo();

        var animationTrigger = string.Empty;
        var animationStateName = string.Empty;
        // Paying too much plays the "void" animation. A total that is not above the target,
        // meaning underpayment, plays "law_suit".
        if (moneyTargetArea.CapturedMoneyTotal > moneyTarget)
        {
            animationTrigger = "void_anim";
            animationStateName = "void";
        }
        else
        {
            animationTrigger = "law_suit_anim";
            animationStateName = "law_suit";
        }

        failAnimator.gameObject.SetActive(true);
        // The callback hides the fail animator and shows the buy-hint UI with BUY_HINT_AMOUNT.
        // AnimationUtility decides when it runs, using the named state on "Base Layer".
        AnimationUtility.PlayAnimationUsingTriggerWithCallback(failAnimator, animationTrigger, animationStateName, () =>
            {
                failAnimator.gameObject.SetActive(false);
                ShowBuyHintUI(BUY_HINT_AMOUNT);
            }, this, "Base Layer");
    }

    ////////////////////////////////////////////////////////////////////////////
    // ResetHint <see cref="MiniGameController"/>
    ////////////////////////////////////////////////////////////////////////////
    public override void ResetHint()
    {
        // Undoes the visual changes made by OnSolutionSuccess: the hand opens, the stack hides,
        // and the captured pieces become visible again.
        base.ResetHint();

        // hand stacks
        {
            handOpen.SetActive(true);
            handClosed.SetActive(false);

            var handMoneyStackLength = handMoneyObjects.Length;
            for (var i = 0; i < handMoneyStackLength; i++)
            {
                handMoneyObjects[i].targetTransform.gameObject.SetActive(false);
            }

            // return money back from money target
            {
                var capturedMoneyCount = moneyTargetArea.CapturedMoney.Count;
                for (var i = 0; i < capturedMoneyCount; i++)
                {
                    moneyTargetArea.CapturedMoney[i].gameObject.SetActive(true);
                }

                // Moves each captured piece back to its start position and scale, then empties the
                // area's list.
                moneyTargetArea.ResetCapturedMoney();
            }
        }
    }

    ////////////////////////////////////////////////////////////////////////////
    // PlayHint <see cref="MiniGameController"/>
    ////////////////////////////////////////////////////////////////////////////
    public override void PlayHint()
    {
        base.PlayHint();

        // Greedy breakdown from the largest denomination to the smallest. For example, 67.5 gives
        // 1×50, 0×20, 1×10, 1×5, 2×1 and 1×0.5, which leaves 0. Any remainder below 0.5 is
        // dropped.
        var remainder = moneyTarget;

        // m: available money denominations: 50, 20, 10, 5, 1, 0.50
        var m_50Count = Mathf.FloorToInt(remainder / 50f);
        remainder -= 50f * m_50Count;

        var m_20Count = Mathf.FloorToInt(remainder / 20f);
        remainder -= 20f * m_20Count;

        var m_10Count = Mathf.FloorToInt(remainder / 10f);
        remainder -= 10f * m_10Count;

        var m_5Count = Mathf.FloorToInt(remainder / 5f);
        remainder -= 5f * m_5Count;

        var m_1Count = Mathf.FloorToInt(remainder / 1f);
        remainder -= 1f * m_1Count;

        var m_050Count = Mathf.FloorToInt(remainder / 0.5f);
        remainder -= 0.5f * m_050Count;

        // Uses the first pieces of each denomination list. A missing key, or too few pieces for a
        // count, throws here.
        var streamOfMoney = new List<Money>();

        for (var i = 0; i < m_50Count; i++)
        {
            streamOfMoney.Add(moneyDenominationsDict[50][i]);
        }

        for (var i = 0; i < m_20Count; i++)
        {
            streamOfMoney.Add(moneyDenominationsDict[20][i]);
        }

        for (var i = 0; i < m_10Count; i++)
        {
            streamOfMoney.Add(moneyDenominationsDict[10][i]);
        }

        for (var i = 0; i < m_5Count; i++)
        {
            streamOfMoney.Add(moneyDenominationsDict[5][i]);
        }

        for (var i = 0; i < m_1Count; i++)
        {
            streamOfMoney.Add(moneyDenominationsDict[1][i]);
        }

        for (var i = 0; i < m_050Count; i++)
        {
            streamOfMoney.Add(moneyDenominationsDict[0.5f][i]);
        }
        
        // Each piece starts hintMoneyDelayTime after the one before it and moves for
        // hintMoneyMoveTime. When its move ends, iTween calls OnHintMoneyMoveComplete on this
        // object and passes that piece.
        var delay = 0f;

        // start per-note lerp
        {
            var streamLength = streamOfMoney.Count;
            for (var i = 0; i < streamLength; i++)
            {
                iTween.MoveTo(streamOfMoney[i].gameObject, iTween.Hash("position", moneyHintMoveTarget.position, "time", hintMoneyMoveTime, "delay", delay, "oncomplete", "OnHintMoneyMoveComplete", "oncompletetarget", gameObject, "oncompleteparams", streamOfMoney[i]));
                delay += hintMoneyDelayTime;
            }
        }

        // Adds one more gap after the last start. For example, 3 pieces with a 1-second delay
        // start at 0, 1 and 2, so OnHelpScreenComplete runs at 4 seconds, after the last move ends
        // at 3 with the default move time.
        delay += hintMoneyDelayTime;

        Utility.PerformAction(this, delay, OnHelpScreenComplete);
    }

    ////////////////////////////////////////////////////////////////////////////
    // OnHintMoneyMoveComplete <see cref="AccountantMiniGameController"/>
    ////////////////////////////////////////////////////////////////////////////
    private void OnHintMoneyMoveComplete(object money)
    {
        // Goes through the normal AddMoney path. The piece is tweened into its stack and
        // MoneyChangedEvent updates the running total, just as if the player had dropped it.
        moneyTargetArea.AddMoney((Money)money, true);
    }

    ////////////////////////////////////////////////////////////////////////////
    // OnGoButtonPressed <see cref="MiniGameController"/>
    ////////////////////////////////////////////////////////////////////////////
    public override void OnGoButtonPressed()
    {
        AudioManager.Play("sfx_minigames_money_go");

        // The answer is resolved one second after the sound plays, and the go button is hidden
        // only after that.
        Utility.PerformAction(this, 1f, () =>
        {
            ResolveSolution();

            goButtonObject.SetActive(false);
        });
    }

    ////////////////////////////////////////////////////////////////////////////
    // OnMoneyChanged <see cref="AccountantMiniGameController"/>
    ////////////////////////////////////////////////////////////////////////////
    public void OnMoneyChanged(float newMoney)
    {
        // Runs on every add or remove in the area, including those made by the hint. The text is
        // updated even when it is hidden.
        UpdateRunningTotalText(newMoney);

        // The first change also calls OnFirstInteraction while the base flag isFirstInteraction is
        // set.
        if (isFirstInteraction)
        {
            OnFirstInteraction();
        }
    }
}
