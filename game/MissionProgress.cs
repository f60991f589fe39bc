/*
 * Serializable record of one mission type's progress count and the mini-game and prop it counts
 * for.
 */
using System;

[Serializable]
public class MissionProgress
{
    public MissionType missionType;
    public int progressValue;
    public MiniGameType miniGameType = MiniGameType.None;
    public PropType propType = PropType.None;

    public MissionProgress(MissionType missionType)
    {
        this.missionType = missionType;
    }
}
