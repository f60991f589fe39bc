using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's analytics front: events reach the analytics service once Init has run.
/// </summary>
public static class Analytics
{
	private static bool isInitialised = false;

	public static void Init()
	{
		isInitialised = true;
	}

	public static void CustomEvent(string customEventName, Dictionary<string, object> eventData)
	{
		if (!isInitialised)
		{
			return;
		}
		UnityEngine.Analytics.Analytics.CustomEvent(customEventName, eventData);
	}
}
