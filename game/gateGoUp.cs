/*
 * Sets the gate animator's gateRaise flag whenever anything enters the trigger.
 */
using UnityEngine;

public class gateGoUp : MonoBehaviour {

	public Animator gateAnim;

	void OnTriggerEnter( Collider other )
	{
		gateAnim.SetBool("gateRaise",true);
	}

}
