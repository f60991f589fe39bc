/*
 * Plays one full-screen film effect at a time, chosen by type from the filmEffects array, and
 * raises its own started and stopped events for listeners. Awake subscribes to every effect's
 * events and initialises it, and OnDestroy reverses this. A request made while an effect is
 * running is queued: the running effect is stopped, and its stopped callback clears it and starts
 * the queued one. WarmupEffects briefly turns on each colour-grading component over a few frames,
 * then restores it.
 */
using System;
using System.Collections;
using UnityEngine;

public class FilmEffectManager : MonoBehaviour
{
	public event Action<FilmEffectType> FilmEffectStartedEvent = delegate{};
	public event Action<FilmEffectType> FilmEffectStoppedEvent = delegate{};

	public FilmEffectByType[] filmEffects;

	private FilmEffectByType currentEffect;
	private FilmEffectByType queuedEffect;

	private static FilmEffectManager _instance;
	public static FilmEffectManager Instance 
	{
		get 
		{
			if( _instance == null )
			{
				_instance = FindObjectOfType<FilmEffectManager>();
			}

			return _instance;
		}
	}

	public void Awake()
	{
		_instance = this;

		for( int i = 0; i < this.filmEffects.Length; i++ )
		{
			// The handlers ignore which effect raised the event and report currentEffect's type
			// instead.
			this.filmEffects[i].filmEffect.StartedEvent += this.OnEffectStarted;
			this.filmEffects[i].filmEffect.StoppedEvent += this.OnEffectStopped;
			this.filmEffects[i].filmEffect.Init();
		}
	}

	public void OnDestroy()
	{
		_instance = null;

		for( int i = 0; i < this.filmEffects.Length; i++ )
		{
			this.filmEffects[i].filmEffect.Terminate();
			this.filmEffects[i].filmEffect.StartedEvent -= this.OnEffectStarted;
			this.filmEffects[i].filmEffect.StoppedEvent -= this.OnEffectStopped;
		}
	}

	public static void StartEffect_Static( FilmEffectType type )
	{
		_instance.StartEffect( type );
	}

	public static void StopEffect_Static()
	{
		_instance.StopEffect();
	}

	public void WarmupEffects( Action onComplete = null )
	{
		this.StartCoroutine( this.WarmupEffectsCoroutine( onComplete ) );
	}

	/// <summary>
	/// Returns -1 when no entry has this type or the matching entry is not a FilmEffect.
	/// </summary>
	public float GetEffectDuration( FilmEffectType type )
	{
		for( int i = 0; i < this.filmEffects.Length; i++ )
		{
			if( this.filmEffects[i].type == type && this.filmEffects[i].filmEffect is FilmEffect )
			{
				return ( this.filmEffects[i].filmEffect as FilmEffect ).effectDuration;
			}
		}

		return -1f;
	}

	public void StartEffect( FilmEffectType type )
	{
		// Only the latest request is kept: a second call before the stop finishes overwrites
		// queuedEffect.
		if( this.currentEffect != null )
		{
			this.queuedEffect = this.GetEffect( type );

			// If the effect is already stopping, its pending stopped callback will start the
			// queued effect.
			if( !this.currentEffect.filmEffect.IsEffectStopping )
			{
				this.StopEffect();
			}

			return;
		}

		// An unknown type gives null here, and the next line then throws.
		this.currentEffect = this.GetEffect( type );
		this.currentEffect.filmEffect.StartEffect();	
	}

	public void StopEffect()
	{
		if( this.currentEffect != null && !this.currentEffect.filmEffect.IsEffectStopping )
		{
			this.currentEffect.filmEffect.StopEffect();
		}
	}

	private FilmEffectByType GetEffect( FilmEffectType type )
	{
		for( int i = 0; i < this.filmEffects.Length; i++ )
		{
			if( this.filmEffects[i].type == type )
			{
				return this.filmEffects[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Each effect with an amplifyColour costs two frames: for example, three such effects give six
	/// frames before onComplete runs.
	/// </summary>
	private IEnumerator WarmupEffectsCoroutine( Action onComplete )
	{
		for( int i = 0; i < this.filmEffects.Length; i++ )
		{
			FilmEffect effect = this.filmEffects[i].filmEffect as FilmEffect;

			if( effect.amplifyColour )
			{
				effect.amplifyColour.enabled = true;
				effect.amplifyColour.LutTexture = effect.lutTexture;

				// Saved so the blend amount is restored after the frame at zero.
				float startBlendAmount = effect.amplifyColour.BlendAmount;
				effect.amplifyColour.BlendAmount = 0;
				yield return null;

				effect.amplifyColour.enabled = false;
				effect.amplifyColour.LutTexture = null;
				effect.amplifyColour.BlendAmount = startBlendAmount;

				yield return null;
			}
		}

		if(onComplete != null)
		{
			onComplete();
		}
	}

	private void OnEffectStarted( AbstractFilmEffect effect )
	{
		this.FilmEffectStartedEvent( this.currentEffect.type );
	}

	private void OnEffectStopped( AbstractFilmEffect effect )
	{
		this.FilmEffectStoppedEvent( this.currentEffect.type );

		// Cleared before the queued effect starts so that StartEffect plays it at once instead of
		// queueing it again.
		this.currentEffect = null;

		if( this.queuedEffect != null )
		{
			this.StartEffect( this.queuedEffect.type );
			this.queuedEffect = null;
		}
	}
}
