/*
 * Keeps its object across scene loads. Once fading starts, it lowers the AudioSource volume
 * linearly each frame and destroys the object when the volume reaches zero.
 */
using UnityEngine;

/// <summary>
/// PersistentAudioFadeOut fades out an audio source over time.
/// </summary>
public class PersistentAudioFadeOut : MonoBehaviour 
{
	public float fadeTime = 0.5f;
	public bool fadeOnStart = true;
	private bool isFading;
	private AudioSource source;
	private float fadeStep;

	public void Start()
	{
		DontDestroyOnLoad (gameObject);

		source = GetComponent<AudioSource> ();
		if (source != null)
		{
			// The step is per second and taken from the starting volume; for example, volume 0.8
			// and fadeTime 0.5 give 1.6 per second, silent after 0.5 s.
			fadeStep = source.volume / fadeTime;
		}

		if (fadeOnStart)
		{
			FadeAudio ();
		}
	}

	public void FadeAudio()
	{
		isFading = true;

		if (!source.isPlaying)
		{
			source.Play();
		}
	}

	public void Update()
	{
		if (isFading && source != null)
		{
			if (source.volume <= 0f)
			{
				Destroy (gameObject);
				return;
			}
			
			source.volume -= fadeStep * Time.deltaTime;
		}
	}
}
