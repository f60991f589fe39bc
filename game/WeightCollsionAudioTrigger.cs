/*
 * Unity runs this collision handler as a coroutine. When allowed, it plays a weight or floor
 * impact sound and then ignores further collisions for half a second.
 */
using System.Collections;
using UnityEngine;

public class WeightCollsionAudioTrigger : MonoBehaviour
{
	public bool allowAudioTrigger = false;
	private bool timeout;


	public IEnumerator OnCollisionEnter2D(Collision2D collision)
	{
		if ((allowAudioTrigger) && (!timeout))
		{
			if (collision.gameObject.layer == LayerMask.NameToLayer("Weight"))
			{
				AudioManager.Play("sfx_minigames_camera_weightimpact");
			}
			else
			{
				AudioManager.Play("sfx_minigames_camera_floorimpact");
			}

			timeout = true;
			yield return new WaitForSeconds(0.5f);
			timeout = false;
		}
	}
}
