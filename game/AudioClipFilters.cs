using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Dictionary of functions used to filter audio clips.
/// </summary>
public static class AudioClipFilters
{
	private static Dictionary<string,Func<Hashtable,bool>> funcs = new Dictionary<string, Func<Hashtable, bool>>();

	/// <summary>
	/// Gets the filter for the given string key.
	/// </summary>
	/// <returns>The filter.</returns>
	/// <param name="key">Filter key.</param>.
	public static Func<Hashtable,bool> GetFilter(string key)
	{
		// The table is filled lazily on first lookup.
		if (funcs.Count == 0)
		{
			Populate();
		}
		if (funcs.ContainsKey(key))
		{
			return funcs[key];
		}
		return null;
	}

	/// <summary>
	/// Populates the dictionary with the known filter functions.
	/// </summary>
	private static void Populate()
	{
		if (funcs.Count > 0) { return; }
		#pragma warning disable
		// A missing isEarly key counts as false; a present value must be a bool or the cast
		// throws.
		if (!funcs.ContainsKey("isEarly==false")) { funcs.Add("isEarly==false", d => { var earlyLevel = d.ContainsKey("isEarly") ? (bool)d["isEarly"] : false; return earlyLevel == false;}); }
		if (!funcs.ContainsKey("isEarly==true")) { funcs.Add("isEarly==true", d => { var earlyLevel = d.ContainsKey("isEarly") ? (bool)d["isEarly"] : false; return earlyLevel == true;}); }

	}
}
