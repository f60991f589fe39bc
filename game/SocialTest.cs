/*
 * Draws a row of four test buttons that start a Facebook share, a Twitter share of a
 * streaming-asset image, an Instagram share, or a native rating dialogue. The Instagram path runs
 * as nested coroutines. It makes sure a "shared" folder exists under persistent data, copies the
 * bundled image there through a WWW request, then passes the local copy to SocialManager.
 */
using UnityEngine;
using System.Collections;

public class SocialTest : MonoBehaviour
{
	public TextAsset facebookTestImage;

	protected void OnGUI()
	{
		// Each button is a quarter of the screen. On 1920x1080 that is 480x270, and the x offsets
		// with their 10px gaps come to 10, 500, 990 and 1480.
		int buttonWidth = (int)(Screen.width * 0.25f);
		int buttonHeight = (int)(Screen.height * 0.25f);
		if (GUI.Button(new Rect(10f, 0f, buttonWidth, buttonHeight), "Facebook"))
		{
			SocialManager.ShareImageViaFacebook();
		}
		if (GUI.Button(new Rect(buttonWidth + 20, 0f, buttonWidth, buttonHeight), "Twitter"))
		{
			SocialManager.ShareImageViaTwitter(Application.streamingAssetsPath + "/twitterAppCard.png");
		}
		if (GUI.Button(new Rect(buttonWidth * 2 + 30, 0f, buttonWidth, buttonHeight), "Instagram"))
		{
			StartCoroutine(AndroidShareRoutine(Application.streamingAssetsPath + "/instagramShareAndroid.jpg"));
		}
		if (GUI.Button(new Rect(buttonWidth * 3 + 40, 0f, buttonWidth, buttonHeight), "Rate Dialogue"))
		{
			NativeBridge.DisplayRatingDialogue("Rate Star Dash Studios", "If you're enjoying Star Dash Studios, please take a moment to rate it. Thanks for your support!", "Rate now", "Remind me later", "Ignore", null);
		}
	}

	private IEnumerator AndroidShareRoutine(string imagePath)
	{
		string localPath = Application.persistentDataPath + "/shared/instagramShareAndroid.jpg";
		Debug.Log("Local Path: " + localPath);
		// The folder is created only when absent, and the loop below yields one frame at a time
		// until it exists.
		if (!System.IO.Directory.Exists(Application.persistentDataPath + "/shared"))
		{
			System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/shared");
		}
		while (!System.IO.Directory.Exists(Application.persistentDataPath + "/shared"))
		{
			yield return null;
		}
		// Sharing waits for the copy coroutine to finish. GetFile only logs its errors, so the
		// share call still runs after a failed copy.
		yield return StartCoroutine(GetFile(imagePath, localPath));
		SocialManager.ShareImageViaInstagram(localPath);
	}

	private IEnumerator GetFile(string bundled, string local)
	{
		WWW request = new WWW(bundled);
		while (!request.isDone || !string.IsNullOrEmpty(request.error))
		{
			// The loop stops and nothing is written as soon as the request reports an error, also one
			// that finished with it.
			if (!string.IsNullOrEmpty(request.error))
			{
				Debug.Log("File " + bundled + " could not be retrieved! Error: " + request.error);
				request.Dispose();
				yield break;
			}
			yield return null;
		}
		try
		{
			Debug.Log("File " + bundled + " retrieved.");
			// The downloaded bytes overwrite any file at the local path. A write exception is
			// logged rather than rethrown, and the request is still disposed afterwards.
			System.IO.File.WriteAllBytes(local, request.bytes);
            if(System.IO.File.Exists(local))
			    Debug.Log("File written to " + local);
            else
                Debug.Log("File could not be written to " + local + "!");
		}
		catch (System.Exception e)
		{
			Debug.Log(e.ToString());
		}
		request.Dispose();
	}
}
