/*
 * Routes touch and mouse input each frame to BaseTouchReceiver components. Update hands each
 * in-range finger to HandleTouch, or mouse button 0 to HandleClick when there are no touches. Both
 * paths raycast through IsTouchClaimedAtPosition, which leaves the object under the pointer in the
 * shared hit field. On a began phase the hit object is captured per finger id, and later phases go
 * to that captured object through SendTouchEvent even after the pointer leaves it. Unclaimed input
 * goes to the default handler delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TouchController : MonoBehaviour
{
	private const string onTouchBeginMessage       = "OnTouchBegin";
	private const string onTouchEndMessage         = "OnTouchEnd";
	private const string onTouchMoveMessage        = "OnTouchMove";
	private const string onTouchStationaryMessage  = "OnTouchStationary";
	/// <summary>
	/// Size of capturedTouchObjects with multi-touch on; finger ids of this value or more are
	/// dropped in Update.
	/// </summary>
	private const int MAX_CONCURRENT_TOUCHES       = 4;

	/// <summary>
	/// Called for input that no receiver claimed or captured, and for all input when
	/// alwaysExecDefaultHandler is set; the down handler fires at most once until an up resets
	/// touchSentToDefaultHandler.
	/// </summary>
	public System.Action<TouchData> defaultTouchDownHandler;
	public System.Action<TouchData> defaultTouchUpHandler;
	public System.Action<TouchData> defaultTouchMoveHandler;
	public System.Action<TouchData> defaultTouchStationaryHandler;

	public Manager<BaseTouchReceiver> registrants;
	/// <summary>
	/// -1 sets every bit, so by default all layers are raycast and every camera with a nonzero
	/// culling mask passes the SortedCameras filter.
	/// </summary>
	public LayerMask layerMask               = -1;
	public float raycastDepth                = 100f;
	/// <summary>
	/// When set, default handlers also run for claimed input, and a canvas under the pointer does
	/// not swallow it.
	/// </summary>
	public bool alwaysExecDefaultHandler;

	public bool touchEnabled                 = true;
	/// <summary>
	/// Set by CompletePrepareTouchEnabled, which OnEnable hands to Utility.PerformAction with 0.1f;
	/// Update does nothing while it is false.
	/// </summary>
	[HideInInspector]
	public bool prepareTouchEnabled;
	public bool enableMultiTouch;
	public bool showTouchRayDEBUG;

	/// <summary>
	/// Result of the last IsTouchClaimedAtPosition call; its target is nulled on a miss, so end and
	/// move events compare the captured object with what is under the pointer now.
	/// </summary>
	private HitData hit;
	/// <summary>
	/// Slot i holds the object captured by finger id i; mouse input uses slot 0.
	/// </summary>
	private GameObject[] capturedTouchObjects;
	private Vector3 lastTPos                 = Vector3.zero;
	/// <summary>
	/// Finger id of the most recent capture; UpdateMultiTouchSetting keeps that slot when shrinking
	/// to one.
	/// </summary>
	private int lastCapturedObjectId         = -1;
	private bool previousEnableMultiTouch;
	/// <summary>
	/// Shared by all fingers and the mouse: set when the down handler fires and cleared when the up
	/// handler runs.
	/// </summary>
	private bool touchSentToDefaultHandler;
	/// <summary>
	/// When true, input landing on a UI graphic is not passed to world objects, except the ends of
	/// input already in progress.
	/// </summary>
	public bool canvasConsumeTouch = true;
	GraphicRaycaster graphicRaycaster;

	public bool Register(BaseTouchReceiver obj)
	{
		return registrants.Register(obj);
	}

	public bool Unregister(BaseTouchReceiver obj)
	{
		return registrants.Unregister(obj);
	}

	public bool IsRegistered(BaseTouchReceiver obj)
	{
		return registrants.Contains(obj);
	}

	private bool _hasTouch;
	public bool HasTouch { get { return _hasTouch; } }

	/// <summary>
	/// Cameras that see at least one layer of layerMask, highest depth first, so cameras drawn on
	/// top are raycast first.
	/// </summary>
	public Camera[] SortedCameras
	{
		get
		{
			return Camera.allCameras.Where(c => (c.cullingMask & layerMask.value) != 0)
				.OrderByDescending(c => c.depth).ToArray();
		}
	}

	public void Awake()
	{
		registrants = new Manager<BaseTouchReceiver>();

		// With multi-touch off there is one slot, so only finger id 0 is handled.
		capturedTouchObjects = new GameObject[enableMultiTouch ? MAX_CONCURRENT_TOUCHES : 1];
		Input.multiTouchEnabled = enableMultiTouch;
		previousEnableMultiTouch = enableMultiTouch;

		graphicRaycaster = FindObjectOfType<GraphicRaycaster>();

		// Receivers present at Awake are registered here; receivers created later are registered
		// only through Register.
		var allTouchReceivers = FindObjectsOfType<BaseTouchReceiver>();

		foreach(var receiver in allTouchReceivers)
		{
			if(!IsRegistered(receiver))
			{
				Register(receiver);
			}
		}
	}

	public void OnDestroy()
	{
		registrants.Destroy();
	}

	private void Update()
	{
		if(!touchEnabled || !prepareTouchEnabled)
		{
			return;
		}

		_hasTouch = false;

		int touchCount = Input.touchCount;
		if (touchCount > 0)
		{
			Touch touch;

			for (int i = 0; i < touchCount; i++)
			{
				touch = Input.GetTouch(i);

				bool validTouch = touch.phase != TouchPhase.Canceled;
				// A finger id beyond the slot array, such as id 1 with multi-touch off, is ignored
				// entirely, including for HasTouch.
				if (touch.fingerId >= capturedTouchObjects.Length)
				{
					validTouch = false;
				}

				if (!_hasTouch && validTouch)
				{
					_hasTouch = true;
				}

				if (validTouch)
				{
					HandleTouch(touch);
				}
			}
		}
		else if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
		{
			// GetMouseButtonUp is included so the release frame still reaches HandleClick and
			// sends the end event.
			_hasTouch = true;
			HandleClick(0);
		}
		else // nothing happening, reset touch
		{
			_hasTouch = false;
		}

		UpdateMultiTouchSetting();
	}

	public void CompletePrepareTouchEnabled()
	{
		prepareTouchEnabled = true;
	}

	public void CaptureTouchObject(BaseTouchReceiver touchReceiver, int touchId, bool sendTouchEndMessageToPreviousCapture = false)
	{
		CaptureTouchObject(touchReceiver.gameObject, touchId, sendTouchEndMessageToPreviousCapture);
	}

	public void CaptureTouchObject(GameObject touchReceiver, int touchId, bool sendTouchEndMessageToPreviousCapture = false)
	{
		// An object already in this slot is released first, optionally with an end event.
		ClearCapturedTouchObject(touchId, sendTouchEndMessageToPreviousCapture);
		capturedTouchObjects[touchId] = touchReceiver;
		lastCapturedObjectId = touchId;
	}

	public void ClearCapturedTouchObject(int touchId, bool sendOnTouchEndMessage = false)
	{
		// Ids outside the array, for example after multi-touch was turned off, are ignored.
		if (touchId >= capturedTouchObjects.Length )
		{
			return;
		}

		// send touch end event before clearing captured object
		if (sendOnTouchEndMessage && Input.touchCount > 0)
		{
			// Falls back to the first touch if no touch has this finger id; with no touches at
			// all, no end event is sent.
			Touch touch = Input.GetTouch(0);

			for (int i = 0; i < Input.touches.Length; i++)
			{
				Touch t = Input.touches[i];
				if (t.fingerId == touchId)
				{
					touch = t;
				}
			}

			TouchData data = BuildTouchData(touch.position, touch.deltaPosition, touch.deltaTime, touchId);
		    SendTouchEvent(capturedTouchObjects[touchId], capturedTouchObjects[touchId], onTouchEndMessage, data);
		}

		capturedTouchObjects[touchId] = null;
	}

	public void ClearAllCapturedTouchObjects()
	{
		for (int i = 0; i < capturedTouchObjects.Length; i++)
		{
			if (capturedTouchObjects[i] == null)
			{
				continue;
			}
			ClearCapturedTouchObject(i, true);
		}
	}

	private void UpdateMultiTouchSetting()
	{
		if(enableMultiTouch && !previousEnableMultiTouch)
		{
			Input.multiTouchEnabled = enableMultiTouch;
			// Growing keeps only slot 0; with a single slot before, that is the only capture that
			// can exist.
			var newArray = new GameObject[MAX_CONCURRENT_TOUCHES];
			newArray[0] = capturedTouchObjects[0];
			capturedTouchObjects = newArray;
			previousEnableMultiTouch = enableMultiTouch;
			return;
		}
		else if(!enableMultiTouch && previousEnableMultiTouch)
		{
			Input.multiTouchEnabled = enableMultiTouch;

			var tempArray = new GameObject[1];

			// Shrinking keeps the most recent capture in the new slot 0 and sends an end event for
			// every other slot; empty slots are skipped by SendTouchEvent.
			for (int i = 0; i < capturedTouchObjects.Length; i++)
			{
				if(lastCapturedObjectId == i)
				{
					tempArray[0] = capturedTouchObjects[i];
					continue;
				}

				ClearCapturedTouchObject(i, true);
			}

			capturedTouchObjects = tempArray;

			previousEnableMultiTouch = enableMultiTouch;
		}
	}

	bool DidPressCanvas(Vector2 position)
	{
		// Any UI graphic hit by the raycaster counts as a canvas press; without a raycaster or an
		// EventSystem, nothing does.
		if (graphicRaycaster != null && EventSystem.current != null)
		{
			PointerEventData ped = new PointerEventData(EventSystem.current);
			ped.position = position;
			List<RaycastResult> results = new List<RaycastResult>();
			graphicRaycaster.Raycast(ped, results);
			if (results.Count > 0)
				return true;
			return false;
		}
		else
		{
			return false;
		}
	}

	private void HandleTouch(Touch touch)
	{
		Vector3 tPos = touch.position;

		// UI elements take the touch first unless the default handler must always run; a touch that
		// began on the world still ends there.
		bool endsTouch = (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) && (capturedTouchObjects[touch.fingerId] != null || touchSentToDefaultHandler);
		if(canvasConsumeTouch && !endsTouch && DidPressCanvas(tPos) && !alwaysExecDefaultHandler)
			return;

		// Runs before the phase switch and overwrites hit, so every phase below sees the object
		// under the finger this frame.
		bool isTouchClaimed = IsTouchClaimedAtPosition(tPos);

		TouchData touchData = BuildTouchData(touch.position, touch.deltaPosition, touch.deltaTime, touch.fingerId);

		if (touch.fingerId >= capturedTouchObjects.Length)
		{
			return;
		}

		switch (touch.phase)
		{
			case TouchPhase.Began:
			{

				// A second Began on an already captured finger is ignored.
				if (capturedTouchObjects[touch.fingerId] == null)
				{
					// if we hit something or send to default handle if it hasn't been sent already
					if (!isTouchClaimed || alwaysExecDefaultHandler)
					{
						if (!touchSentToDefaultHandler && (defaultTouchDownHandler != null))
						{
							// there was no hit but we got a TouchBegin. If we have a default handler
							// for this operation, call it now.

							defaultTouchDownHandler(BuildTouchData(touch.position, touch.deltaPosition, touch.deltaTime, touch.fingerId));

							touchSentToDefaultHandler = true;
						}
					}

					if (isTouchClaimed)
					{
						var target   = hit.target;
						// Capture happens only if at least one registered receiver on the target
						// can receive touch.
						var msgSent  = SendTouchEvent(target, target, onTouchBeginMessage, touchData);

						// if message was sent, the touch object is now the hit object
						if (msgSent)
						{
							CaptureTouchObject(target, touch.fingerId);
						}
					}
				}
				break;
			}

			case TouchPhase.Ended:
			case TouchPhase.Canceled:
			{
				// The up handler runs when nothing was captured, always with
				// alwaysExecDefaultHandler, or when the down handler had fired.
				if (capturedTouchObjects[touch.fingerId] == null || alwaysExecDefaultHandler || touchSentToDefaultHandler)
				{
					touchSentToDefaultHandler = false;

					if (defaultTouchUpHandler != null)
					{
						// we got a TouchEnd but no hit. If we have a default handler for this operation, call it now.
						defaultTouchUpHandler(BuildTouchData(touch.position, touch.deltaPosition, touch.deltaTime, touch.fingerId));
					}
				}

				if (capturedTouchObjects[touch.fingerId] != null)
				{
					var target = hit.target;
					// The captured object gets the end even if the finger left it; hit.target
					// decides between OnTouchEnd and OnTouchCancelled for in-bounds receivers.
					SendTouchEvent(capturedTouchObjects[touch.fingerId], target, onTouchEndMessage, touchData);
					ClearCapturedTouchObject(touch.fingerId);
				}
				break;
			}

			case TouchPhase.Moved:
			{
				if (capturedTouchObjects[touch.fingerId] == null || alwaysExecDefaultHandler)
				{
					if (defaultTouchMoveHandler != null)
					{
						// We got a TouchMove but there was no captured object. If we have a default handler for this operation, call it now.
						defaultTouchMoveHandler(BuildTouchData(touch.position, touch.deltaPosition, touch.deltaTime, touch.fingerId));
					}
				}

				if (capturedTouchObjects[touch.fingerId] != null)
				{
					var target = hit.target;
					SendTouchEvent(capturedTouchObjects[touch.fingerId], target, onTouchMoveMessage, touchData);
				}
				break;
			}

			case TouchPhase.Stationary:
			{
				if (capturedTouchObjects[touch.fingerId] == null || alwaysExecDefaultHandler)
				{
					if (defaultTouchStationaryHandler != null)
					{
						// We got a TouchStationary but there was no captured object. If we have a default handler for this operation, call it now.
						defaultTouchStationaryHandler(BuildTouchData(touch.position, touch.deltaPosition, touch.deltaTime, touch.fingerId));
					}
				}

				if (capturedTouchObjects[touch.fingerId] != null)
				{
					var target = hit.target;
					// SendTouchEvent has no case for this message, so receivers get no call here.
					SendTouchEvent(capturedTouchObjects[touch.fingerId], target, onTouchStationaryMessage, touchData);
				}
				break;
			}
		}
	}

	private bool IsTouchClaimedAtPosition(Vector3 tPos)
	{
		bool isClaimed  = false;
		Camera[] cams   = SortedCameras;

		foreach (Camera cam in cams)
		{
			// The same screen ray feeds both physics engines, masked by the layers this camera
			// renders.
			Ray ray = cam.ScreenPointToRay(tPos);

			RaycastHit2D hit2D     = Physics2D.Raycast(ray.origin, ray.direction, raycastDepth, layerMask & cam.cullingMask);
			RaycastHit raycastHit  = new RaycastHit();
			Physics.Raycast(ray, out raycastHit, raycastDepth, layerMask & cam.cullingMask);

			if (showTouchRayDEBUG)
			{
				Debug.DrawRay(ray.origin, ray.direction * 100, Color.blue);
			}

			// When both engines hit, the nearer one wins: a 3D hit at 4 units beats a 2D hit at 6.
			if(hit2D.transform != null && raycastHit.transform != null)
			{
				if(raycastHit.distance < hit2D.distance)  	hit    = new HitData(raycastHit);
				else    									hit    = new HitData(hit2D);

	    		isClaimed = true;
			}
			else if(hit2D.transform != null)
			{
				hit = new HitData(hit2D);

				isClaimed = true;
			}
			else if(raycastHit.transform != null)
			{
				hit = new HitData(raycastHit);

				isClaimed = true;
			}

			if (isClaimed)
			{
				return true;
			}
		}

		// On a miss the old HitData is kept but its target is cleared, so captured objects compare
		// against null.
		if(hit != null)
		{
			hit.target = null;
		}

		return false;
	}

	// to test touch behaviour from mouse clicks
	private void HandleClick(int btn)
	{
		Vector3 tPos = Input.mousePosition;

		// The mouse uses slot 0; releasing input already in progress passes the canvas check.
		bool endsClick = Input.GetMouseButtonUp(btn) && (capturedTouchObjects[0] != null || touchSentToDefaultHandler);
		if(canvasConsumeTouch && !endsClick && DidPressCanvas(tPos) && !alwaysExecDefaultHandler)
			return;

		bool isTouchClaimed = IsTouchClaimedAtPosition(tPos);
		// Delta is the mouse movement since the last frame that got past the canvas check.
		TouchData touchData = BuildTouchData(Input.mousePosition, Input.mousePosition - lastTPos, Time.deltaTime, 0);

		if (Input.GetMouseButtonDown(btn))
		{
			// TouchBegin
			if(!isTouchClaimed || alwaysExecDefaultHandler)
			{
				if(!touchSentToDefaultHandler)
				{
					touchSentToDefaultHandler = true;

					if (defaultTouchDownHandler != null)
					{
						defaultTouchDownHandler(touchData);
					}
				}
			}

			if (isTouchClaimed)
			{
				GameObject target = hit.target;
				bool messageSent = SendTouchEvent(target, target, onTouchBeginMessage, touchData);

				if(messageSent)
				{
					CaptureTouchObject(target, 0); // fingerId for mouse is 0
				}
			}
		}
		else if (Input.GetMouseButtonUp(btn))
		{
			// TouchEnd
			if(capturedTouchObjects[0] == null || alwaysExecDefaultHandler || touchSentToDefaultHandler)
			{
				touchSentToDefaultHandler = false;

				if (defaultTouchUpHandler != null)
				{
					defaultTouchUpHandler(touchData);
				}
			}

			if(capturedTouchObjects[0] != null)
			{
				GameObject target = hit.target;
				SendTouchEvent(capturedTouchObjects[0], target, onTouchEndMessage, touchData);
				ClearCapturedTouchObject(0);
			}
		}
		else if (lastTPos != tPos)
		{
			// TouchMove
			if(capturedTouchObjects[0] == null || alwaysExecDefaultHandler)
			{
				if (defaultTouchMoveHandler != null)
				{
					defaultTouchMoveHandler(touchData);
				}
			}

			if(capturedTouchObjects[0] != null)
			{
				GameObject target = hit.target;
				SendTouchEvent(capturedTouchObjects[0], target, onTouchMoveMessage, touchData);
			}
		}
		else if (Input.GetMouseButton(btn))
		{
			// TouchStationary
			if(capturedTouchObjects[0] == null || alwaysExecDefaultHandler)
			{
				if (defaultTouchStationaryHandler != null)
				{
					defaultTouchStationaryHandler(touchData);
				}
			}

			if(capturedTouchObjects[0] != null)
			{
				GameObject target = hit.target;
				SendTouchEvent(capturedTouchObjects[0], target, onTouchStationaryMessage, touchData);
			}
		}
		// A held button counts as a move whenever the position differs from this stored value, and
		// as stationary otherwise.
		lastTPos = tPos;
	}

	public void OnDisable()
	{
		// send TouchEnd events to any captured objects before quitting
		for (int i = 0; i < capturedTouchObjects.Length; i++)
		{
			if (capturedTouchObjects[i] == null)
			{
				continue;
			}

			TouchData data;
			// With the mouse held the event carries mouse data; otherwise it comes from the touch
			// with this slot's finger id, or a zeroed Touch if none remains.
			if (Input.GetMouseButton(0))  // send back mouse touch info
			{
				data = BuildTouchData(Input.mousePosition, Input.mousePosition - lastTPos, Time.deltaTime, i);
			}
			else // there was a captured object without a mouse press, meaning there is an open touch
			{
				// Capture slots are finger ids, so the slot's finger is looked up among the touches.
				Touch touch = Input.touches.FirstOrDefault(t => t.fingerId == i);
				data = BuildTouchData(touch.position, touch.deltaPosition, Time.deltaTime, i);
			}

		    // Captures are not cleared here, so a re-enabled controller still routes later phases
		    // to them.
		    SendTouchEvent(capturedTouchObjects[i], capturedTouchObjects[i], onTouchEndMessage, data);
		}

	    foreach (BaseTouchReceiver b in registrants.collection)
	    {
		    b.OnTouchDisabled();
	    }
	}

	public void OnEnable()
	{
		// OnDisable does not reset prepareTouchEnabled, so this only matters for the first enable.
		Utility.PerformAction(this, 0.1f, CompletePrepareTouchEnabled);

	    foreach (BaseTouchReceiver b in registrants.collection)
	    {
		    b.OnTouchEnabled();
	    }
	}

	protected bool SendTouchEvent(GameObject capturedObject, GameObject currentTargetObject, string touchEvent, TouchData touchData)
	{
		if ( capturedObject == null )
		{
			return false;
		}

		// Only components that are registrants and report CanReceiveTouch get the message; others
		// on the same object are skipped.
		BaseTouchReceiver[] receivers = capturedObject.GetComponents<BaseTouchReceiver>();
		bool sentMessage = false;
		foreach (BaseTouchReceiver receiver in receivers)
		{
			if (!registrants.Contains(receiver))
			{
				continue;
			}

			if (receiver.CanReceiveTouch)
			{
				switch (touchEvent)
				{
					case onTouchBeginMessage:
						receiver.OnTouchBegin(touchData);
						break;
					case onTouchEndMessage:
					{
						// In-bounds receivers get OnTouchEnd only if the pointer still rests on
						// the captured object, otherwise OnTouchCancelled.
						if(receiver.onlyFireTouchEndInBounds)
						{
							if(capturedObject == currentTargetObject)
							{
								receiver.OnTouchEnd(touchData);
							}
							else
							{
								receiver.OnTouchCancelled(touchData);
							}
						}
						else
						{
							receiver.OnTouchEnd(touchData);
						}
						break;
					}
					case onTouchMoveMessage:
					{
						if(receiver.onlyFireTouchMoveInBounds)
						{
							if (capturedObject == currentTargetObject)
							{
								receiver.OnTouchMove(touchData);
							}
							else
							{
								receiver.OnTouchMoveOutside(touchData);
							}
						}
						else
						{
							receiver.OnTouchMove(touchData);
						}
						break;
					}
				}
				// Set for every eligible receiver, even when the message matches no case.
				sentMessage = true;
			}
		}

		return sentMessage;
	}

	protected TouchData BuildTouchData(Vector3 position, Vector3 deltaPosition, float deltaTime, int fingerId)
	{
		TouchData touchData;
		touchData.position        = position;
		touchData.deltaPosition   = deltaPosition;
		touchData.deltaTime       = deltaTime;
		touchData.fingerId        = fingerId;

		return touchData;
	}
}
