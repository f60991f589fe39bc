/*
 * Drags its object after a touch: OnTouchBegin records the finger and the grab offset, OnTouchMove
 * stores that finger's position, and Update moves the object there through Camera.main each frame
 * while dragging. DragStartEvent and DragStopEvent fire as the drag starts and stops.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Transform))]
public class Draggable : BaseTouchReceiver
{
	public Vector3 dragOffset                        = Vector3.zero;
	public float screenDepth                         = 10f;
	public event Action<Draggable> DragStartEvent    = a => {};
	public event Action<Draggable> DragStopEvent     = a => {};

	protected Vector3 dragPos;
	protected int touchDragFingerId;
	protected bool _isDragging;

	public override void Start()
	{
		base.Start();

		touchDragFingerId = -1;
	}

	public bool isDragging { get { return _isDragging; } }

	protected virtual void DragUpdatePosition(Vector3 pos)
	{
		Vector3 screenPoint    = Camera.main.WorldToScreenPoint(transform.position);
		// The object is always placed screenDepth units from the camera, whatever its depth was
		// before.
		screenPoint.z          = screenDepth;
		screenPoint.x          = pos.x;
		screenPoint.y          = pos.y;
		transform.position     = Camera.main.ScreenToWorldPoint(screenPoint + dragOffset);
	}

	protected virtual void StartDrag(Vector3 pos)
	{
		dragPos          = pos;
		// Keeps the grab point: an object at screen (300,200) with a touch at (290,190) gives an
		// offset of (10,10), which is added back each frame so the object doesn't jump under the
		// finger.
		dragOffset       = Camera.main.WorldToScreenPoint(transform.position) - pos;
		dragOffset.z     = 0f;
		_isDragging      = true;

		DragStartEvent(this);
	}

	protected virtual void StopDrag()
	{
		touchDragFingerId     = -1;
		_isDragging           = false;

		DragStopEvent(this);
	}

	public override void OnTouchBegin(TouchData touch)
	{
		touchDragFingerId = touch.fingerId;
		StartDrag(new Vector3(touch.position.x, touch.position.y));
	}

	public override void OnTouchEnd(TouchData touch)
	{
		StopDrag();
	}

	public override void OnTouchMove(TouchData touch)
	{
		if (touch.fingerId == touchDragFingerId)
		{
			dragPos = touch.position;
		}
	}

	public virtual void Update()
	{
		if (_isDragging)
		{
			DragUpdatePosition(dragPos);
		}
	}

	public override void OnTouchEnabled() {}
	public override void OnTouchDisabled() {}
}
