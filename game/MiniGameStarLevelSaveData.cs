/*
 * Keeps a star level for each mini-game in four lists: earned, unlocked, and a cached copy of
 * each. Getters and setters look up entries by mini-game type. isStarLevelChanged shows whether
 * the last earned or unlocked set found its type. CacheCurrentStarLevelData copies the current
 * values into the caches by index and clears the flag. That copy depends on every list having the
 * same types in the same order, which the constructor sets up.
 */
using UnityEngine;
using System.Collections.Generic; //for Lists

[System.Serializable()]
public class MiniGameStarLevelSaveData
{
	/// <summary>
	/// Set to true by SetEarnedStarLevel or SetUnlockedStarLevel when the type is found. Cleared by
	/// CacheCurrentStarLevelData and by both cached setters.
	/// </summary>
	public bool isStarLevelChanged=false;
	public List<MiniGameStarLevel> earnedStarLevels=new List<MiniGameStarLevel>();
	public List<MiniGameStarLevel> unlockedStarLevels=new List<MiniGameStarLevel>();
	public List<MiniGameStarLevel> cachedEarnedStarLevels=new List<MiniGameStarLevel>();
	public List<MiniGameStarLevel> cachedUnlockedStarLevels=new List<MiniGameStarLevel>();

	/// <summary>
	/// Every type starts with earned -1 and unlocked 0, and the caches start equal to the live
	/// lists so nothing reads as changed. All four lists use the same six types in the same order
	/// because caching copies by index.
	/// </summary>
	public MiniGameStarLevelSaveData() //default constructor
	{
		earnedStarLevels.Add(new MiniGameStarLevel(MiniGameType.Accountant, -1));
		earnedStarLevels.Add(new MiniGameStarLevel(MiniGameType.ExplosivesExpert, -1));
		earnedStarLevels.Add(new MiniGameStarLevel(MiniGameType.KeyGrip, -1));
		earnedStarLevels.Add(new MiniGameStarLevel(MiniGameType.MakeUpArtist, -1));
		earnedStarLevels.Add(new MiniGameStarLevel(MiniGameType.PropsDesigner, -1));
		earnedStarLevels.Add(new MiniGameStarLevel(MiniGameType.StuntWoman, -1));

		unlockedStarLevels.Add(new MiniGameStarLevel(MiniGameType.Accountant, 0));
		unlockedStarLevels.Add(new MiniGameStarLevel(MiniGameType.ExplosivesExpert, 0));
		unlockedStarLevels.Add(new MiniGameStarLevel(MiniGameType.KeyGrip, 0));
		unlockedStarLevels.Add(new MiniGameStarLevel(MiniGameType.MakeUpArtist, 0));
		unlockedStarLevels.Add(new MiniGameStarLevel(MiniGameType.PropsDesigner, 0));
		unlockedStarLevels.Add(new MiniGameStarLevel(MiniGameType.StuntWoman, 0));

		cachedEarnedStarLevels.Add(new MiniGameStarLevel(MiniGameType.Accountant, -1));
		cachedEarnedStarLevels.Add(new MiniGameStarLevel(MiniGameType.ExplosivesExpert, -1));
		cachedEarnedStarLevels.Add(new MiniGameStarLevel(MiniGameType.KeyGrip, -1));
		cachedEarnedStarLevels.Add(new MiniGameStarLevel(MiniGameType.MakeUpArtist, -1));
		cachedEarnedStarLevels.Add(new MiniGameStarLevel(MiniGameType.PropsDesigner, -1));
		cachedEarnedStarLevels.Add(new MiniGameStarLevel(MiniGameType.StuntWoman, -1));

		cachedUnlockedStarLevels.Add(new MiniGameStarLevel(MiniGameType.Accountant, 0));
		cachedUnlockedStarLevels.Add(new MiniGameStarLevel(MiniGameType.ExplosivesExpert, 0));
		cachedUnlockedStarLevels.Add(new MiniGameStarLevel(MiniGameType.KeyGrip, 0));
		cachedUnlockedStarLevels.Add(new MiniGameStarLevel(MiniGameType.MakeUpArtist, 0));
		cachedUnlockedStarLevels.Add(new MiniGameStarLevel(MiniGameType.PropsDesigner, 0));
		cachedUnlockedStarLevels.Add(new MiniGameStarLevel(MiniGameType.StuntWoman, 0));
	}

