/*
 * At Start, sets the attached Camera's depth texture mode to Depth, replacing any earlier mode.
 */
using UnityEngine;

public class TurnOnDepthBuffer : MonoBehaviour
{
	public void Start()
	{
		Camera cam = GetComponent<Camera>();
		cam.depthTextureMode = DepthTextureMode.Depth;
	}
}
