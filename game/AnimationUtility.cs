using UnityEngine;
using System.Collections;

public static class AnimationUtility
{
	/// <summary>
	/// Returns -1 when no layer has that name.
	/// </summary>
	public static int ToLayerIndex(this string layerName, Animator animator) {
		for (int i = 0; i < animator.layerCount; ++i)
		{
			if (layerName == animator.GetLayerName(i))
				return i;
		}
		return -1;
	}

	/// <summary>
	/// The coroutine runs on attachedTo. It stops if that object is destroyed or deactivated, and
	/// onComplete is then never called.
	/// </summary>
	public static void PlayAnimationWithCallback(this Animation animation, string name, System.Action onComplete, MonoBehaviour attachedTo) {
		attachedTo.StartCoroutine(PlayAnimationWithCallbackInternal(animation, name, onComplete));
	}

	public static void PlayAnimationThenIdle(this Animation animation, string name, string idleAnimName, MonoBehaviour attachedTo) {
		attachedTo.StartCoroutine(PlayAnimationThenIdleInternal(animation, name, idleAnimName));
	}

	static IEnumerator PlayAnimationWithCallbackInternal(Animation animation, string name, System.Action onComplete) {
		Debug.Log("Play Animation: " + name);

		// Polled once per frame until the named clip stops.
		animation.Play(name);
		// wait until animation has played
		while (animation.IsPlaying(name)) 
		{
			yield return null;
		}

		if (onComplete != null) {
			Debug.Log("Calling animation onComplete: " + onComplete.Method.Name);
			onComplete();
		}
	}

	static IEnumerator PlayAnimationThenIdleInternal(Animation animation, string name, string idleAnimName) {
		Debug.Log("Play Animation: " + name);
		
		animation.Play(name);
		// wait until animation has played
		while (animation.IsPlaying(name)) 
		{
			yield return null;
		}

		// Idle only starts if nothing else began playing meanwhile, so a clip started by other
		// code is not overridden.
		if(!animation.isPlaying) {
			Debug.Log("Playing idle animation: " + idleAnimName);
			animation.Play(idleAnimName);
		}
	}

	public static void Play(this Animator animator, string stateName, string layerName, float normalisedTime = Mathf.NegativeInfinity) {
		// A layer index of -1 makes Animator.Play use the first state with that name on any layer.
		animator.Play(stateName, ToLayerIndex(layerName, animator), normalisedTime);
	}

	// script calling this method can be paused etc, also coroutine in this method here can be stopped independently
	public static IEnumerator PlayAnimationUsingTriggerWithCallback(this Animator animator, string triggerName, string animStateName, System.Action onComplete, MonoBehaviour attachedTo, string layerName = "Base Layer") {
		IEnumerator coroutine = MecAnimPlayWithCallbackTriggerInternal(animator, triggerName, animStateName, layerName, onComplete);
		attachedTo.StartCoroutine(coroutine);
		// Returns the running enumerator so the caller can pass it to StopCoroutine on attachedTo.
		// onComplete is then skipped.
		return coroutine;
	}

	static IEnumerator MecAnimPlayWithCallbackTriggerInternal(Animator animator, string triggerName, string animStateName, string layerName, System.Action onComplete = null) {
		Debug.Log("Play Animation: " + animStateName);

		int layerIndex = 0;
		// A null layerName keeps the base layer, index 0.
		if (layerName != null) layerIndex = ToLayerIndex(layerName, animator);
		// AnimatorStateInfo is a struct snapshot, so every loop below must re-read it to see
		// changes.
		AnimatorStateInfo animStateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);

