using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's shared helpers: delayed actions, enum lists and small collection and string helpers.
/// </summary>
public static class Utility
{
	private static Dictionary<string, Coroutine> keyedActions = new Dictionary<string, Coroutine>();

#region Actions

	/// <summary>
	/// Runs the action once after the delay (on the next frame for a delay of 0 or less), as a
	/// coroutine on the owner; a non-empty key lets CancelAction stop it.
	/// </summary>
	public static Coroutine PerformAction(MonoBehaviour owner, float delay, Action action, string key = "")
	{
		string fullKey = ActionKey(owner, key);
		Coroutine coroutine = owner.StartCoroutine(PerformActionRoutine(delay, action, fullKey));
		if (fullKey != null && coroutine != null)
		{
			keyedActions[fullKey] = coroutine;
		}
		return coroutine;
	}

	public static void CancelAction(MonoBehaviour owner, string key)
	{
		string fullKey = ActionKey(owner, key);
		Coroutine coroutine;
		if (fullKey != null && keyedActions.TryGetValue(fullKey, out coroutine))
		{
			keyedActions.Remove(fullKey);
			owner.StopCoroutine(coroutine);
		}
	}

	private static string ActionKey(MonoBehaviour owner, string key)
	{
		return string.IsNullOrEmpty(key) ? null : owner.GetInstanceID() + "/" + key;
	}

	private static IEnumerator PerformActionRoutine(float delay, Action action, string fullKey)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		else
		{
			yield return null;
		}
		if (fullKey != null)
		{
			keyedActions.Remove(fullKey);
		}
		action();
	}

#endregion

#region Enums and collections

	/// <summary>
	/// Every value of the enum in declaration order, leaving out the excluded one.
	/// </summary>
	public static T[] GetEnumValues<T>(T excluded)
	{
		return Enum.GetValues(typeof(T)).Cast<T>().Where(v => !v.Equals(excluded)).ToArray();
	}

	public static T RandomElement<T>(this IEnumerable<T> source)
	{
		List<T> items = source.ToList();
		if (items.Count == 0)
		{
			return default(T);
		}
		return items[UnityEngine.Random.Range(0, items.Count)];
	}

	public static string RemoveWhitespace(this string text)
	{
		return new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());
	}

	public static void Shuffle<T>(List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
	}

	/// <summary>
	/// The text of the value's Description attribute, else its name.
	/// </summary>
	public static string GetDescription(this Enum value)
	{
		DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(value.GetType().GetField(value.ToString()), typeof(DescriptionAttribute));
		return description != null ? description.Description : value.ToString();
	}

#endregion

#region Maths

	/// <summary>
	/// Maps value from the range inA..inB onto outA..outB, unclamped.
	/// </summary>
	public static float LerpRange(float outA, float outB, float inA, float inB, float value)
	{
		return outA + (outB - outA) * (value - inA) / (inB - inA);
	}

	/// <summary>
	/// The nearest multiple of step.
	/// </summary>
	public static float ToNearest(float value, float step)
	{
		return Mathf.Round(value / step) * step;
	}

	/// <summary>
	/// The multiple of step at or below value.
	/// </summary>
	public static int ToNearestFloor(int value, int step)
	{
		return Mathf.FloorToInt((float)value / step) * step;
	}

#endregion

#region Objects

	public static void SetLayerRecursive(GameObject target, int layer)
	{
		target.layer = layer;
		foreach (Transform child in target.transform)
		{
			SetLayerRecursive(child.gameObject, layer);
		}
	}

	/// <summary>
	/// The components under the owner's object (itself included) that implement T.
	/// </summary>
	public static T[] GetComponentsInChildrenByInterface<T>(UnityEngine.Component owner)
	{
		return owner.GetComponentsInChildren<UnityEngine.Component>(true).OfType<T>().ToArray();
	}

#endregion
}
