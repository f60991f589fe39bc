/*
 * Runs one colour pass as a chain of coroutines on this component. StartEffect blends in, holds
 * for effectDuration, then runs the same blend-out that StopEffect starts early. isStopping marks
 * that blend-out, so a second StopEffect is ignored. Started is raised once the texture is set and
 * the effect enabled, and Stopped only after the blend-out ends and the effect is disabled.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Blends its lookup texture in on the Amplify Color effect, holds it for effectDuration, blends it
/// out again and stops itself.
/// </summary>
public class FilmEffect : AbstractFilmEffect
{
	public AmplifyColorEffect amplifyColour;
	public Texture lutTexture;
	public float effectDuration = 5f;
	public float blendTime = 0.5f;

	private bool isStopping;

	public override bool IsEffectStopping
	{
		get { return this.isStopping; }
	}

	public override void Init()
	{
		this.amplifyColour.enabled = false;
	}

	public override void Terminate()
	{
		this.StopAllCoroutines();
		this.amplifyColour.enabled = false;
	}

	public override void StartEffect()
	{
		// Cancels any blend or hold still running, so a restart begins again from a blend amount
		// of zero.
		this.StopAllCoroutines();
		this.isStopping = false;
		this.StartCoroutine( this.EffectCoroutine() );
	}

	public override void StopEffect()
	{
		if( !this.isStopping )
		{
			this.StopAllCoroutines();
			this.StartCoroutine( this.BlendOutCoroutine() );
		}
	}

	private IEnumerator EffectCoroutine()
	{
		this.amplifyColour.LutTexture = this.lutTexture;
		this.amplifyColour.BlendAmount = 0f;
		this.amplifyColour.enabled = true;
		this.RaiseStarted();

		yield return this.StartCoroutine( this.Blend( 1f ) );
		yield return new WaitForSeconds( this.effectDuration );
		yield return this.StartCoroutine( this.BlendOutCoroutine() );
	}

	private IEnumerator BlendOutCoroutine()
	{
		this.isStopping = true;
		yield return this.StartCoroutine( this.Blend( 0f ) );

		this.amplifyColour.enabled = false;
		this.amplifyColour.LutTexture = null;
		this.isStopping = false;
		this.RaiseStopped();
	}

	private IEnumerator Blend( float target )
	{
		// Starting from the current amount lets a stop during the blend-in fade out from wherever
		// it had reached, for example from 0.6 down to 0 over blendTime.
		float start = this.amplifyColour.BlendAmount;
		for( float t = 0f; t < this.blendTime; t += Time.deltaTime )
		{
			this.amplifyColour.BlendAmount = Mathf.Lerp( start, target, t / this.blendTime );
			yield return null;
		}
		// The loop exits before t reaches blendTime, so the exact target is set here.
		this.amplifyColour.BlendAmount = target;
	}
}
