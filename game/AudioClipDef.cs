/*
 * Defines one sound entry, which is either a playable clip with an optional delay or a container
 * of child entry names. GetDestinationClip resolves a container to one child. It drops children
 * whose named filter rejects the supplied Hashtable, then picks in list order or at random among
 * the children not yet played. The played child indices are kept in playedIndices, and
 * sequenceComplete marks the last pick of a round. ResetPlays clears both, and it runs on its own
 * when a round finishes or nothing is left to pick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class AudioClipDef
{
	private const float EPSILON = 0.000001f;
	
	public string name;
	public string channel;
	public float volume = 1f;
	public AudioClip clip;
	public float delay;
	public bool active = true;
	public string animationClip;
	public int intParam;

	public string filter;

	private Func<Hashtable, bool> filterFunction;

	public bool enableAddingChildren;
	public List<string> children = new List<string>();

	public AudioSelectionMode selectionMode;

	public AudioSequenceMode sequenceMode;

	[NonSerialized]
	HashSet<int> playedIndices = new HashSet<int>();

	[NonSerialized]
	bool sequenceComplete;

	public Func<Hashtable, bool> Filter
	{
		get
		{
			if (filterFunction == null && !string.IsNullOrEmpty(filter))
			{
				// The name is looked up without whitespace and the result is cached. An unknown
				// name yields null, so it is looked up again on the next access.
				filterFunction = AudioClipFilters.GetFilter(filter.RemoveWhitespace());
			}
			return filterFunction;
		}
	}

	IEnumerable<string> ApplyFilters(Hashtable filters)
	{
		// The result is lazy, so each Count call runs the child filters again.
		return children.Where(c => {
			var child = AudioManager.GetClip(c);
			if (child.Filter != null && filters != null)
			{
				return child.Filter(filters);
			}
			return true;
		});
	}

	public bool IsContainer
	{
		get
		{
			// An entry with no clip but a delay is not a container; its Duration is just the
			// delay.
			return clip == null && delay < EPSILON;
		}
	}

	public bool SequenceComplete
	{
		get { return sequenceComplete; }
	}

	public float Duration
	{
		get
		{
			var total = delay;
			if (clip != null)
			{
				if (!string.IsNullOrEmpty(animationClip))
				{
					// This lookup goes through GetAudioSource and can create a new player on the
					// channel.
					var animation = AudioManager.GetChannel(channel).GetAudioSource(name).GetComponent<Animation>();
					if (animation != null)
					{
						var animClip = animation.GetClip(animationClip);
						if (animClip != null)
						{
							// intParam counts animation frames before the sound starts. At 30 fps,
							// an intParam of 30 gives 1 s; with a 2 s clip and a 2.5 s animation,
							// max(3, 2.5) adds 3 s.
							total += Mathf.Max((intParam / animClip.frameRate) + clip.length, animClip.length);
						}
						else
						{
							total += clip.length;
						}
					}
					else
					{
						total += clip.length;
					}
				}
				else
				{
					total += clip.length;
				}
			}
			return total;
		}
	}

	public void ResetPlays()
	{
		sequenceComplete = false;
		playedIndices.Clear();
	}

	public AudioClipDef GetDestinationClip(Hashtable filters = null)
	{
		if (!IsContainer)
		{
			return this;
		}

		if (SequenceComplete)
		{
			ResetPlays();
		}

		var filteredClips = ApplyFilters(filters);
		if (filteredClips.Count() > 0)
		{
			// Played children are tracked by index from IndexOf, so duplicate names share the
			// first one's index.
			var unplayedClips = filteredClips.Where(c => !playedIndices.Contains(children.IndexOf(c)));
			// Every child these filters pass was played under other filters: a fresh round starts.
			if (unplayedClips.Count() == 0)
			{
				ResetPlays();
			}
			// This is computed after any reset, so it is true when the pick made now is the last
			// unplayed child.
			sequenceComplete = unplayedClips.Count() == 1;

			if (unplayedClips.Count() > 0)
			{
				string clipName = null;
				switch (selectionMode)
				{
					case AudioSelectionMode.Linear:
						clipName = unplayedClips.FirstOrDefault();
						break;
					case AudioSelectionMode.Random:
						clipName = unplayedClips.RandomElement();
						// In Single mode random picks forget all but the last pick, so a child may
						// come back before the others have played.
						if (sequenceMode == AudioSequenceMode.Single && playedIndices.Count() > 0)
						{
							playedIndices.Clear();
						}
						break;
				}
				if (!string.IsNullOrEmpty(clipName))
				{
					playedIndices.Add(children.IndexOf(clipName));
					// The returned child is not resolved further and may itself be a container.
					return AudioManager.GetClip(clipName);
				}
			}
		}

		// Null when no child passes the filters; a group ends there rather than asking again.
		if (sequenceMode == AudioSequenceMode.Group)
		{
			sequenceComplete = true;
		}
		return null;
	}
}
