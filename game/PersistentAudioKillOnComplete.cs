using UnityEngine;

/// <summary>
/// PersistentAudioKillOnComplete keeps an audio source alive between scenes until the audio has completed.
/// </summary>
public class PersistentAudioKillOnComplete : MonoBehaviour {

	[HideInInspector]
	public AudioSource audioSource;
	private bool isPlaying;

	private void Awake()
	{
		// Adds its own source so the sound is independent of the object that asked for it.
		this.audioSource = this.gameObject.AddComponent<AudioSource>();
		
		DontDestroyOnLoad(this.gameObject);
		
		// because unity sucks
		this.transform.parent = null;
	}

	public void Play(AudioClip clip)
	{
		this.audioSource.PlayOneShot(clip);
		this.isPlaying = true;
	}

	private void Update()
	{
		// Destroys itself only after Play has been called and the one-shot has finished.
		if (this.isPlaying && !this.audioSource.isPlaying)
		{
			GameObject.Destroy(this.gameObject);
		}
	}

}
