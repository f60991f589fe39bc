/*
 * Collects dropped Money pieces into one stack per denomination and keeps a running total.
 * MoneyChangedEvent is raised after every add and every remove. Each piece goes to the
 * moneyTargets transform that matches its value, offset by stackOffset times the number of pieces
 * of that value. Dragging a captured piece removes it again through its DragStartEvent. When the
 * add tween ends, the piece is parented to the area and the hand display does a short squash.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Pairs a money value with a transform. Used for the stack slots here and for the controller's
/// hand stack.
/// </summary>
[Serializable]
public class MoneyTargetPair
{
    public float moneyValue;
    public Transform targetTransform;
}

////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// Money Target Area
/// extends: MonoBehaviour <see cref="MonoBehaviour.cs"/>
/// </summary>
////////////////////////////////////////////////////////////////////////////////
public class MoneyTargetArea : MonoBehaviour
{
    ////////////////////////////////////////////////////////////////////////////
    // PUBLIC MEMBERS
    ////////////////////////////////////////////////////////////////////////////

    [SerializeField]
    public MoneyTargetPair[] moneyTargets;
    public Transform moneyTransform;

    public GameObject handDisplay;

    /// <summary>
    /// Distance between pieces in the same stack, multiplied by each piece's position in the count.
    /// </summary>
    public Vector3 stackOffset = Vector3.zero;
    public float handDownScale = 0.95f;

    ////////////////////////////////////////////////////////////////////////////
    // PRIVATE MEMBERS
    ////////////////////////////////////////////////////////////////////////////
    
    float capturedMoneyTotal = 0f;

    List<Money> capturedMoney = new List<Money>();

    public event Action<float> MoneyChangedEvent = (a) => { };

    /// <summary>
    /// Cached value that is refreshed only by GetMoney, which both AddMoney and RemoveMoney call.
    /// </summary>
    public float CapturedMoneyTotal { get { return capturedMoneyTotal; } }
    public List<Money> CapturedMoney { get { return capturedMoney; } }

    ////////////////////////////////////////////////////////////////////////////
    // METHODS
    ////////////////////////////////////////////////////////////////////////////
	
    ////////////////////////////////////////////////////////////////////////////
    // GetMoney <see cref="MoneyTargetArea"/>
    // description: returns the value of money captured within this money target area
    ////////////////////////////////////////////////////////////////////////////
    public float GetMoney()
    {
        // Sums the captured pieces from scratch each time. With no pieces, the total is 0.
        var capturedMoneyCount = capturedMoney.Count;
        var money = 0f;
        for (var i = 0; i < capturedMoneyCount; i++)
        {
            money += capturedMoney[i].value;
        }

        capturedMoneyTotal = money;

        return money;
    }

    ////////////////////////////////////////////////////////////////////////////
    // AddMoney <see cref="MoneyTargetArea"/>
    ////////////////////////////////////////////////////////////////////////////
    public void AddMoney(Money money, bool animate = true)
    {
        // The piece is added before counting, so the count includes it. With a stackOffset of (0,
        // 0.05, 0), the first 20 note sits at +0.05 and the second at +0.10.
        capturedMoney.Add(money);
        // GetTransformTargetForMoneyValue returns null when no pair matches, so every denomination
        // in play needs a pair in moneyTargets.
        var targetTransform = GetTransformTargetForMoneyValue(money.value);
        var capturedMoneyValueCount = GetCapturedMoneyValueCount(money.value);
        var position = targetTransform.position + capturedMoneyValueCount * stackOffset;
        // The piece's base scale multiplied component by component by the slot's local scale.
        var scale = new Vector3(money.BaseScale.x * targetTransform.localScale.x, money.BaseScale.y * targetTransform.localScale.y, money.BaseScale.z * targetTransform.localScale.z);
        if (animate)
        {
            iTween.Stop(money.gameObject);
            // Only the animated path reaches OnMoneyAddAnimationComplete, which reparents the
            // piece and bounces the hand. An instant add skips both.
            iTween.MoveTo(money.gameObject, iTween.Hash("position", position, "time", 0.5f, "easetype", iTween.EaseType.easeOutCirc, "oncomplete", "OnMoneyAddAnimationComplete", "oncompletetarget", gameObject, "oncompleteparams", money));
            iTween.ScaleTo(money.gameObject, iTween.Hash("scale", scale, "time", 0.5f, "easetype", iTween.EaseType.easeInBack));
        }
        else
        {
            money.transform.position = position;
            money.transform.localScale = scale;
        }

        // Removed in RemoveMoney, so a piece reacts to being dragged out only while it is
        // captured.
        money.DragStartEvent += OnMoneyDragStart;

        MoneyChangedEvent(GetMoney());
    }

    ////////////////////////////////////////////////////////////////////////////
    // RemoveMoney <see cref="MoneyTargetArea"/>
    ////////////////////////////////////////////////////////////////////////////
    public void RemoveMoney(Money money, bool animate = true)
    {
        // Reparents to moneyTransform while keeping the world position, which undoes the parenting
        // done after the add tween.
        money.transform.SetParent(moneyTransform, true);
        capturedMoney.Remove(money);
        if (animate)
        {
            var pickedUpScale = new Vector3(money.BaseScale.x * money.pickedUpScale.x, money.BaseScale.y * money.pickedUpScale.y, money.BaseScale.z * money.pickedUpScale.z);
            iTween.Stop(money.gameObject);
            iTween.ScaleTo(money.gameObject, iTween.Hash("scale", pickedUpScale, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad));
        }
        else
        {
            money.transform.localScale = Vector3.one;
        }

        money.DragStartEvent -= OnMoneyDragStart;

        MoneyChangedEvent(GetMoney());
    }

    public void ResetCapturedMoney()
    {
        // Iterates over a copy because RemoveMoney removes each piece from the list being reset.
        var capturedMoney = new List<Money>(this.capturedMoney);
        var capturedMoneyCount = capturedMoney.Count;
        for (var i = 0; i < capturedMoneyCount; i++)
        {
            capturedMoney[i].Reset();

            RemoveMoney(capturedMoney[i], false);
        }
    }

    public void OnMoneyDragStart(Draggable money)
    {
        RemoveMoney(money.GetComponent<Money>(), true);
    }

    private Transform GetTransformTargetForMoneyValue(float value)
    {
        var moneyTargetsLength = moneyTargets.Length;
        for (var i = 0; i < moneyTargetsLength; i++)
        {
            // Uses a tolerant float comparison, so a value such as 0.5 still matches after float
            // rounding.
            if (Mathf.Approximately(moneyTargets[i].moneyValue, value))
            {
                return moneyTargets[i].targetTransform;
            }
        }

        return null;
    }

    private int GetCapturedMoneyValueCount(float value)
    {
        var capturedMoneyCount = capturedMoney.Count;
        var count = 0;
        for (var i = 0; i < capturedMoneyCount; i++)
        {
            if (Mathf.Approximately(capturedMoney[i].value, value))
            {
                count += 1;
            }
        }

        return count;
    }

    /// <summary>
    /// iTween calls this with the piece as its parameter. The hand squashes to handDownScale over
    /// 0.175 seconds and returns to full size after a 0.175-second delay.
    /// </summary>
    void OnMoneyAddAnimationComplete(object money)
    {
        ((Money)money).transform.SetParent(transform, true);

        iTween.Stop(handDisplay);
        iTween.ScaleTo(handDisplay, iTween.Hash("scale", new Vector3(handDownScale, handDownScale, handDownScale), "time", 0.175f));
        iTween.ScaleTo(handDisplay, iTween.Hash("scale", Vector3.one, "time", 0.175f, "delay", 0.175f));
    }
}
