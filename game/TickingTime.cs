/*
 * Writes a time into four text meshes, each padded to at least two digits, so 7 shows as 07 and
 * 123 stays 123.
 */
using UnityEngine;

public class TickingTime : MonoBehaviour
{	
	public TextMesh hoursText;
	public TextMesh minutesText;
	public TextMesh secondsText;
	public TextMesh millisecondsText;

	public void SetTime(int hours, int minutes, int seconds, int milliseconds)
	{
		hoursText.text = hours.ToString("00");
		minutesText.text = minutes.ToString("00");
		secondsText.text = seconds.ToString("00");
		millisecondsText.text = milliseconds.ToString("00");
	}
}
