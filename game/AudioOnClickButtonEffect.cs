/*
 * Plays an AudioManager sound chosen by audioKey at each button touch stage whose flag is set,
 * then raises the completion event after each sound it plays.
 */
using UnityEngine;

/// <summary>
/// AudioOnClickButtonEffect plays an audio clip on one or more button action events.
/// </summary>
public class AudioOnClickButtonEffect : UIBaseButtonEffect
{
	[Header("Play audio events")]
	public bool playOnTouchBegin;
	public bool playOnTouchEndEffectComplete;
	public bool playOnTouchEnd = true;
	public string audioKey;
	public bool persistBetweenSceneLoad;

	public override void ExecuteTouchBeginEffect ()
	{
		if (this.playOnTouchBegin)
		{
			this.PlayAudio ();
			this.InvokeEffectCompleteEvent ();
		}
	}

	public override void ExecuteTouchEndEffect ()
	{
		if (this.playOnTouchEnd)
		{
			this.PlayAudio ();
			this.InvokeEffectCompleteEvent ();
		}
	}

	/// <summary>
	/// When playOnTouchEndEffectComplete is off, this stage plays no sound and does not raise the
	/// base completion event.
	/// </summary>
	protected override void OnTouchEndEffectComplete ()
	{
		if (this.playOnTouchEndEffectComplete)
		{
			this.PlayAudio ();
			base.OnTouchEndEffectComplete ();
		}
	}

	protected void PlayAudio()
	{
		// An unknown key only logs a warning; a known key plays through PlayBetweenLoad or Play,
		// depending on persistBetweenSceneLoad.
		if (AudioManager.GetClip(this.audioKey) == null)
		{
            Debug.LogWarning("AudioOnClickButtonEffect: " + gameObject.name + ": Could not play audio key '" + audioKey + "' as it does not exist in the AudioManager!");
		}
		else
		{
			if (this.persistBetweenSceneLoad)
			{
				AudioManager.PlayBetweenLoad(this.audioKey);
			}
			else
			{
				AudioManager.Play(this.audioKey);
			}
		}
	}
}
