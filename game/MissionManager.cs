/*
 * Tracks the player's current mission level and one progress entry per mission type, and keeps
 * both in ApplicationModel.SaveData. Init must run first. It rebuilds the progress list, loads the
 * saved level, restores some saved progress and subscribes to each mission's completion event. If
 * nothing is saved or the data version has changed, the saved level is replaced by a fresh clone
 * of the asset's first level. Gameplay code then calls IncreaseMissionProgress or
 * SetMissionProgress, which write an entry and re-check every mission against its target. Mission
 * completions are forwarded as events, plus a level event when the level reports complete, and
 * SetMissionLevel swaps levels, saves and re-runs Init.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MissionManager : MonoBehaviour
{
    /// <summary>
    /// Starting each event with an empty delegate lets the class raise it directly, with no null
    /// check, when nobody has subscribed.
    /// </summary>
    public event Action<Mission> MissionCompleteEvent = delegate { };
    public event Action<MissionLevel> MissionLevelCompleteEvent = delegate { };
    public event Action<MissionLevel> NewMissionLevelEvent = delegate { };

    public MissionLevelCollection missionLevelCollectionAsset;

    /// <summary>
    /// Null until Reset or Init runs, so Missions, HasMissionType and GetMissionByType need one of
    /// those calls first.
    /// </summary>
    private MissionLevel currentMissionLevel;
    public MissionLevel MissionLevel { get { return currentMissionLevel; } }
    public List<Mission> Missions { get { return currentMissionLevel.missions; } }
    /// <summary>
    /// Indexed by the integer value of MissionType, so the entry at index (int)t tracks type t;
    /// every lookup in this class assumes that layout.
    /// </summary>
    private List<MissionProgress> missionProgressList = new List<MissionProgress>();
    public List<MissionProgress> MissionProgress { get { return missionProgressList; } }

    public void Init()
    {
        // Reset leaves currentMissionLevel set, so the subscription loop below runs over the
        // loaded level's missions.
        Reset();

        for (int i = 0; i < currentMissionLevel.missions.Count; i++)
        {
            currentMissionLevel.missions[i].MissionCompleteEvent += OnMissionComplete;
        }
    }

    public void OnDestroy()
    {
        for (int i = 0; i < currentMissionLevel.missions.Count; i++)
        {
            currentMissionLevel.missions[i].MissionCompleteEvent -= OnMissionComplete;
        }
    }

    public void Reset()
    {
        // Progress is rebuilt first so the list has an entry at each index before
        // LoadMissionProgressFromSave writes into it. The level is loaded before the progress
        // because its fallback path replaces the saved progress with zeros.
        ResetAllMissionProgress();
        LoadMissionLevelFromSave();
        LoadMissionProgressFromSave();
    }

    public void LoadMissionLevelFromSave()
    {
        currentMissionLevel = ApplicationModel.SaveData.missionSaveData.missionLevel;

        // Example: if the asset's version is raised, the saved level is dropped even when present,
        // and play restarts from the asset's first level with cleared progress.
        if (currentMissionLevel == null ||
            ApplicationModel.SaveData.currentMissionDataVersion != missionLevelCollectionAsset.version)
        {
            currentMissionLevel = missionLevelCollectionAsset.missionLevels[0].Clone();
            ResetAllMissionProgress(true);
            // Saving here also records the asset's version, so the next load takes the saved level
            // instead of falling back again.
            SaveMissionLevelData();
        }
    }

    /// <summary>
    /// Only Prop, MiniGame and DuckUnderObstacle progress is restored; every other type keeps the
    /// zero set by ResetAllMissionProgress. The saved list is indexed by enum value, so it must
    /// hold at least as many entries as the highest of these.
    /// </summary>
    public void LoadMissionProgressFromSave()
    {
        SaveData saveData = ApplicationModel.SaveData;

        if (saveData.missionSaveData.missionProgress != null)
        {
            MissionProgress savedMissionProgress = saveData.missionSaveData.missionProgress[(int)MissionType.Prop];
            MissionProgress currentMissionProgress = missionProgressList[(int)MissionType.Prop];
            currentMissionProgress.progressValue = savedMissionProgress.progressValue;
            // Prop also restores its propType so CompleteMissionProgress can match it against the
            // mission's prop. The other two restore only the count, and their other fields keep
            // the defaults set by ResetAllMissionProgress.
            currentMissionProgress.propType = savedMissionProgress.propType;

            savedMissionProgress = saveData.missionSaveData.missionProgress[(int)MissionType.MiniGame];
            currentMissionProgress = missionProgressList[(int)MissionType.MiniGame];
            currentMissionProgress.progressValue = savedMissionProgress.progressValue;

            savedMissionProgress = saveData.missionSaveData.missionProgress[(int)MissionType.DuckUnderObstacle];
            currentMissionProgress = missionProgressList[(int)MissionType.DuckUnderObstacle];
            currentMissionProgress.progressValue = savedMissionProgress.progressValue;


        }
    }

    public void SaveMissionLevelData()
    {
        ApplicationModel.SaveData.missionSaveData.missionLevel = currentMissionLevel;
        // The list is copied but its MissionProgress objects are not, so the saved list and
        // missionProgressList share entries until the next ResetAllMissionProgress creates new
        // ones.
        ApplicationModel.SaveData.missionSaveData.missionProgress = new List<MissionProgress>(missionProgressList);
        // Stored so LoadMissionLevelFromSave can tell whether this save matches the current asset.
        ApplicationModel.SaveData.currentMissionDataVersion = missionLevelCollectionAsset.version;
        ApplicationModel.SaveData.Save();
    }

    /// <summary>
    /// Checks each progress entry against the current level's mission of the same type and marks
    /// that mission complete once the count reaches its target. Missions already complete, or whose
    /// type the level lacks, are skipped.
    /// </summary>
    public void CompleteMissionProgress()
    {
        foreach (MissionProgress missionProgress in missionProgressList)
        {
            if (currentMissionLevel.HasMissionType(missionProgress.missionType))
            {
                Mission mission = currentMissionLevel.GetMissionByType(missionProgress.missionType);

                if (!mission.IsComplete)
                {
                    // For Any and Prop the count applies only when the entry is for the same
                    // mini-game or prop as the mission, and None never counts as a match. Example:
                    // a Prop mission for prop P with value 5 completes once the Prop entry has
                    // propType P and a count of 5 or more; the same count for another prop does
                    // nothing.
                    if (missionProgress.missionType == MissionType.Any ||
                        missionProgress.missionType == MissionType.Prop)
                    {
                        if ((mission.miniGameType != MiniGameType.None && 
                             mission.miniGameType == missionProgress.miniGameType) ||
                            (mission.propType != PropType.None && 
                             mission.propType == missionProgress.propType))
                        {
                            if (missionProgress.progressValue >= mission.value)
                            {
                                mission.IsComplete = true;
                            }
                        }
                    }
                    else
                    {
                        // Other types compare the count alone: a Coins mission of 100 completes at
                        // the first check where the Coins entry has reached 100.
                        if (missionProgress.progressValue >= mission.value)
                        {
                            mission.IsComplete = true;
                        }
                    }
                }
            }
        }
    }

    public bool HasMissionType(MissionType type)
    {
        return currentMissionLevel.HasMissionType(type);
    }

    public Mission GetMissionByType(MissionType type)
    {
        return currentMissionLevel.GetMissionByType(type);
    }

    public void IncreaseMissionLevel()
    {
        // Progress is cleared, in the save as well, before SetMissionLevel checks the range. On
        // the last level the counts are therefore zeroed even though the level stays the same.
        ResetAllMissionProgress(true);
        SetMissionLevel(currentMissionLevel.levelIndex + 1);
    }

    public void SetMissionLevel(int missionLevel)
    {
        // Out-of-range indices are ignored, with no save and no event.
        if (missionLevel >= 0 && missionLevel < missionLevelCollectionAsset.missionLevels.Length)
        {
            // Clean up old missions
            for (int i = 0; i < currentMissionLevel.missions.Count; i++)
            {
                // Unsubscribing before the swap stops the old missions from calling
                // OnMissionComplete after they are replaced.
                currentMissionLevel.missions[i].MissionCompleteEvent -= OnMissionComplete;
            }

            currentMissionLevel = missionLevelCollectionAsset.missionLevels[missionLevel].Clone();
            // Must come before Init: Init reloads the level from save data, so without this save
            // it would load the previous level back.
            SaveMissionLevelData();
            // Init also rebuilds progress and restores the Prop, MiniGame and DuckUnderObstacle
            // counts the save just wrote. Those counts carry over to the new level unless
            // IncreaseMissionLevel cleared them first.
            Init();
            NewMissionLevelEvent(currentMissionLevel);
        }
    }

    public void ResetAllMissionProgress(bool clearSaveDataProgress = false)
    {
        missionProgressList.Clear();

        MissionType[] missionTypes = Utility.GetEnumValues<MissionType>(MissionType.Any);
        for (int i = 0; i < missionTypes.Length; i++)
        {
            // Each Insert needs an index no larger than the current count. For each entry to land
            // at its own enum value, the values must start at zero and come in ascending order
            // with no gaps.
            missionProgressList.Insert((int)missionTypes[i], new MissionProgress(missionTypes[i]));
        }

        if (clearSaveDataProgress)
        {
            // Passing true also replaces the saved progress with these fresh entries, so a later
            // LoadMissionProgressFromSave restores zeros.
            ApplicationModel.SaveData.missionSaveData.missionProgress = new List<MissionProgress>(missionProgressList);
        }
    }

    public void SetMissionProgress(MissionType missionType, int value, MiniGameType miniGameType = MiniGameType.None,
                                   PropType propType = PropType.None)
    {
        // missionType indexes the list directly. The mini-game and prop fields are overwritten on
        // every call, so leaving them at None clears an earlier match.
        missionProgressList[(int)missionType].progressValue = value;
        missionProgressList[(int)missionType].miniGameType = miniGameType;
        missionProgressList[(int)missionType].propType = propType;

        // Every write re-checks all missions, not only the one of this type.
        CompleteMissionProgress();
    }

    public void IncreaseMissionProgress(MissionType missionType, int value, MiniGameType miniGameType = MiniGameType.None,
                                        PropType propType = PropType.None)
    {
        // Stays 0 when no entry matches, so the first report for a mini-game or prop starts from
        // value.
        int currentValue = 0;

        // Specific MissionType count everything done in that mini game.
        if (missionType == MissionType.Any || missionType == MissionType.Prop)
        {
            // Searches every entry, not just the one for missionType, and takes the count of the
            // last entry whose non-None mini-game or prop equals the one given. Example: if the
            // Any entry holds mini-game M at 3 and M is reported with value 1, the entry becomes
            // 4. Reporting a different mini-game N then starts again from 1 and replaces M.
            foreach (MissionProgress missionProgress in missionProgressList)
            {
                if ((missionProgress.miniGameType != MiniGameType.None && 
                     missionProgress.miniGameType == miniGameType) ||
                    (missionProgress.propType != PropType.None && 
                     missionProgress.propType == propType))
                {
                    currentValue = missionProgress.progressValue;
                }
            }
        }
        else
        {
            // Other types read their own entry: Coins at 10 increased by 5 becomes 15.
            currentValue = missionProgressList[(int)missionType].progressValue;
        }

        SetMissionProgress(missionType, (currentValue + value), miniGameType, propType);
    }




    /// <summary>
    /// Raises the mission event first, then the level event only when the level's IsComplete is
    /// true.
    /// </summary>
    private void OnMissionComplete(Mission mission)
    {
        MissionCompleteEvent(mission);

        if (currentMissionLevel.IsComplete)
        {
            MissionLevelCompleteEvent(currentMissionLevel);
        }
    }

    // Static Methods
    public static string GetMissionText(Mission mission)
    {
        // Types without a case here, Any among them, get the invalid-type text.
        switch (mission.type)
        {
        case MissionType.Coins:
            return string.Format("Collect {0} {1}.", mission.value,
                                 mission.value == 1 ? "coin" : "coins");
        case MissionType.Distance:
            return string.Format("Run {0} {1}.", mission.value,
                                 mission.value == 1 ? "metre" : "metres");
        case MissionType.DuckUnderObstacle:
            return string.Format("Duck under {0} {1}.", mission.value,
                                 mission.value == 1 ? "obstacle" : "obstacles");
        case MissionType.JumpOverObstacle:
            return string.Format("Jump over {0} {1}.", mission.value,
                                 mission.value == 1 ? "obstacle" : "obstacles");
        case MissionType.Prop:
            // The prop description is made plural by adding s when value is above one: a value of
            // 3 gives Collect 3, then the description with s appended.
            return string.Format("Collect {0} {1}{2}.", mission.value, mission.propType.GetDescription(),
                                 mission.value > 1 ? "s" : string.Empty);
        case MissionType.MiniGame:
            // Mini-game missions leave value out of their text.
            return string.Format("Help the {0}.", mission.miniGameType.GetDescription());
        default:
            return string.Format("Invalid mission type {0}.", mission.type.ToString());
        }
    }

}
