using UnityEngine;
using System.Collections.Generic; //for Lists

/// <summary>
/// Whole player save, written as one JSON string by SaveManager.
/// </summary>
[System.Serializable()]
public class SaveData 
{
	public int currentMissionDataVersion=0;

	public int cvLevelProgress=0; //for the curriculum vitae meter which increases by 1 with each level passed through in any order 
	public MissionSaveData missionSaveData=new MissionSaveData();
	public MiniGameStarLevelSaveData starLevels;
	public bool isCurriculumLevelIncreasePending=false;
	public bool allMissionsCompleted=false;
	/// <summary>
	/// Indexed by (int)MiniGameType, so these six entries must follow the enum order.
	/// </summary>
	public List<int> miniGameCurriculumLevel=new List<int>();
	public List<bool> miniGameCharacterFirstTime=new List<bool>();
	public bool isCvIncreasePending=true;
	public int currency;
	public float distance;
	public int propsCollectedCount;
	public int cvLevel;
	public bool firstRunnerSceneLoad=true;
	public bool hasViewedIntro=false;
	public int ratingVisitCount=0;
	public bool firstRatingDenied=false;
	public bool ratingCompleted=false;
	public bool isMusicMute=false;
	public bool isSFXmute=false;
	public bool isLightingEnabled=false;
	public int numberOfRuns=0;
	public int numberOfContinues=0;
	/// <summary>
	/// Six slots each, apparently one per mini game, in the same order as the lists.
	/// </summary>
	public int[] mgAttempted=new int[6];
	public int[] mgCompleted=new int[6];
	public int[] mgFailed=new int[6];
	public int[] mgReplayed =new int[6];
	public int[] mgHighestCurriculumLevel=new int[6];

	public SaveData() //default constructor
	{
		//Populate Lists with default values
		// Mini game curriculum level assignments
		miniGameCurriculumLevel.Add(0);
		miniGameCurriculumLevel.Add(0);
		miniGameCurriculumLevel.Add(0);
		miniGameCurriculumLevel.Add(0);
		miniGameCurriculumLevel.Add(0);
		miniGameCurriculumLevel.Add(0);

		// Mini game first time character assignments
		miniGameCharacterFirstTime.Add(true);
		miniGameCharacterFirstTime.Add(true);
		miniGameCharacterFirstTime.Add(true);
		miniGameCharacterFirstTime.Add(true);
		miniGameCharacterFirstTime.Add(true);
		miniGameCharacterFirstTime.Add(true);

		// Created here so that a fresh save has default star levels even when no JSON exists.
		starLevels=new MiniGameStarLevelSaveData();
		isLightingEnabled=false; //off by default
	}

	public void Save() //save current class instance
	{
		SaveManager.Save(this);
	}

	//Mini game curriculum methods
	public void IncreaseAllMiniGameCurriculumLevels()
	{
		// Every MiniGameType except None; each one's index must fall inside
		// miniGameCurriculumLevel.
		MiniGameType[] miniGameTypes=Utility.GetEnumValues<MiniGameType>(MiniGameType.None);

		for (int i = 0; i < miniGameTypes.Length; i++) {
			IncreaseMiniGameCurriculumLevel(miniGameTypes[i]);
		}
	}

	public void IncreaseMiniGameCurriculumLevel(MiniGameType type)
	{
		SetMiniGameCurriculumLevel(type, GetMiniGameCurriculumLevel(type)+1);
	}

	public void SetMiniGameCurriculumLevel(MiniGameType type, int curriculumLevel)
	{
		// Throws if the enum value is past the list length.
		miniGameCurriculumLevel[(int)type]=curriculumLevel; //cast MiniGameType as int using the order of enums
	}

	public int GetMiniGameCurriculumLevel(MiniGameType type)
	{
		return miniGameCurriculumLevel[(int)type]; //cast MiniGameType as int using the order of enums
	}

}
