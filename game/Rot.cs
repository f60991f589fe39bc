/*
 * Spins its object about its local up axis at 45 degrees per second, starting from a random yaw.
 */
using UnityEngine;

public class Rot : MonoBehaviour
{
	private float offset;

	public void Awake()
	{
		offset = Random.Range(0f, 360f);
		transform.rotation = Quaternion.Euler(0f, offset, 0f);
	}

	public void Update()
	{
		transform.Rotate(Vector3.up, 45f * Time.deltaTime);
	}
}
