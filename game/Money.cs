/*
 * A draggable note or coin with a money value. Start records its base position and scale, which
 * Reset and the drop-miss tween return to. Picking it up disables its collider, scales it by
 * pickedUpScale, and plays a note or coin sound. Releasing it checks for overlap with the
 * MoneyTargetArea layer: a hit hands the piece to that area, and a miss tweens it back to its base
 * position and scale.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// Money
/// extends: Draggable <see cref="Draggable.cs"/>
/// </summary>
////////////////////////////////////////////////////////////////////////////////
public class Money : Draggable
{
    ////////////////////////////////////////////////////////////////////////////
    // PUBLIC MEMBERS
    ////////////////////////////////////////////////////////////////////////////

    public float value;
    public Vector3 pickedUpScale = Vector3.one;

    ////////////////////////////////////////////////////////////////////////////
    // PRIVATE MEMBERS
    ////////////////////////////////////////////////////////////////////////////

    BoxCollider2D boxCollider = null;

    Vector3 basePosition;
    Vector3 baseScale;

    ////////////////////////////////////////////////////////////////////////////
    // PROPERTIES
    ////////////////////////////////////////////////////////////////////////////

    public BoxCollider2D Collider { get { return boxCollider; } }

    public Vector3 BaseScale { get { return baseScale; } }

    ////////////////////////////////////////////////////////////////////////////
    // METHODS
    ////////////////////////////////////////////////////////////////////////////

    ////////////////////////////////////////////////////////////////////////////
    // Awake <see cref="Draggable"/>
    ////////////////////////////////////////////////////////////////////////////
    public void Awake()
    {
        // Puts the piece on the "Money" layer whatever layer the scene gave it.
        gameObject.layer = LayerMask.NameToLayer("Money");

        boxCollider = GetComponent<BoxCollider2D>();
    }

    ////////////////////////////////////////////////////////////////////////////
    // Start <see cref="Draggable"/>
    ////////////////////////////////////////////////////////////////////////////
    public override void Start()
    {
        base.Start();

        // Recorded in Start, after Awake, as the rest position that Reset and a missed drop return
        // to.
        basePosition = transform.position;
        baseScale = transform.localScale;
    }

    public void Reset()
    {
        transform.position = basePosition;
        transform.localScale = baseScale;
    }

    ////////////////////////////////////////////////////////////////////////////
    // OnTouchBegin <see cref="Draggable"/>
    ////////////////////////////////////////////////////////////////////////////
    public override void OnTouchBegin(TouchData touch)
    {
        base.OnTouchBegin(touch);
        
        // The collider stays off while the piece is dragged and is turned on again on release.
        boxCollider.enabled = false;

        iTween.Stop(gameObject);
        // The picked-up scale is the base scale multiplied component by component by
        // pickedUpScale, so a piece already scaled by a stack still grows from its base size.
        iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(baseScale.x * pickedUpScale.x, baseScale.y * pickedUpScale.y, baseScale.z * pickedUpScale.z), "time", 0.5f));

        // Values above 1 use the note sound. A value of 1 or less, including the 1 coin, uses the
        // coin sound.
        if (value > 1)
        {
            AudioManager.Play("sfx_minigames_money_notesup");
        }
        else if (value <= 1)
        {
            AudioManager.Play("sfx_minigames_money_coinup");
        }
    }

    ////////////////////////////////////////////////////////////////////////////
    // OnTouchEnd <see cref="Draggable"/>
    ////////////////////////////////////////////////////////////////////////////
    public override void OnTouchEnd(TouchData touch)
    {
        base.OnTouchEnd(touch);

        boxCollider.enabled = true;

        if (value > 1)
        {
            AudioManager.Play("sfx_minigames_money_notesdown");
        }
        else if (value <= 1)
        {
            AudioManager.Play("sfx_minigames_money_coindown");
        }

        // Tests the collider's bounds rectangle against the MoneyTargetArea layer only. The
        // collider found must carry a MoneyTargetArea component.
        var collidedWith = Physics2D.OverlapArea(boxCollider.bounds.min, boxCollider.bounds.max, 1 << LayerMask.NameToLayer("MoneyTargetArea"));
        if (collidedWith != null)
        {
            collidedWith.GetComponent<MoneyTargetArea>().AddMoney(this, true);
        }
        else
        {
            // Stops the pick-up scale tween so it cannot fight the return tweens.
            iTween.Stop(gameObject);
            iTween.MoveTo(gameObject, iTween.Hash("position", basePosition, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
            iTween.ScaleTo(gameObject, iTween.Hash("scale", baseScale, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
        }
    }
}
