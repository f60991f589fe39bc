/*
 * Marks a mini-game spot in a runner segment. A hit passes this trigger to RunnerSceneController.
 * Each spawn re-enables the collider and shows the arrow only while the current mini-game mission
 * matches this trigger's type and is not complete.
 */
using UnityEngine;

public class MiniGameTrigger : Triggerable, ISegmentSpawnMessageReceiver {

    public MiniGameType miniGameType;
    public Transform cameraTransform;
    public Transform speechBubbleTransform;
    public Animator arrowAnimator;

    private RunnerSceneController runnerSceneController;
    private MissionManager missionManager;

    public override void Awake () {
        base.Awake();

        runnerSceneController = FindObjectOfType<RunnerSceneController>();
        missionManager = FindObjectOfType<MissionManager>();
    }

    public override void Triggered () {
        runnerSceneController.OnMiniGameCollision(this);
    }

    public void OnSpawned () {
        // A one-shot Triggerable disables its collider after firing, so this restores it each time
        // the segment is spawned.
        EnableTriggerCollider(true);

        Mission miniGameMission = missionManager.GetMissionByType(MissionType.MiniGame);
        if(miniGameMission != null && miniGameMission.miniGameType == this.miniGameType && !miniGameMission.IsComplete) {
            arrowAnimator.gameObject.SetActive(true);
        } else {
            arrowAnimator.gameObject.SetActive(false);
        }
    }
}