	public bool IsStarLevelChanged
	{
		get{ return isStarLevelChanged; }
	}

	/// <summary>
	/// Returns the live list itself, not a copy, so a caller that edits it changes this save data
	/// directly.
	/// </summary>
	public List<MiniGameStarLevel> EarnedStarLevels
	{
		get{ return earnedStarLevels; }
	}

	public List<MiniGameStarLevel> UnlockedStarLevels
	{
		get{ return unlockedStarLevels; }
	}
	
	public List<MiniGameStarLevel> CachedEarnedStarLevels
	{
		get{ return cachedEarnedStarLevels; }
	}

	public List<MiniGameStarLevel> CachedUnlockedStarLevels
	{
		get{ return cachedUnlockedStarLevels; }
	}
	
	public void CacheCurrentStarLevelData()
	{
		// Copies only starLevel into the existing cached objects instead of sharing them, so later
		// writes to the live entries do not change the cache.
		for (int i=0; i<earnedStarLevels.Count; i++) {
			cachedEarnedStarLevels[i].starLevel=earnedStarLevels[i].starLevel;
		}
		
		for (int i=0; i<unlockedStarLevels.Count; i++) {
			cachedUnlockedStarLevels[i].starLevel=unlockedStarLevels[i].starLevel;
		}

		isStarLevelChanged=false;
	}

	//Earned
	public int GetEarnedStarLevel(MiniGameType type)
	{
		return GetStarLevelListValue(earnedStarLevels, type);
	}

	public void SetEarnedStarLevel(MiniGameType type, int starLevel)
	{
		// The flag shows only the most recent set: it is true whenever the type is found, even if
		// the value stays the same, and false if the type is missing, which overwrites an earlier
		// true.
		isStarLevelChanged=SetStarLevelListValue(earnedStarLevels, type, starLevel);
	}

	//Unlocked
	public int GetUnlockedStarLevel(MiniGameType type)
	{
		return GetStarLevelListValue(unlockedStarLevels, type);
	}
	
	public void SetUnlockedStarLevel(MiniGameType type, int unlockedStarLevel)
	{
		isStarLevelChanged=SetStarLevelListValue(unlockedStarLevels, type, unlockedStarLevel);
	}
	
	//Cached "Earned"
	public int GetCachedEarnedStarLevel(MiniGameType type)
	{
		return GetStarLevelListValue(cachedEarnedStarLevels, type);
	}
	
	public void SetCachedEarnedStarLevel(MiniGameType type, int starLevel)
	{
		SetStarLevelListValue(cachedEarnedStarLevels, type, starLevel);
		// Clears the flag whether or not the type was found in the cached list.
		isStarLevelChanged=false; //cache set only when charts are first displayed, so this flags changed star levels that need to transition before a new chart is loaded in
	}
	
	//Cached "Unlocked"
	public int GetCachedUnlockedStarLevel(MiniGameType type)
	{
		return GetStarLevelListValue(cachedUnlockedStarLevels, type);
	}
	
	public void SetCachedUnlockedStarLevel(MiniGameType type, int starLevel)
	{
		SetStarLevelListValue(cachedUnlockedStarLevels, type, starLevel);
		isStarLevelChanged=false; //cache set only when charts are first displayed, so this flags changed star levels that need to transition before a new chart is loaded in
	}

	/// <summary>
	/// Linear search that returns the first entry with a matching type. It returns -1 when the type
	/// is missing, the same value as the default "nothing earned", so a caller cannot tell the two
	/// apart.
	/// </summary>
	private int GetStarLevelListValue(List<MiniGameStarLevel> starLevelList, MiniGameType type) //private method used for above generic Earned and Unlocked list methods
	{
		for (int i=0; i<starLevelList.Count; i++) {
			if (starLevelList[i].miniGameType==type) {
				return starLevelList[i].starLevel;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Writes to the first entry with a matching type only, and returns whether it found one.
	/// </summary>
	private bool SetStarLevelListValue(List<MiniGameStarLevel> starLevelList, MiniGameType type, int value) //private method used for above generic Earned and Unlocked list methods
	{
		for (int i=0; i<starLevelList.Count; i++) {
			if (starLevelList[i].miniGameType==type) {
				starLevelList[i].starLevel=value;
				return true;
			}
		}
		
		return false;
	}
}
