/*
 * Shows one pre-spawned prop per segment spawn. While the cached mission level has an unfinished
 * prop mission, a coin flip (Random.value above 0.5) picks the prop of the mission's type;
 * otherwise any prop is picked at random.
 */
using UnityEngine;

public class PropSpawner : Spawner<PropCollectable>
{
    #region Public Methods
    public override void OnSpawned ()
    {
        MissionLevel missionLevel = ApplicationModel.RunnerGameModel.CachedMissionLevel;
        base.OnSpawned ();
        if (missionLevel.HasMissionType (MissionType.Prop) && !missionLevel.GetMissionByType (MissionType.Prop).isComplete) {
            float rand = UnityEngine.Random.value;
            if (rand > 0.5f) {
                // The loop has no break, so the last matching prop wins; with no match the
                // previous pick stays and is shown again.
                for (int i = 0; i < spawnedObjects.Length; i++) {
                    if (spawnedObjects [i].type == missionLevel.GetMissionByType (MissionType.Prop).propType) {
                        currentSpawnedObject = spawnedObjects [i];
                    } 
                }
            } else {
                currentSpawnedObject = spawnedObjects [UnityEngine.Random.Range (0, spawnedObjects.Length)];
            }
        } else {
            currentSpawnedObject = spawnedObjects [UnityEngine.Random.Range (0, spawnedObjects.Length)];
        }
        currentSpawnedObject.gameObject.SetActive (true);
    }
    #endregion
}