		// If the trigger never reaches animStateName, the first loop keeps waiting and onComplete
		// is never called.
		animator.SetTrigger(triggerName); 
		// mecanim requires a frame to change (I believe) so check one frame later
		// wait one frame to start the animation
		while(!animStateInfo.IsName(animStateName)) {
			yield return null;
			// update state info to check
			animStateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);
		}

		// wait until the playing animation is finished
		while (animStateInfo.IsName(animStateName))
		{
			yield return null;
			// NOTE: we should really have access to animator.isAnimation so that we didn't have to rely on normalizedTime as a loop break,
			// but for some reason isn't available (this is a weakness of Mecanim).
			// normalizedTime doesn't seem to be reset to 0 after loop, so an exhaustive check is neccessary.
			if(animStateInfo.normalizedTime > 1.0f && !animStateInfo.loop && !animator.IsInTransition(layerIndex)) {
				break;
			}
			animStateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);
		}

		if (onComplete != null) {
			Debug.Log("Calling animation onComplete: " + onComplete.Method.Name);
			onComplete();
		}
	}

	// sometimes a trigger won't do under conditions where it would need to transition to one of several states. In this case we must set an int instead
	// use this method is you don't care how it ends (we add another state once playState == false to 'exit' the animation), otherwise use one with a callback
	public static void PlayAnimationWithCallback(this Animator animator, string paramName, int playValue, int stopValue, string animStateName, string layerName, System.Action onComplete, MonoBehaviour attachedTo) {
		// Set before the coroutine starts, because its first loop only waits while the parameter
		// still equals playValue.
		animator.SetInteger(paramName, playValue);
		attachedTo.StartCoroutine(MecAnimPlayWithCallbackInternal(animator, paramName, playValue, stopValue, animStateName, layerName, onComplete));
	}

	static IEnumerator MecAnimPlayWithCallbackInternal(Animator animator, string paramName, int playValue, int stopValue, string animStateName, string layerName, System.Action onComplete = null) {
		Debug.Log("Play Animation: " + animStateName);

		int layerIndex = 0;
		if (layerName != null) layerIndex = ToLayerIndex(layerName, animator);
		AnimatorStateInfo animStateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);

		// wait until the animation starts
		while(animator.GetInteger(paramName) == playValue && !animStateInfo.IsName(animStateName))
		{
			// Waiting also ends early if other code moves the parameter off playValue.
			yield return null;
			// update state info to check
			animStateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);
		}

		// Once the state is entered, the parameter goes to stopValue so the state is not entered
		// again. This repeats only if something sets it back.
		while(animator.GetInteger(paramName) == playValue && animStateInfo.IsName(animStateName)) {
			animator.SetInteger(paramName, stopValue);
			yield return null;
			
			animStateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);
		}
        
		// wait until the playing animation is finished
		while (animStateInfo.IsName(animStateName))
		{
			yield return null;
			animStateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);
		}
		
		if (onComplete != null) {
			Debug.Log("Calling animation onComplete: " + onComplete.Method.Name);
			onComplete();
		}
	}

	// sometimes a trigger won't do under conditions where it would need to transition to one of several states. In this case we must set an int instead
	// use this method is you don't care how it ends (we add another state once playState == false to 'exit' the animation), otherwise use one with a callback
	public static IEnumerator PlayAnimationWithCallback(this Animator animator, string paramName, bool playValue, string animStateName, string layerName, System.Action onComplete, MonoBehaviour attachedTo) {
		animator.SetBool(paramName, playValue);
		IEnumerator coroutine = MecAnimPlayWithCallbackInternal(animator, paramName, playValue, animStateName, layerName, onComplete);
		attachedTo.StartCoroutine(coroutine);
		return coroutine;
	}

	static IEnumerator MecAnimPlayWithCallbackInternal(Animator animator, string paramName, bool playValue, string animStateName, string layerName, System.Action onComplete = null) {
		Debug.Log("Play Animation: " + animStateName);

		int layerIndex = 0;
		if (layerName != null) layerIndex = ToLayerIndex(layerName, animator);

		AnimatorStateInfo animStateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);

		// mecanim seems to require a frame to change (I believe), so set the value and then check next frame
		animator.SetBool(paramName, playValue);
		// wait until the animation starts
		while(!animStateInfo.IsName(animStateName))
		{
			yield return null;
			// update state info to check
			animStateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);
		}

		// wait until the playing animation finishes
		while(animator.GetBool(paramName) == playValue && animStateInfo.IsName(animStateName)) {
			// Flipped back as soon as the state is entered. The loop below then waits for the
			// state to be left.
			animator.SetBool(paramName, !playValue);
			yield return null;
			
			animStateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);
		}
		
		// wait until the playing animation is finished
		while (animStateInfo.IsName(animStateName))
		{
			yield return null;
			animStateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);
		}
		
		if (onComplete != null) {
			onComplete();
		}
	}

	// sometimes a trigger won't do - this method sets an integer to a value to play an animation, then to another value to ensure that animation only plays 'once'
	// use this when placing animation code in another off-animation script, because it will stop being true as soon as exiting the animation, so we don't need to reset it before we call this again
	public static void PlayOneShotInt(this Animator animator, string paramName, int playValue, int stopValue, MonoBehaviour attachedTo) {
		// Holds playValue for exactly one frame and checks no state.
		attachedTo.StartCoroutine(MecAnimPlayOneShotInt(animator, paramName, playValue, stopValue));
	}
	
	/// <summary>
	/// The same coroutine as the callback version, with no callback.
	/// </summary>
	public static void PlayOneShotInt(this Animator animator, string paramName, int playValue, int stopValue, string animStateName, string layerName, MonoBehaviour attachedTo) {
		animator.SetInteger(paramName, playValue);
		attachedTo.StartCoroutine(MecAnimPlayWithCallbackInternal(animator, paramName, playValue, stopValue, animStateName, layerName, null));
	}

	// same as above but with bool; this assumes an event transition for setting the bool back to original once we've reached our desired state - useful for attacking indirectly (an off-animator Monobehaviour)
	public static void PlayOneShotBool(this Animator animator, string paramName, bool playValue, MonoBehaviour attachedTo) {
		animator.SetBool(paramName, playValue); // normally the animation would exit as soon as anyone changed the variable, so we controll it's value
		attachedTo.StartCoroutine(MecAnimPlayOneShotBool(animator, paramName, playValue));
	}
	
	public static void PlayOneShotBool(this Animator animator, string paramName, bool playValue, string animStateName, string layerName, MonoBehaviour attachedTo) {
		animator.SetBool(paramName, playValue);
		attachedTo.StartCoroutine(MecAnimPlayWithCallbackInternal(animator, paramName, playValue, animStateName, layerName, null));
	}
	
	static IEnumerator MecAnimPlayOneShotBool(Animator animator, string paramName, bool playValue) {
		animator.SetBool(paramName, playValue);
		yield return null; // go into next frame for normal animator-update to play.
		animator.SetBool(paramName, !playValue); // set the variable back to its opposite so we don't trigger future event transitions
	}
	
	static IEnumerator MecAnimPlayOneShotInt(Animator animator, string paramName, int playValue, int stopValue) {
		animator.SetInteger(paramName, playValue);
		yield return null; // go into next frame
		animator.SetInteger(paramName, stopValue);
	}
}
