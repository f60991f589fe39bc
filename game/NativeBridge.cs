/*
 * Wraps calls into a static Java bridge class on Android, covering dialogues, a permission check,
 * device queries and sharing. The Java class handle is created once and cached for every later
 * call. Calls whose result arrives later store the caller's callback in a static field, create a
 * GameObject holding a NativeMessageReceiver, then invoke the Java method. The receiver routes the
 * native reply back through the matching callback method here. Some device queries only log a
 * warning and return a fixed value.
 */
using System;
using UnityEngine;

public class NativeBridge
{
#region Android Native
	
    // Java Bridge Class
    private const string ANDROID_NATIVE_PACKAGE_NAME = "net.fendebex.unityandroidnative.UnityAndroidBridge";
    private static AndroidJavaClass ajc;

    /// <summary>
    /// Creates the Java class wrapper on first access and reuses it afterwards, so every bridge
    /// call shares one instance.
    /// </summary>
    private static AndroidJavaClass UnityAndroidBridgeJavaClass {
        get {
            if (ajc == null) {
                ajc = new AndroidJavaClass(ANDROID_NATIVE_PACKAGE_NAME);
                if (ajc == null) {
                    Debug.Log("Can't find Unity Android Bridge in package: " + ANDROID_NATIVE_PACKAGE_NAME);
                }
            }
            return ajc;
        }
    }

    #region Setup
	
    /// <summary>
    /// Passed to the Java rating dialogue ahead of the title and button texts.
    /// </summary>
    static string packageName = "org.example.stardashstudios";

    static string iOSAppName       = "star-dash-studios-maths-skills";
	
    #endregion
    #region Messaging (NotificationManager)

	// Used to cache dialogue messaging for Android.
	private static Action<DialogueResult> confirmationCallback;
	/// <summary>
	/// Each slot holds one callback, so showing a second dialogue of the same kind before the first
	/// is dismissed overwrites the earlier callback.
	/// </summary>
	private static Action<DialogueResult> ratingCallback;

    public static void DisplayConfirmationDialogue(string title, string message, string confirm, string cancel, Action<DialogueResult> callback = null)
    {
		// The callback is stored before calling Java so that it is already in place when the reply
		// arrives.
		confirmationCallback = callback;
		
		// Create an object on which we can receive messages.
		GameObject go = new GameObject("NativeMessageReceiver");
		go.AddComponent<NativeMessageReceiver>();
		
        UnityAndroidBridgeJavaClass.CallStatic("displayConfirmationDialogue", title, message, confirm, cancel);
    }

	/// <summary>
	/// Called by NativeMessageReceiver; with a null callback the result is simply dropped.
	/// </summary>
	public static void ConfirmationDialogueCallback(DialogueResult result)
	{
		if(confirmationCallback != null)
		{
			confirmationCallback(result);
		}
	}

    /// <summary>
    /// No callback or receiver object is set up, so the caller learns nothing about dismissal.
    /// </summary>
    public static void DisplayAlertDialogue(string title, string message, string cancel)
    {
		UnityAndroidBridgeJavaClass.CallStatic("displayAlertDialogue", title, message, cancel);
    }
	
	public static void DisplayRatingDialogue(string title, string message, string rate, string remind, string cancel, Action<DialogueResult> callback = null)
	{
		ratingCallback = callback;
		
		// Create an object on which we can receive messages.
		GameObject go = new GameObject("NativeMessageReceiver");
		go.AddComponent<NativeMessageReceiver>();
		
		UnityAndroidBridgeJavaClass.CallStatic("displayRatingDialogue", packageName, title, message, rate, remind, cancel);
	}
	
	public static void RatingDialogueCallback(DialogueResult result)
	{
		if(ratingCallback != null)
		{
			ratingCallback(result);	
		}
	}


    #endregion
	#region Permissions

	private static Action<bool> permissionsCallback;

	public static void CheckApplicationPermissions(Action<bool> callback = null)
	{
		permissionsCallback = callback;
		
		// Create an object on which we can receive messages.
		GameObject go = new GameObject("NativeMessageReceiver");
		go.AddComponent<NativeMessageReceiver>();
		
		UnityAndroidBridgeJavaClass.CallStatic("checkApplicationPermissions");
	}

	public static void CheckApplicationPermissionsCallback(bool granted)
	{
		if(permissionsCallback != null)
		{
			permissionsCallback(granted);
		}
	}

	#endregion
    #region Device Properties

    public static int DeviceMaximumTextureSize()
    {
        return UnityAndroidBridgeJavaClass.CallStatic<int>("getDeviceMaximumTextureSize");
    }
	
    public static bool GetAutorotateSetting()
    {
        var setting = UnityAndroidBridgeJavaClass.CallStatic<int>("getAutorotateSetting");
        // Java returns an int: 0 maps to false, and any other value, such as 1, maps to true.
        if(setting == 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
	
    public static void SaveImageToCameraRoll(string path)
    {
        Debug.LogWarning("saveImageToCameraRoll not supported on Android...");
    }
	
    public static bool HasCameraPermission()
    {
        Debug.LogWarning("canAccessCamera not supported on Android..");
        // Reports true without checking anything.
        return true;
    }

    public static int AvailableDiskSpace()
    {
        Debug.LogWarning("GetFreeDiskSpaceNative not supported on Android...");
        // -1 signals that no real size is available.
        return -1;
    }

    #endregion
    #region Sharing

    public static bool CheckPackageInstalled(string packageName)
    {
        return UnityAndroidBridgeJavaClass.CallStatic<bool>("checkPackageInstalled", packageName);
    }

    public static bool ShareViaInstagram(string imagePath)
    {
        return UnityAndroidBridgeJavaClass.CallStatic<bool>("shareViaInstagram", imagePath);
    }

    #endregion
#endregion
}
