/*
 * A poolable one-shot player: Play starts a coroutine that plays the clip and, after the clip's
 * length, passes this source to callback.
 */
using UnityEngine;
using System.Collections;

public class CollectableAudioSource : MonoBehaviour
{
	public System.Action<CollectableAudioSource> callback;
	public int index;

	protected AudioSource audioSource;

	public void Play(AudioClip clip, float volume = 1f)
	{
		if (clip != null)
		{
			StartCoroutine(PlayRoutine(clip, volume));
		}
	}

	protected void Awake()
	{
		audioSource = gameObject.AddComponent<AudioSource>();
		audioSource.loop = false;
		// A spatial blend of 0 makes playback fully 2D, ignoring the object's position.
		audioSource.spatialBlend = 0f;
	}

	protected IEnumerator PlayRoutine(AudioClip clip, float volume = 1f)
	{
		if (audioSource.isPlaying)
		{
			audioSource.Stop();
		}

		audioSource.volume = volume;
		audioSource.PlayOneShot(clip);

		// The wait uses the clip length, so the callback comes once the clip has had time to
		// finish.
		yield return new WaitForSeconds(clip.length);

		if (callback != null)
		{
			callback(this);
		}
	}
}
