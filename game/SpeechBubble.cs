/*
 * Pops a text bubble in and out by tweening its scale with iTween between zero and the scale it
 * had in the inspector. Awake records that scale and hides instantly, so the bubble starts
 * inactive until Show is called. Hide ends by deactivating the object, either through the tween's
 * completion message or directly when instant. Subclasses can override either completion hook.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeechBubble : MonoBehaviour
{
    #region Unity Methods
    public virtual void Awake()
    {
        showScale = this.transform.localScale;
        Hide(true);
    }
    #endregion

    #region Public Methods
    public virtual void SetText(string text)
    {
        speechText.text = text;
    }

    public virtual void Show(bool instant = false)
    {
        this.gameObject.SetActive(true);
        // Scale is forced to zero first, so the elastic tween always grows from nothing, even if a
        // hide was midway.
        this.transform.localScale = Vector3.zero;
        if (instant)
        {
            iTween.Stop(this.gameObject);
            this.transform.localScale = showScale;
            ShowSpeechBubbleComplete();
        }
        else
        {
            iTween.Stop(this.gameObject);
            // The oncomplete method is sent by name as a message, so renaming the completion
            // methods breaks the callback.
            iTween.ScaleTo(
                this.gameObject,
                iTween.Hash(
                    "scale", showScale,
                    "time", showTransitionTime,
                    "easetype", iTween.EaseType.easeOutElastic,
                    "oncomplete", "ShowSpeechBubbleComplete"));
        }
    }

    public virtual void Hide(bool instant = false)
    {
        // Starts the shrink from full size whatever the current scale is.
        this.transform.localScale = showScale;
        if (instant)
        {
            this.transform.localScale = Vector3.zero;
            HideSpeechBubbleComplete();
        }
        else
        {
            iTween.Stop(this.gameObject);
            iTween.ScaleTo(
                this.gameObject,
                iTween.Hash(
                    "scale", Vector3.zero,
                    "time", hideTransitionTime,
                    "easetype", iTween.EaseType.easeInBack,
                    "oncomplete", "HideSpeechBubbleComplete"));
        }
    }
    #endregion

    #region Public/Private Variables
    public Text speechText;

    public float showTransitionTime = 1.0f;

    public float hideTransitionTime = 1.0f;

    private Vector3 showScale = Vector3.one;
    #endregion

    #region Protected/Private Methods
    protected virtual void ShowSpeechBubbleComplete() {}

    protected virtual void HideSpeechBubbleComplete()
    {
        this.gameObject.SetActive(false);
    }
    #endregion
}
