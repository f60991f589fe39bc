/*
 * Receives result strings from the native dialogues and permission check, maps them to
 * DialogueResult or bool, and forwards them to the matching NativeBridge callback. Each handler
 * destroys its GameObject afterwards, so one receiver serves one reply.
 */
using UnityEngine;

public enum DialogueResult
{
	Positive = 0,
	Neutral  = 1,
	Negative = 2
}

public class NativeMessageReceiver : MonoBehaviour
{
    // Messaging
	
	
	public void ConfirmationDialogueDismissed(string result)
	{
		Debug.Log("Native Bridge: ConfirmDialogueDismissed [" + result + "]");
		// Strings that match no case run no callback, but the object is still destroyed below.
		switch(result)
		{
			case "positive":
				NativeBridge.ConfirmationDialogueCallback(DialogueResult.Positive);
				break;
			
			case "neutral":
				NativeBridge.ConfirmationDialogueCallback(DialogueResult.Neutral);
				break;
				
			case "negative":
				NativeBridge.ConfirmationDialogueCallback(DialogueResult.Negative);
				break;
			
			default:
				break;
		}
		
        // Dispose object used to message from native.
        Destroy(this.gameObject);
	}
	
	public void RatingDialogueDismissed(string result)
	{
		Debug.Log("Native Bridge: RatingDialogueDismissed [" + result + "]");
		switch(result)
		{
			case "positive":
				NativeBridge.RatingDialogueCallback(DialogueResult.Positive);
				break;
			
			case "neutral":
				NativeBridge.RatingDialogueCallback(DialogueResult.Neutral);
				break;
				
			case "negative":
				NativeBridge.RatingDialogueCallback(DialogueResult.Negative);
				break;
			
			default:
				break;
		}
		
		// Dispose object used to message from native.
        Destroy(this.gameObject);
	}
	
	// Permissions
	
	public void PermissionsChecked(string grantedMessage)
	{
		// Only the exact lowercase text "true" counts as granted; any other value, such as "True",
		// yields false.
		var granted = grantedMessage == "true";
		NativeBridge.CheckApplicationPermissionsCallback(granted);
		
		// Dispose object used to message from native.
        Destroy(this.gameObject);
	}
	
}
