using UnityEngine;

/// <summary>
/// Writes the frames per second, averaged over updateInterval seconds, into the GUIText on its
/// object.
/// </summary>
public class FramerateTracker : MonoBehaviour
{
	public float updateInterval = 0.5f;

	private GUIText guiText;
	private float timeLeft;
	private int frames;

	void Start()
	{
		guiText = GetComponent<GUIText>();
		timeLeft = updateInterval;
	}

	void Update()
	{
		timeLeft -= Time.unscaledDeltaTime;
		frames++;
		if (timeLeft <= 0f)
		{
			guiText.text = "[FPS] " + (frames / (updateInterval - timeLeft)).ToString("F1");
			timeLeft = updateInterval;
			frames = 0;
		}
	}
}
