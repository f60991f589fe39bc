using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections;
using System;

/// <summary>Use this class as the base class for all other Scenes</summary>
public class SceneController : MonoBehaviour
{
	public static readonly bool ENABLE_FPS = false;

#region INSPECTOR_FIELDS

	public bool pauseOnFocus = true;
	public bool unpauseOnAppResume = true;
    [HideInInspector]
    public bool forceUnpauseOnAppResume;

#endregion INSPECTOR_FIELDS
#region PRIVATE_VARIABLES

	bool unpauseOnAppEnterForeground = true;
    protected TouchController touchController;

#endregion PRIVATE_VARIABLES

#region PROTECTED_VARIABLES

	private bool _isPaused = false;
	private bool focusChanged = false;

#endregion PROTECTED_VARIABLES

#region PROPERTIES

    public bool InteractionEnabled {
        get {
            EventSystem eventSystem = UnityEngine.Object.FindObjectOfType<EventSystem>();
            // With no EventSystem in the scene, only the touch controller decides.
            if (eventSystem == null) {
                return touchController != null && touchController.enabled;
            }
            return touchController != null && touchController.enabled && eventSystem != null && eventSystem.enabled;
        }
        set {
            if (touchController != null) {
                touchController.enabled = value;
            }

            EventSystem eventSystem = UnityEngine.Object.FindObjectOfType<EventSystem>();
            if (eventSystem != null) {
                eventSystem.enabled = value;
            }
        }
    }

	public bool IsPaused
	{
		get
		{
			return _isPaused;
		}
    }
#endregion

#region MONOBEHAVIOUR_METHODS

    public virtual void Awake()
    {
        Application.targetFrameRate = 30;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        touchController = FindObjectOfType<TouchController>();

        if (ENABLE_FPS) {
            CreateFpsTracker();
        }

        // Started by name, so the coroutine method must keep the name InitialisationComplete.
        StartCoroutine("InitialisationComplete");
	}

#endregion MONOBEHAVIOUR_METHODS

    public virtual void Pause()
	{
        Time.timeScale = 0f;
        _isPaused = true;
    }

	public virtual void Unpause()
	{
        Time.timeScale = 1f;
        _isPaused = false;
		// Re-arms unpausing on resume, which OnApplicationPause clears when the game was already
		// paused.
		unpauseOnAppEnterForeground = true;
    }

	// called when scene is opened via an onLevel* Monobehaviour method, such as OnLevelWasLoaded
	public virtual void OnLevelWasLoaded(int level)
	{

    }

    public virtual void OnApplicationPause(bool paused)
    {
        // While pauseOnFocus is on, only calls forwarded from OnApplicationFocus get through,
        // because focusChanged is true just for them. A direct OS pause call is then ignored.
        if ((pauseOnFocus && focusChanged) || !pauseOnFocus)
        {
            if (paused)
            {
                // A pause that was already on before the app left is kept, so coming back does not
                // clear it.
                if (_isPaused)
                {
                    unpauseOnAppEnterForeground = false;
                }

                // we are pausing
                Pause();
            }
            else
            {
                SetUnityAutorotateSetting();

                // && binds tighter than ||, so forceUnpauseOnAppResume unpauses whatever the other
                // two flags say.
                if (unpauseOnAppEnterForeground && unpauseOnAppResume || forceUnpauseOnAppResume)
                {
                    Unpause();
                }
            }
        }
    }

    // called when focus is changed while game is running
    public virtual void OnApplicationFocus(bool hasFocus)
    {
        // Kept on the static SceneManager so a scene loaded while unfocused starts paused through
        // InitialisationComplete.
        SceneManager.applicationHasFocus = hasFocus;

        if (pauseOnFocus)
        {
            // True only for the length of the forwarded call below, which is how
            // OnApplicationPause knows the call came from a focus change.
            focusChanged = true;

            OnApplicationPause(!hasFocus);

            focusChanged = false;
        }
    }

	protected virtual void CreateFpsTracker() {
        // create the game object - pos (0,1,0) ensures to be relative (upper left) to the viewing area
        GameObject go = new GameObject();
        go.transform.position = new Vector3( 0.0f, 1.0f, 0.0f );
        go.name = "FPSTracker";
        go.transform.parent = transform;

        // create ui text component which shows the output text in the upper left corner
        GUIText gt = go.AddComponent<GUIText>();
        gt.pixelOffset = Vector2.zero;
        gt.richText = false;
        gt.anchor = TextAnchor.UpperLeft;
        gt.alignment = TextAlignment.Left;
        gt.font = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");

        gt.text = "[FPS]";

        // add script to update the counter - this is attached to this object
        FramerateTracker fc = go.AddComponent<FramerateTracker>();
        fc.updateInterval = 0.5f;

        // create shadow, a two-step process
        GameObject go2 = new GameObject();
        go2.name = "Shadow";
        go2.transform.parent = go.transform;

        GUIText gt2 = go2.AddComponent<GUIText>();
        // A one pixel down-left offset in black turns this second text into a drop shadow under
        // the first.
        gt2.pixelOffset = new Vector2(-1.0f,-1.0f);
        gt2.richText = false;
        gt2.anchor = TextAnchor.UpperLeft;
        gt2.alignment = TextAlignment.Left;
        gt2.font = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
        gt2.text = "[FPS]";
        gt2.color = Color.black;
    }

	// call this function whenever you need the screen autorotation setting. Normal autorotation doesn't respect sensor presentation settings unless this is present.
	public void SetUnityAutorotateSetting() {
		Screen.autorotateToLandscapeRight = Screen.autorotateToLandscapeLeft = NativeBridge.GetAutorotateSetting();
    }

    System.Collections.IEnumerator InitialisationComplete() {
        // Checked once, after the first frame has finished rendering.
        yield return new WaitForEndOfFrame();
    
        if(!SceneManager.applicationHasFocus) {
            Pause();
        }
    }

}
