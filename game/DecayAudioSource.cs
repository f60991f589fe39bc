using UnityEngine;

/// <summary>
/// DecayAudioSource is a fade out mechanism that copies retains the audio playback information
/// of a previous AudioSource and plays it at a 3D location.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class DecayAudioSource : MonoBehaviour 
{
	private AudioSource audioSource;
	public float decayTime = 0.1f;
	public float cutoff = 0.1f;

	public void Awake()
	{
		if (this.audioSource == null)
		{
			this.audioSource = this.gameObject.GetComponent<AudioSource>();
		}

		this.audioSource.rolloffMode = AudioRolloffMode.Linear;
	}

	/// <summary>
	/// Takes over playback at the same clip, position and volume and stops the original, so the
	/// fade continues from where it was cut.
	/// </summary>
	public void StartDecay(AudioSource source)
	{
		this.transform.position = source.transform.position;
		this.audioSource.clip = source.clip;
		this.audioSource.time = source.time;
		this.audioSource.volume = source.volume;
		this.audioSource.dopplerLevel = source.dopplerLevel;
		this.audioSource.loop = false;

		this.audioSource.Play();
		source.Stop();
	}

	public void Update()
	{
		if (this.audioSource.isPlaying)
		{
			// Each frame eases the volume toward zero. It stops once the volume falls below the
			// cutoff, because the easing alone never reaches zero.
			this.audioSource.volume = Mathf.Lerp(this.audioSource.volume, 0f, Time.deltaTime / this.decayTime);

			if (this.audioSource.volume < this.cutoff)
			{
				this.audioSource.Stop();
			}
		}
	}
}
