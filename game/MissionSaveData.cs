/*
 * Serializable pair of the saved mission level and its per-type progress list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MissionSaveData
{
    public MissionLevel missionLevel;
    public List<MissionProgress> missionProgress;
}
