/*
 * Forwards an animation event to subscribers, passing this component's id.
 */
using UnityEngine;

public class AnimationEventRelay : MonoBehaviour
{
	public event System.Action<string> AnimationRelayEvent = (a) => {};

	public string id;

	public void OnAnimationEvent()
	{
		AnimationRelayEvent(id);
	}
}
