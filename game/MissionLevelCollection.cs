using UnityEngine;

/// <summary>
/// Every mission level in order; version changes whenever the levels change, so saves written
/// against an older set start again from the first level.
/// </summary>
public class MissionLevelCollection : ScriptableObject
{
    public int version;
    public MissionLevel[] missionLevels;
}
