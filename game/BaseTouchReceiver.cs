/*
 * Base for objects that receive touch events. In Start it finds a TouchController in the scene and
 * registers itself once, and subclasses override the empty virtual handlers.
 */
using UnityEngine;

/// <summary>
/// Receival class for a UI abstracted object.
/// </summary>
///
public class BaseTouchReceiver : MonoBehaviour, ITouchable 
{
    protected TouchController touchController;

	public bool onlyFireTouchMoveInBounds = true;
	public bool onlyFireTouchEndInBounds = true;
	protected bool _receiveTouches = true;

	public virtual void Start()
	{
		//Do a Find if we don't have a touch controller and register
		touchController = (TouchController)FindObjectOfType(typeof(TouchController));
		// No registration happens when the scene has no TouchController.
		if (touchController && !touchController.IsRegistered(this))
			touchController.Register(this);
	}

	/// <summary>
	/// Backed by _receiveTouches, which is true by default; subclasses may override the property.
	/// </summary>
	public virtual bool CanReceiveTouch
	{
		get
		{
			return _receiveTouches;
		}
		set
		{
			_receiveTouches = value;
		}
	}

	public virtual void OnTouchBegin(TouchData touch) {}
	public virtual void OnTouchEnd(TouchData touch) {}
	public virtual void OnTouchCancelled(TouchData touch) {}
	public virtual void OnTouchMove(TouchData touch) {}
	public virtual void OnTouchStationary(TouchData touch) {}
	public virtual void OnTouchMoveOutside(TouchData touch) {}

	public virtual void OnTouchDisabled() {}
	public virtual void OnTouchEnabled() {}
	
}
