/*
 * Collecting a prop deactivates it as any collectable does, plays the special sound and reports
 * its prop and film effect types to the RunnerSceneController found at Awake.
 */
using UnityEngine;

public class PropCollectable : Collectable
{
	public PropType type = PropType.None;
	public FilmEffectType effectType;

	private RunnerSceneController sceneController;

	public override void Awake()
	{
		base.Awake();
		
		sceneController = FindObjectOfType<RunnerSceneController>();
	}

	public override void OnCollected()
	{		
		base.OnCollected();
		
		AudioManager.Play("sfx_runner_special");
		
		sceneController.OnPropCollected(type, effectType);
	}
}
