/*
 * Shows and hides a character's speech bubble by scaling it with iTween, and swaps between the
 * open and closed character images. Awake stores the bubble's authored scale as the shown scale,
 * then hides it instantly. Tapping the head toggles between show and hide. When
 * speechBubbleActiveTime is not negative, an animated show schedules a named hide action, and
 * every hide cancels that action.
 */
using UnityEngine;
using UnityEngine.UI;

////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// Character Instruction User Interface
/// extends: MonoBehaviour <see cref="MonoBehaviour.cs"/>
/// </summary>
////////////////////////////////////////////////////////////////////////////////
public class CharacterInstructionUI : MonoBehaviour
{
    ////////////////////////////////////////////////////////////////////////////
    // PUBLIC MEMBERS
    ////////////////////////////////////////////////////////////////////////////

    public GameObject speechBubbleDisplay = null;
    public Text speechBubbleText = null;

    public GameObject characterClosedDisplay = null;
    public GameObject characterOpenDisplay = null;

    public float showTransitionTime = 0.5f;
    public float hideTransitionTime = 0.5f;

    /// <summary>
    /// A negative value turns off the automatic hide after an animated show.
    /// </summary>
    public float speechBubbleActiveTime = -1;

    ////////////////////////////////////////////////////////////////////////////
    // PRIVATE MEMBERS
    ////////////////////////////////////////////////////////////////////////////

    Vector3 showScale = Vector3.one;

    bool isSpeechActive = false;

    ////////////////////////////////////////////////////////////////////////////
    // METHODS
    ////////////////////////////////////////////////////////////////////////////
	
    ////////////////////////////////////////////////////////////////////////////
    // Awake <see cref="MonoBehaviour"/>
    ////////////////////////////////////////////////////////////////////////////
    public void Awake()
    {
        // Must be read before hiding, because hiding scales the bubble to zero.
        showScale = speechBubbleDisplay.transform.localScale;

        HideSpeechBubble(true);
    }

    public void SetSpeechText(string text)
    {
        if (speechBubbleText != null)
        {
            speechBubbleText.text = text;
        }
    }

    public void ShowSpeechBubble(bool instant = false)
    {
        // The flag is set at once, before the tween ends, so OnCharacterHeadPressed toggles
        // according to the requested state.
        isSpeechActive = true;

        speechBubbleDisplay.SetActive(true);
        characterClosedDisplay.SetActive(false);
        characterOpenDisplay.SetActive(true);

        if (instant)
        {
            // Stops any running tween so it cannot overwrite the scale set directly here.
            iTween.Stop(speechBubbleDisplay);
            speechBubbleDisplay.transform.localScale = showScale;

            ShowSpeechBubbleComplete();
        }
        else
        {
            iTween.Stop(speechBubbleDisplay);
            iTween.ScaleTo(speechBubbleDisplay, iTween.Hash("scale", showScale, "time", showTransitionTime, "easetype", iTween.EaseType.easeOutElastic, "oncomplete", "ShowSpeechBubbleComplete", "oncompletetarget", gameObject));

            if (speechBubbleActiveTime >= 0)
            {
                // The action is named so that HideSpeechBubble can cancel it. An instant show
                // schedules no automatic hide.
                Utility.PerformAction(this, speechBubbleActiveTime, () => HideSpeechBubble(), "HideSpeechBubbleAction");
            }
        }
    }

    public void HideSpeechBubble(bool instant = false)
    {
        isSpeechActive = false;

        if (instant)
        {
            // Cancels a pending automatic hide so it cannot fire later.
            Utility.CancelAction(this, "HideSpeechBubbleAction");
            speechBubbleDisplay.transform.localScale = Vector3.zero;

            HideSpeechBubbleComplete();
        }
        else
        {
            iTween.Stop(speechBubbleDisplay);
            iTween.ScaleTo(speechBubbleDisplay, iTween.Hash("scale", Vector3.zero, "time", hideTransitionTime, "easetype", iTween.EaseType.easeInBack, "oncomplete", "HideSpeechBubbleComplete", "oncompletetarget", gameObject));
            
            Utility.CancelAction(this, "HideSpeechBubbleAction");
        }
    }

    /// <summary>
    /// Serves as the oncomplete target of the show tween.
    /// </summary>
    void ShowSpeechBubbleComplete()
    {
    }

    /// <summary>
    /// Runs at the end of the hide tween, or directly for an instant hide, and returns the
    /// character to its closed image.
    /// </summary>
    void HideSpeechBubbleComplete()
    {
        speechBubbleDisplay.SetActive(false);
        characterClosedDisplay.SetActive(true);
        characterOpenDisplay.SetActive(false);
    }

    public void OnCharacterHeadPressed()
    {
        if (isSpeechActive)
        {
            HideSpeechBubble();
        }
        else
        {
            ShowSpeechBubble();
        }
    }
}
