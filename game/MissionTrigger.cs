/*
 * Reports valueIncrement of progress for missionType to the scene's MissionManager whenever a
 * matching layer enters.
 */
using UnityEngine;

public class MissionTrigger : Triggerable {

    public MissionType missionType;
    public int valueIncrement = 1;

    private MissionManager missionManager;

    public override void Awake () {
        base.Awake();

        missionManager = FindObjectOfType<MissionManager>();
    }

    public override void Triggered () {
        missionManager.IncreaseMissionProgress(missionType, valueIncrement);
    }
}
