using UnityEngine;

[System.Serializable()]
public class AccountantCurriculumLevel
{
	//data 
	public float hourlyRateFactor; //--factorX
	/// <summary>
	/// With hourlyRateFactor, the game derives the hourly rate from these two values.
	/// </summary>
	public float hourlyRatePlusN; //--n
	public int minHours=1; //--included prediction table for future use
	public int maxHours=10; //--default value, can be 24 or higher if needed
	/// <summary>
	/// -1 means unset. When both are set, the rate is shown as a range in place of the derived
	/// value.
	/// </summary>
	public float hourlyRateRangeMin=-1f; // hourly rate display values expressed as a range instead of game function derived, for teaching
	public float hourlyRateRangeMax=-1f; // hourly rate display values expressed as a range instead of game function derived, for teaching
	public bool includeRunningTotal=true; // whether or not this level's WORK sequence is highlighted and retained in accounting summary table, should be false the first time a 4+hour shift is displayed so that it doesn't clash over the paycheck
}
