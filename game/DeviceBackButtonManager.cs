/*
 * Keeps back actions in a dictionary by key and a stack of keys, and runs one action for each back
 * press, which comes from Escape in Update or from the native callback. Static methods forward to
 * a lazily found or created instance, so callers never hold a reference. An action set as current
 * runs first and is then cleared. Otherwise the top stack key is popped and run, and when the
 * stack is empty a registered default key runs. LateUpdate clears the per-frame flag, so at most
 * one press is handled per frame.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// DeviceBackButtonManager singleton-ish class. This should:
/// a) Be persistent and not destroyed when scene features are destroyed
/// b) If a new scene is loaded when there's already a DeviceBackButtonManager is present in the Hierarchy, the new one should destroy itself
/// </summary>
public class DeviceBackButtonManager : MonoBehaviour
{
    protected static DeviceBackButtonManager _instance;
    /// <summary>
    /// Returns the cached instance, else any manager in the scene, else a new GameObject with the
    /// component added.
    /// </summary>
    public static DeviceBackButtonManager Instance
    {
        get {
            if (_instance != null)
            {
                return _instance;
            }
            else
            {
                _instance = FindObjectOfType<DeviceBackButtonManager>();

                if (_instance == null)
                {
                    GameObject go = new GameObject("DeviceBackButtonManager");
                    _instance = go.AddComponent<DeviceBackButtonManager>();
                }

                return _instance;
            }
        }
    }

    /// <summary>
    /// Setting this to false makes ExecuteCurrentBackButtonAction return without running anything
    /// or popping the stack.
    /// </summary>
    public static bool AllowBackButtonExecute
    {
        get { return Instance.AllowBackButtonExecuteInternal; }
        set { Instance.AllowBackButtonExecuteInternal = value; }
    }

    public static string DefaultBackActionKey
    {
        get { return Instance.DefaultBackActionKeyInternal; }
        set { Instance.DefaultBackActionKeyInternal = value; }
    }

    /// <summary>
    /// Accessors for Instance values
    /// </summary>
    public static bool IsRegistered(string key)
    {
        return Instance.IsRegisteredInternal(key);
    }
    public static void RegisterBackButtonAction(AbstractDeviceBackButtonAction action)
    {
        Instance.RegisterBackButtonActionInternal(action);
    }

	public static void RegisterBackButtonAction(Action action, string key)
	{
		Instance.RegisterBackButtonActionInternal(action, key);
	}

    public static void UnregisterBackButtonAction(AbstractDeviceBackButtonAction action)
    {
        Instance.UnregisterBackButtonActionInternal(action);
    }
    public static void UnregisterBackButtonAction(string key)
    {
        Instance.UnregisterBackButtonActionInternal(key);
    }
    public static void UnregisterAllBackButtonActions()
    {
        Instance.UnregisterAllBackButtonActionsInternal();
    }
    public static void AddActionToStack(string key)
    {
        Instance.AddActionToStackInternal(key);
    }
    public static string RemoveActionFromStack()
    {
        return Instance.RemoveActionFromStackInternal();
    }
    public static bool RemoveActionFromStack(string key)
    {
        return Instance.RemoveActionFromStackInternal(key);
    }
    public static string NextActionOnStack()
    {
        return Instance.NextActionOnStackInternal();
    }
    public static void FlushActionStack()
    {
        Instance.FlushActionStackInternal();
    }

    public static void SetCurrentAction(string key = null)
    {
        Instance.SetCurrentActionInternal(key);
    }

    public static void SetCurrentAction(AbstractDeviceBackButtonAction action = null)
    {
        Instance.SetCurrentActionInternal(action);
    }

    public static void ClearCurrentAction()
    {
        Instance.ClearCurrentActionInternal();
    }

    /// <summary>
    /// Properties
    /// </summary>
    protected bool AllowBackButtonExecuteInternal
    {
        get { return allowBackButtonExecute; }
        set { allowBackButtonExecute = value; }
    }

    /// <summary>
    /// Auto-property that is null until set; it is used only when the stack is empty and the key is
    /// registered.
    /// </summary>
    protected string DefaultBackActionKeyInternal
    {
        get; set;
    }

    /// <summary>
    /// Setup and shutdown
    /// </summary>
    public void Awake()
    { 
        // The first Awake claims the instance; a later manager still runs the registration below
        // into its own dictionary.
        if (_instance == null)
        {
            _instance = this;
        }

        // Registers actions already in the scene and skips keys it already holds, so an action
        // whose Start runs later is not added twice.
        AbstractDeviceBackButtonAction[] allActions = FindObjectsOfType<AbstractDeviceBackButtonAction>();
        for (int i = 0; i < allActions.Length; ++i)
        {
            if (!actionDict.ContainsKey(allActions[i].key))
            {
                RegisterBackButtonActionInternal(allActions[i]);
            }
        }
    }

    public void OnDestroy()
    {
        // Only a built player clears the static instance here; in the editor the reference is
        // kept.
        if (Application.isPlaying && !Application.isEditor)
        {
            _instance = null;
        }
    }

    public void Update()
    {
        // Add a Esc key listener, just so we can test this easily in editor
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackButtonPressed();
        }
    }

	public void LateUpdate()
	{
		// Reset each frame so OnBackButtonPressed handles one press per frame, even if Escape and
		// the native callback both arrive in that frame.
		backButtonPressedThisFrame = false;
	}

    /// <summary>
    /// Back button execution - This will execute the current set back button ation
    /// </summary>
    public void ExecuteCurrentBackButtonAction()
    {
		if (!allowBackButtonExecute)
		{
			return;
		}

        // A current action runs once and is then cleared, and the stack is left untouched.
        if (currentAction != null)
        {
            currentAction.ExecuteBackButtonAction();
            currentAction = null;
        }
        else
        {
            string key = string.Empty;
            if (backButtonKeyStack.Count == 0)
            {
                // The default key is read, not popped, so it runs again on every press while the
                // stack stays empty.
                if (!string.IsNullOrEmpty(DefaultBackActionKeyInternal) && actionDict.ContainsKey(DefaultBackActionKeyInternal))
                {
                    key = DefaultBackActionKeyInternal;
                }
                else
                {
                    return;
                }
            }
            else
            {
                key = backButtonKeyStack.Pop();
            }

            if (!string.IsNullOrEmpty(key))
            {
                if (actionDict.ContainsKey(key))
                {
                    Debug.Log("DeviceBackButtonManager - Executing action for key '" + key + "'");
                    actionDict[key].ExecuteBackButtonAction();
                }
                else
                {
                    // A stale key is dropped and the next one is tried. For example, with A on top
                    // of B and A unregistered, this pops A, warns, recurses and runs B. The
                    // recursion ends at the empty-stack check.
                    Debug.LogWarning("DeviceBackButtonManager - ExecuteCurrentBackButtonAction: Action for key '" + key + "' not found!");
                    ExecuteCurrentBackButtonAction();
                }
            }
            else
            {
                Debug.LogWarning("DeviceBackButtonManager - ExecuteCurrentBackButtonAction: Key was null or empty!");
                ExecuteCurrentBackButtonAction ();
            }
        }
    }

    /// <summary>
    /// Implementations
    /// </summary>
    protected bool IsRegisteredInternal(string key)
    {
        return actionDict.ContainsKey(key);
    }
    protected void RegisterBackButtonActionInternal(AbstractDeviceBackButtonAction action)
    {
        if (!actionDict.ContainsKey(action.key))
        {
            actionDict.Add(action.key, action);
        }
        else
        {
            Debug.LogWarning("DeviceBackButtonManager - RegisterBackButtonActionInternal: Action with key '" + action.key + "' already registered!");
        }
    }

	protected void RegisterBackButtonActionInternal(Action action, string key)
	{
        // The lambda is wrapped in a component on this object. Its inherited Start does the
        // registration, so the key is not registered until that Start runs, and a key already in
        // use is skipped at that point.
        LambdaDeviceBackButtonAction backButtonAction = gameObject.AddComponent<LambdaDeviceBackButtonAction>();
        backButtonAction.lamba = action;        
        backButtonAction.key = key;
	}

    protected void UnregisterBackButtonActionInternal(AbstractDeviceBackButtonAction action)
    {
        // Removes the entry only if it is this exact instance, so destroying a duplicate that was
        // never registered leaves the registered one in place.
        if (actionDict.ContainsKey(action.key) && actionDict[action.key] == action)
        {
            actionDict.Remove(action.key);
        }
    }

    protected void UnregisterBackButtonActionInternal(string key)
    {
        if (actionDict.ContainsKey(key))
        {
            AbstractDeviceBackButtonAction action = actionDict[key];
            UnregisterBackButtonActionInternal(action);
        }
    }

    protected void UnregisterAllBackButtonActionsInternal()
    {
        // Iterates over a copy because removing from the dictionary while enumerating it throws;
        // the stack and the current action are not touched.
        foreach (KeyValuePair<string, AbstractDeviceBackButtonAction> kvp in new List<KeyValuePair<string, AbstractDeviceBackButtonAction>>(actionDict))
        {
            actionDict.Remove(kvp.Key);
        }
    }

    protected void AddActionToStackInternal(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            Debug.LogWarning("DeviceBackButtonManager - AddActionToStack: Key was null or empty!");
        }
        else if (!backButtonKeyStack.Contains(key))
        {
            backButtonKeyStack.Push(key);
        }
    }

    protected string RemoveActionFromStackInternal()
    {
        if (backButtonKeyStack.Count > 0)
        {
            return backButtonKeyStack.Pop();
        }
        else
        {
            return string.Empty;
        }
    }

    protected bool RemoveActionFromStackInternal(string key)
    {
        if (backButtonKeyStack.Count == 0)
        {
            return false;
        }
        else
        {
            // Pops everything into a temporary stack, which reverses the order, and drops every
            // copy of key; popping back then restores the order. For example, C over B over A
            // minus B gives A over C in the temporary stack, restored as C over A. Returns whether
            // key was found.
            bool foundKey = false;
            Stack<string> originalStackValuesWithoutKey = new Stack<string>();

            while (backButtonKeyStack.Count > 0)
            {
                string stackKey = backButtonKeyStack.Pop();
                if (stackKey == key)
                {
                    foundKey = true;
                }
                else
                {
                    originalStackValuesWithoutKey.Push(stackKey);
                }
            }

            while (originalStackValuesWithoutKey.Count > 0)
            {
                backButtonKeyStack.Push(originalStackValuesWithoutKey.Pop());
            }

            return foundKey;
        }
    }

    /// <summary>
    /// Peeks without popping and returns an empty string when the stack is empty, as
    /// RemoveActionFromStack does.
    /// </summary>
    protected string NextActionOnStackInternal()
    {
        if (backButtonKeyStack.Count > 0)
        {
            return backButtonKeyStack.Peek();
        }
        else
        {
            return string.Empty;
        }
    }

    protected void FlushActionStackInternal()
    {
        backButtonKeyStack.Clear();
    }

    protected void SetCurrentActionInternal(string key)
    {
        // A null or empty key clears the current action; an unknown key leaves any current action
        // unchanged.
        if (string.IsNullOrEmpty(key))
        {
            ClearCurrentActionInternal();
        }
        else if (actionDict.ContainsKey(key))
        {
            SetCurrentAction(actionDict[key]);
        }
    }

    protected void SetCurrentActionInternal(AbstractDeviceBackButtonAction action)
    {
        if (action == null)
        {
            ClearCurrentActionInternal();
        }
        else
        {
            currentAction = action;
        }
    }

    protected void ClearCurrentActionInternal()
    {
        currentAction = null;
    }

    /// <summary>
    /// Set through SetCurrentAction and used up by the next press that executes.
    /// </summary>
    protected AbstractDeviceBackButtonAction currentAction;

    /// <summary>
    /// Maps each key to one registered action; the stack holds keys only, and they are resolved
    /// here when a press executes.
    /// </summary>
    protected Dictionary<string, AbstractDeviceBackButtonAction> actionDict = new Dictionary<string, AbstractDeviceBackButtonAction>();
    protected Stack<string> backButtonKeyStack = new Stack<string>();

    protected bool backButtonPressedThisFrame;

	private bool allowBackButtonExecute = true;

    public void OnBackButtonPressed()
    {
        if (!backButtonPressedThisFrame)
        {
            backButtonPressedThisFrame = true;
            ExecuteCurrentBackButtonAction();
        }
    }

    /// <summary>
    /// The string argument is ignored; this goes through the same once-per-frame handling as
    /// Escape.
    /// </summary>
    public void Native_OnAndroidBackButtonPressed(string empty)
    {
        OnBackButtonPressed();
    }
}
