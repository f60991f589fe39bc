/*
 * Pulses the alpha of this renderer's material colour between zero and its starting alpha, using
 * real time so it runs even with Time.timeScale at 0.
 */
using UnityEngine;

public class WarningLightPulse : MonoBehaviour
{
	public float frequency = 1f;

	private Material material;
	private int colourId;
	private Color warningLightColour;
	private float maxAlpha;
	
	public void Awake()
	{
		// Reading .material gives this renderer its own material instance, so objects sharing the
		// asset do not pulse.
		material = GetComponent<MeshRenderer>().material;
		colourId = Shader.PropertyToID("_Color");
		warningLightColour = material.GetColor(colourId);
		maxAlpha = warningLightColour.a;
	}

	public void Update()
	{
		warningLightColour.a = maxAlpha * Pulse(Time.realtimeSinceStartup);

		material.SetColor(colourId, warningLightColour);
	}

	private float Pulse(float time)
	{
		// Maps the sine from -1..1 to 0..1; 6.28 approximates 2π, so frequency is in cycles per
		// second.
		return 0.5f * (1f + Mathf.Sin(6.28f * frequency * time));
	}
}
