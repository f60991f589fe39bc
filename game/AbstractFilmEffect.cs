using System;
using UnityEngine;

/// <summary>
/// A film look that FilmEffectManager starts and stops; it reports when it has started and when
/// it has fully stopped.
/// </summary>
public abstract class AbstractFilmEffect : MonoBehaviour
{
	public event Action<AbstractFilmEffect> StartedEvent = delegate{};
	public event Action<AbstractFilmEffect> StoppedEvent = delegate{};

	public abstract bool IsEffectStopping { get; }

	public abstract void Init();

	public abstract void Terminate();

	public abstract void StartEffect();

	public abstract void StopEffect();

	protected void RaiseStarted()
	{
		this.StartedEvent( this );
	}

	protected void RaiseStopped()
	{
		this.StoppedEvent( this );
	}
}
