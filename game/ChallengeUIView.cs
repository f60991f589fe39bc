/*
 * Relays a challenge button press to every ChallengePressedEvent subscriber.
 */
using System;
using UnityEngine;

public class ChallengeUIView : MonoBehaviour {

	public event Action ChallengePressedEvent = () => {};

	public void OnChallengeButtonPressed() {
        ChallengePressedEvent();
	}

}
