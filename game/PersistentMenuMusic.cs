using UnityEngine;

/// <summary>
/// One music object survives scene loads; a newcomer with the same clip destroys itself, one with a
/// different clip replaces the old object.
/// </summary>
public class PersistentMenuMusic : MonoBehaviour {

	public bool loop = true;
	public bool startPaused = false;
	public AudioClip audioClip;
	public float volume = 1.0f;

	static PersistentMenuMusic instance = null;
	public static PersistentMenuMusic Instance {
		get { return instance; }
	}

	static AudioSource audioInstance;

	static bool isStoppingMusic = false;

	void Start() {
		
		// If the singleton already exists...
		if (instance != null && instance != this) {		
			
			// Leave it be if it's the same song
			if (audioClip == instance.audioClip) {
				// Same clip, so the running copy keeps playing uninterrupted and this duplicate
				// goes.
				Destroy (gameObject);
				return;

				// Destroy the existing song and replace it with a new one
			} else {
				Destroy (instance.gameObject);
			}
		}
			
		// Make a singleton
		instance = this;	

		// Find the current audio source
		audioInstance = GetComponent <AudioSource>();
		if (audioInstance == null) {
			audioInstance = gameObject.AddComponent <AudioSource>();
		}

		// Set the audio instance's properties
		audioInstance.clip = audioClip;
		audioInstance.loop = loop;
		audioInstance.volume = volume;	
		audioInstance.Play();

		// Should the music start paused?
		if (startPaused) {
			audioInstance.Pause ();
		} 
			
		// Not currently in the process of stopping music.
		isStoppingMusic = false;

		// Make it a root level object	
		transform.SetParent(null);

		// Keep between levels
		DontDestroyOnLoad(gameObject);	
	}

	/// <summary>
	/// Requires a live instance; before Start or after a finished fade-out, Instance is null.
	/// </summary>
	public static void PlayMusic(AudioClip audioClip) {
		
		// Change the audio clip
		PersistentMenuMusic.Instance.audioClip = audioClip;

		// Play the audio clip
		audioInstance.clip = audioClip;
		audioInstance.Play ();
	}

	public static void PauseMusic(bool pause) {
		
		// Only pause music that exists
		if (audioInstance != null) {
			if (pause) {
				audioInstance.Pause ();
			} else {
				audioInstance.UnPause ();
			}
		}
	
	}

	public static void StopMusic() {
		
		// Does the Instance exist?
		if (instance != null && !isStoppingMusic) {
			// Only raises the flag; Update performs the fade and teardown.
			isStoppingMusic = true;
		}

	}

	// Fade down the volume when stopping soundtrack
	public void Update() {

		// Volume drops 3 per second, so from 1.0 silence comes after about a third of a second.
		if (instance != null && PersistentMenuMusic.isStoppingMusic) {

			// Fade down the soundtrack volume...
			PersistentMenuMusic.audioInstance.volume -= Time.deltaTime * 3.0f;

			// ... until the volume hits 0, then destroy the game object
			if (PersistentMenuMusic.audioInstance.volume <= 0) {
				Destroy (instance.gameObject);
				
				// Reset the static values
				PersistentMenuMusic.audioInstance = null;
				// Clearing the statics lets the next music object start as a fresh singleton.
				PersistentMenuMusic.instance = null;
				PersistentMenuMusic.isStoppingMusic = false;
			}
		}
	}


	// Get the background volume value
	public static float GetVolume() {
		if (instance != null && audioInstance != null) {
			return audioInstance.volume;
		} else {
			// -1 means no music object, since real volumes are never negative.
			return -1;
		}
	}

	// Change the background volume
	public static void ChangeVolume(float volume) {
		if (instance != null && audioInstance != null) {
			instance.volume = volume;
			audioInstance.volume = volume;
		}
	}
}
