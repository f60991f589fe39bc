using System;
using System.Collections.Generic;

/// <summary>
/// A numbered set of missions, complete once all of its missions are.
/// </summary>
[Serializable]
public class MissionLevel
{
    public int levelIndex;
    public List<Mission> missions = new List<Mission>();

    public bool IsComplete
    {
        get { return missions.TrueForAll(m => m.IsComplete); }
    }

    public bool HasMissionType(MissionType type)
    {
        return GetMissionByType(type) != null;
    }

    public Mission GetMissionByType(MissionType type)
    {
        return missions.Find(m => m.type == type);
    }

    /// <summary>
    /// A deep copy, with no event subscribers.
    /// </summary>
    public MissionLevel Clone()
    {
        MissionLevel copy = new MissionLevel();
        copy.levelIndex = levelIndex;
        foreach (Mission mission in missions)
        {
            Mission missionCopy = new Mission();
            missionCopy.type = mission.type;
            missionCopy.value = mission.value;
            missionCopy.miniGameType = mission.miniGameType;
            missionCopy.propType = mission.propType;
            missionCopy.isComplete = mission.isComplete;
            copy.missions.Add(missionCopy);
        }
        return copy;
    }
}
