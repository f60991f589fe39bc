using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named group of channels sharing one volume and one enabled state (a disabled category is
/// silent), both kept in AudioManagerSettings so they survive scene loads.
/// </summary>
[System.Serializable]
public class AudioChannelCategoryDef
{
	public string name;
	[System.NonSerialized]
	public List<AudioChannelDef> channels = new List<AudioChannelDef>();
	private float volume = 1f;
	private bool enabled = true;

	public AudioChannelCategoryDef(string name)
	{
		this.name = name;
	}

	public float Volume
	{
		get { return enabled ? volume : 0f; }
		set
		{
			volume = value;
			AudioManagerSettings.categoryVolume[name] = value;
			UpdateChannels();
		}
	}

	public bool Enabled
	{
		get { return enabled; }
		set
		{
			enabled = value;
			AudioManagerSettings.categoryEnabled[name] = value;
			UpdateChannels();
		}
	}

	private void UpdateChannels()
	{
		foreach (AudioChannelDef channel in channels)
		{
			channel.UpdateVolume();
		}
	}

	/// <summary>
	/// Restores the volume and enabled state kept for this category's name.
	/// </summary>
	public void Activate()
	{
		float savedVolume;
		if (AudioManagerSettings.categoryVolume.TryGetValue(name, out savedVolume))
		{
			Volume = savedVolume;
		}
		bool savedEnabled;
		if (AudioManagerSettings.categoryEnabled.TryGetValue(name, out savedEnabled))
		{
			Enabled = savedEnabled;
		}
	}
}
