using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// AudioQueueManager plays the audio queue assigned to it
/// and deals with any animations that are assigned to those
/// audio clips. 
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioQueueManager : MonoBehaviour 
{
	public string channel;
	public int queuePriority = int.MinValue;
	public string[] queued;
	public AudioQueue currentQueue;
	private string currentAudioClip; // Need to keep track of this AFTER currentQueue has been nulled
	private string currentAnimationClip; // Need to keep track of this AFTER currentQueue has been nulled
	private float animOffset; // the amount of active animation time before the audio clip starts (delay / framerate of the animation)
	public bool ignoreGlobalTimeScale; // when enabled, will ignore the global time scale when pitching the audio clip
	private bool waitForTrigger;
	private bool paused;

	private Animation cachedAnimation;
	private AudioSource cachedAudioSource;

	protected AudioChannelDef Channel { get { return AudioManager.GetChannel (channel); } }
	protected AudioChannelCategoryDef ChannelCategory { get { return AudioManager.GetChannelCategory (this.Channel.category); } }
	public string CurrentAudioClip { get { return this.currentAudioClip; } }
	public bool IsPlaying { get { return this.currentQueue != null; } }
	public AudioSource CurrentAudioSource { get { return this.cachedAudioSource; } }
	/// <summary>
	/// Unpausing leaves the audio paused while it is still waiting on a delayed start trigger.
	/// </summary>
	public bool Paused 
	{ 
		get { return this.paused; }
		set
		{
			this.paused = value;

			// pause animation
			if (this.cachedAnimation != null)
			{
				this.cachedAnimation.enabled = !this.paused;
			}

			// pause audio
			if (this.paused && this.cachedAudioSource.isPlaying)
			{
				this.cachedAudioSource.Pause();
			}
			else if (!this.paused && !this.waitForTrigger)
			{
				cachedAudioSource.UnPause();
			}
		}
	}

	public void Awake()
	{
		this.cachedAnimation = GetComponent<Animation>();
		this.cachedAudioSource = GetComponent<AudioSource>();
	}

	public void Start()
	{
		if (this.Channel != null) 
		{
			this.Channel.RegisterQueueManager(this);
		}
	}

	/// <summary>
	/// Plays the next item in the queue.
	/// </summary>
	protected void PlayNext()
	{
		// if no more, or if the priorty of the next goes down a channel, flush the queue and set it back with the audio route manager
		if (this.currentQueue == null || this.currentQueue.Count() == 0 || this.currentQueue.NextChannel != this.channel)
		{	
			AudioManager.RouteAudioQueue(this.currentQueue);

			// A looping source keeps playing after its queue runs out; only a non-looping one is
			// stopped here.
			if (!cachedAudioSource.loop)
			{
				this.Stop(true);
			}

			return;
		}

		// grab next audio clip in queue
		string clipKey = this.currentQueue.Dequeue();
		
		AudioClipDef clip = AudioManager.GetClip(clipKey);
		this.cachedAudioSource.clip = clip.clip;
		// Volume is the product of queue, channel and category volumes, e.g. 0.8 * 0.5 * 1.0 plays
		// at 0.4.
		this.cachedAudioSource.volume = this.currentQueue.Volume * this.Channel.Volume * this.ChannelCategory.Volume;
		this.currentAudioClip = clip.name;

		this.currentAnimationClip = clip.animationClip;

		System.Action playAudioAction;

		// if an animation clip has been defined for this audio clip
		// and there is an animation component found on this game object
		if (!string.IsNullOrEmpty(this.currentAnimationClip) && this.cachedAnimation != null)
		{
			this.waitForTrigger = true;
			// difference in delay for audio and animation frame rate
			this.animOffset = clip.intParam / this.cachedAnimation.GetClip(this.currentAnimationClip).frameRate;

			playAudioAction = () => 
			{ 
				this.cachedAnimation.Play(this.currentAnimationClip);
			};

			// With an animation, the audio start waits for the animation lead-in plus the clip
			// delay, so waitForTrigger stays set until this fires.
			TimedAction timedAction = new TimedAction(() => 
			{ 
				this.waitForTrigger = false;
				this.cachedAudioSource.Play();
			}, 1f, clip.name, this.animOffset + clip.delay);
			this.currentQueue.callbacks.Add(timedAction);
		}
		else
		{
			playAudioAction = () => 
			{ 
				this.waitForTrigger = false;
				this.cachedAudioSource.Play();
			};
		}

		// if there is a delay - either from an animation delay or from the defined audio delay, delay the action
		if (clip.delay > Mathf.Epsilon)
		{
			this.waitForTrigger = true;
			TimedAction timedAction = new TimedAction(playAudioAction, 1f, clip.name, clip.delay);
			this.currentQueue.callbacks.Add(timedAction);
		}
		else
		{
			playAudioAction();
		}

		// Schedules the next clip after this clip's Duration; the timed action has a null key, so
		// Update ticks it whatever the current clip is.
		TimedAction playNextAudio = new TimedAction(this.PlayNext, 1f, null, clip.Duration);
		this.currentQueue.callbacks.Add(playNextAudio);
	}

	/// <summary>
	/// Plays the queue assigned to it.
	/// </summary>
	/// <param name="queue">Queue.</param>
	public void PlayQueue(AudioQueue queue)
	{
		// if we are currently playing one - stop it
		if (this.currentQueue != null)
		{
			// Passing false lets a half-played clip fade out on a decay source instead of cutting
			// off abruptly.
			this.Stop(false);
		}

		this.currentQueue = queue;
		this.queuePriority = queue.priority;
		// Snapshot of the keys still waiting in the queue.
		this.queued = this.currentQueue.ToArray();

		if (this.cachedAnimation != null)
		{
			this.cachedAnimation.enabled = true;
			// Resets any animation left over from the previous queue before the first clip is
			// played.
			this.cachedAnimation.Stop();
		}

		this.PlayNext();
	}

	public void Stop(bool forceNoDecay = false)
	{
		if (this.cachedAudioSource.isPlaying)
		{
			if (forceNoDecay)
			{
				this.cachedAudioSource.Stop();
			}
			else if (this.cachedAudioSource.time != this.cachedAudioSource.clip.length)
			{
				DecayAudioSource decaySource = AudioManager.Instance.NextAvailableDecaySource;
				decaySource.StartDecay(this.cachedAudioSource);
			}
		}
			
		this.currentAudioClip = null;
		this.currentAnimationClip = null;
		if (this.cachedAnimation != null)
		{
			this.cachedAnimation.Stop();
		}
			
		this.currentQueue = null;
		this.queued = null;
		this.queuePriority = int.MinValue;
	}

	public void Update()
	{
		// set it
		this.queuePriority = this.currentQueue != null ? this.currentQueue.priority : int.MinValue;

		if (!this.ignoreGlobalTimeScale)
		{
			// Pitch follows Time.timeScale, so slow motion also lowers the pitch of the audio.
			this.cachedAudioSource.pitch = Time.timeScale;
		}

		if (!this.paused)
		{
			if (this.currentQueue != null && this.currentQueue.callbacks != null)
			{
				// The count is taken up front and the queue reference checked on each pass,
				// because a tick can start a new queue or stop this one.
				int count = this.currentQueue.callbacks.Count;
				AudioQueue queue = this.currentQueue;

				for (int i = 0; i < count; i++) 
				{
					if (this.currentQueue != queue)
					{
						break;
					}

					if (i < this.currentQueue.callbacks.Count && this.currentQueue.callbacks[i] != null)
					{
						// A callback only ticks while its key matches the clip now playing, or
						// when it has no key.
						if (this.currentQueue.callbacks[i].Key == this.currentAudioClip || string.IsNullOrEmpty(this.currentQueue.callbacks[i].Key))
						{
							this.currentQueue.callbacks[i].Tick();
						}
					}
				}
			}
		}
	}

	public void LateUpdate()
	{
		if (this.cachedAnimation != null && !string.IsNullOrEmpty(this.currentAnimationClip))
		{
			bool isStillPlaying = this.cachedAnimation.IsPlaying(this.currentAnimationClip);

			// if the anim paused due to trigger being missed, force it to stop!
			if (isStillPlaying && this.cachedAudioSource.isPlaying)
			{
				// Once the animation is past its lead-in, its time is pinned to the audio time
				// plus the offset so they stay in sync; before that point the audio is stopped,
				// because it started ahead of the animation.
				if(this.cachedAnimation[this.currentAnimationClip].time >= this.animOffset)
				{
					this.cachedAnimation[this.currentAnimationClip].time = this.cachedAudioSource.time + this.animOffset;
				}
				else
				{
					this.cachedAudioSource.Stop();
				}
			}
		}

		if (this.currentQueue != null)
		{
			// Fired callbacks are removed after Update has finished walking the list, so indices
			// stay valid during the loop.
			this.currentQueue.callbacks.RemoveAll((t) => 
			{ 
				return t.fired; 
			});
		}
	}
}
