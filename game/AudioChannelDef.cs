/*
 * Describes one named audio channel and the pool of AudioQueueManager players that serve it,
 * capped at maxInstances. GetAudioSource picks a player for a clip and priority, reusing an idle
 * one or making a new one while under the cap; CreateAudioSource builds the first player and
 * clones it for later ones. PlayQueue, Pause, Unpause, StopAll, PersistentFadeOut and UpdateVolume
 * act on every player in audioSources. Cleanup destroys the players and empties the list, so the
 * next request creates new ones.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class AudioChannelDef
{
	public AudioChannelDef(string name)
	{
		this.name = name;
	}
	
	public float Volume
	{
		get { return volume; }
		set
		{
			volume = value;
			// Outside play mode only the stored value changes, and no player is touched.
			if (Application.isPlaying)
			{
				UpdateVolume();
			}
		}
	}
	
	public bool IsPlaying
	{
		get
		{
			var playing = false;
			foreach (var source in audioSources)
			{
				if (source.CurrentAudioSource != null && source.CurrentAudioSource.isPlaying)
				{
					playing = true;
					break;
				}
			}
			return playing;
		}
	}
	
	public bool Enabled
	{
		get
		{
			return enabled;
		}
		set
		{
			enabled = value;
		}
	}
	
	/// <summary>
	/// The final volume is clip volume times channel volume times category volume; for example 0.5
	/// × 0.8 × 0.5 gives 0.2. A clip name that is not found counts as 1.
	/// </summary>
	public void UpdateVolume()
	{
		foreach (var source in audioSources)
		{
			var clip = AudioManager.GetClip(source.CurrentAudioClip);
			var clipVolume = clip == null ? 1f : clip.volume;
			if (source.GetComponent<AudioSource>() != null)
			{
				// A zero or negative channel volume is written as it is, skipping the clip and
				// category lookups.
				if (volume <= 0f)
				{
					source.GetComponent<AudioSource>().volume = volume;
				}
				else
				{
					source.GetComponent<AudioSource>().volume = clipVolume * volume * AudioManager.GetChannelCategory(category).Volume;
				}
			}
		}
	}
	
	public void Pause()
	{
		foreach (var source in audioSources)
		{
			if (source.CurrentAudioSource != null)
			{
				source.Paused = true;
			}
		}
	}
	
	public void Unpause()
	{
		foreach (var source in audioSources)
		{
			if (source.CurrentAudioSource != null)
			{
				source.Paused = false;
			}
		}
	}
	
	public void RegisterQueueManager(AudioQueueManager manager)
	{
		// The loop flag is set before the cap check, so it applies even to a manager that is then
		// rejected.
		manager.GetComponent<AudioSource>().loop = loops;
		if (!audioSources.Contains(manager))
		{
			if (audioSources.Count() >= maxInstances)
			{
				// Over the cap, only the manager component is destroyed; its game object and
				// AudioSource stay.
				GameObject.Destroy(manager);
			}
			else
			{
				audioSources.Add(manager);
			}
		}
	}
	
	public void Cleanup()
	{
		foreach (var item in audioSources)
		{
			if (item != null)
			{
				GameObject.Destroy(item.gameObject);
			}
		}
		// No players are left, so new ones are made on demand.
		audioSources.Clear();
	}
	
	public void PersistentFadeOut(float fadeTime = 0.5f)
	{
		foreach (var source in audioSources)
		{
			// Only players that are still partway through a named clip are copied.
			if (!string.IsNullOrEmpty(source.CurrentAudioClip) && source.CurrentAudioSource != null && source.CurrentAudioSource.isPlaying && source.CurrentAudioSource.time < source.CurrentAudioSource.clip.length)
			{
				// The copy plays on its own game object from the same time, volume and loop, and
				// PersistentAudioFadeOut fades it out; the channel's own players are left as they
				// are.
				var fadeGO = new GameObject("PersistentFadeOut_" + source.CurrentAudioClip);
				var clone = fadeGO.AddComponent<AudioSource>();
				clone.clip = source.CurrentAudioSource.clip;
				clone.volume = source.CurrentAudioSource.volume;
				clone.time = source.CurrentAudioSource.time;
				clone.loop = source.CurrentAudioSource.loop;
				clone.Play();
				var fader = fadeGO.AddComponent<PersistentAudioFadeOut>();
				fader.fadeTime = fadeTime;
			}
		}
	}
	
	public void PlayQueue(AudioQueue queue)
	{
		// The first clip name in the queue decides which player is chosen, through the clip's
		// instance limit.
		var clipName = queue.Peek();
		var source = GetAudioSource(queue.priority, clipName);
		if (source != null)
		{
			source.PlayQueue(queue);
		}
	}
	
	/// <summary>
	/// Stops all audioSources in this channel.
	/// </summary>
	public void StopAll()
	{
		foreach (var item in audioSources)
		{
			item.Stop(false);
		}
	}

	AudioQueueManager CreateAudioSource()
	{
		AudioQueueManager newSource;
		// The first player is built from scratch, and later ones are clones of it, so they share
		// its settings.
		if (audioSources.Count() == 0)
		{
			GameObject go = new GameObject();
			go.transform.SetParent(AudioManager.Instance.transform);
			go.transform.position = AudioManager.Instance.transform.position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.rolloffMode = AudioRolloffMode.Linear;
			source.playOnAwake = false;
			source.dopplerLevel = 0.0f;
			source.loop = loops;
			newSource = go.AddComponent<AudioQueueManager>();
			newSource.ignoreGlobalTimeScale = ignorePause;
			newSource.channel = name;
		}
		else
		{
			var clone = GameObject.Instantiate(audioSources.First().gameObject);
			clone.transform.SetParent(AudioManager.Instance.transform);
			newSource = clone.GetComponent<AudioQueueManager>();
		}
		
		// Names carry a two-digit count, so a third player on channel "Music" becomes "Music03".
		// The list is not updated here; GetAudioSource adds the result.
		newSource.gameObject.name = string.Format("{0}{1:00}", name, audioSources.Count() + 1);
		
		return newSource;
	}
	
	public AudioQueueManager GetAudioSource(string clipName = null)
	{
		// With int.MaxValue as the priority, every player passes the queuePriority check.
		return GetAudioSource(int.MaxValue, clipName);
	}
	
	public AudioQueueManager GetAudioSource(int priority, string clipName = null)
	{
		// Only players whose queued priority does not exceed the request can be taken over.
		var available = audioSources.Where(s => s.queuePriority <= priority);
		if (maxInstances > 1 && !string.IsNullOrEmpty(clipName))
		{
			var clip = AudioManager.GetClip(clipName);
			var playingClips = available.Where(s => s.CurrentAudioClip == clipName);
			// The clip's intParam caps how many players carry it at once. With intParam 2 and two
			// players already on that clip, one of those two is reused at random.
			if (clip != null && playingClips != null && playingClips.Count() >= clip.intParam)
			{
				return playingClips.RandomElement();
			}
		}
		// The last idle player is preferred. When none is idle, a new one is added while under the
		// cap; otherwise a random eligible player is taken over.
		AudioQueueManager result = available.Where(s => !s.IsPlaying).LastOrDefault();
		if (result == null)
		{
			if (audioSources.Count() < maxInstances)
			{
				result = CreateAudioSource();
				audioSources.Add(result);
			}
			else
			{
				result = available.RandomElement();
			}
		}
		return result;
	}
	
	public string name;
	public string category;
	public float volume = 1f;
	public int maxInstances = 1;
	public bool loops;
	public bool ignorePause;
	public List<AudioQueueManager> audioSources = new List<AudioQueueManager>();
	GameObject prefab;
	bool enabled = true;
}
