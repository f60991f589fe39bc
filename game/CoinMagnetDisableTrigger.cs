/*
 * When triggered, turns off the coin magnet on the RunnerCharacterController found in the scene at
 * Awake.
 */
using UnityEngine;

public class CoinMagnetDisableTrigger : Triggerable 
{
	private RunnerCharacterController runnerCharacter;

	public override void Awake()
	{
		base.Awake();
		
		runnerCharacter = FindObjectOfType<RunnerCharacterController>();
	}

	public override void Triggered()
	{
		runnerCharacter.EnableCoinMagnet(false);
	}
}
