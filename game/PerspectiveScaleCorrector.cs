using UnityEngine;

/// <summary>
/// Also runs in the editor, outside play mode.
/// </summary>
[ExecuteInEditMode]
public class PerspectiveScaleCorrector : MonoBehaviour 
{
	public Camera cam;

	private SpriteRenderer spriteRenderer;
	/// <summary>
	/// Reference size that the orthographic scale is compared against.
	/// </summary>
	public float orthoRef=768f; //768 is the default orthographic size without the scale factor applied
	private float orthoOffset=1f;
}
