/*
 * Chooses which pre-spawned mini-game trigger to show each time its segment spawns. When the
 * mission level has a mini-game mission, a counter on the runner game model, shared with the track
 * controller, paces the choice. At zero or below, the trigger matching the mission's mini-game
 * type is forced and the counter is re-rolled. Otherwise a random trigger is shown, and the
 * counter is re-rolled if that random pick happens to match. Without such a mission the pick is
 * uniformly random, and the chosen trigger is activated with its trigger collider on.
 */
using UnityEngine;

public class MiniGameTriggerSpawner : Spawner<MiniGameTrigger>, ISegmentSpawnMessageReceiver
{
    
    #region Unity Methods
    public override void Awake()
    {
        base.Awake();
        missionManager = FindObjectOfType<MissionManager>();
        // Until a first pick, the previous trigger that a forced spawn without a match keeps is the first.
        currentSpawnedObject = spawnedObjects[0];
    }
    #endregion

    #region Protected/Private Methods
    public override void OnSpawned()
    {
        // Hides the previously shown trigger before a new one is picked.
        base.OnSpawned();

        if (missionManager.MissionLevel.HasMissionType(MissionType.MiniGame))
        {
            if (ApplicationModel.RunnerGameModel.SpawnMissionMiniGameCounter <= 0)
            {
                // Random.Range with int bounds excludes the max, hence the + 1: with a min of 2
                // and a max of 4 the counter becomes 2, 3 or 4.
                ApplicationModel.RunnerGameModel.SpawnMissionMiniGameCounter =
                    Random.Range(ApplicationModel.RunnerGameModel.SPAWN_MISSION_MINI_GAME_COUNT_MIN,
                        ApplicationModel.RunnerGameModel.SPAWN_MISSION_MINI_GAME_COUNT_MAX + 1);

                for (int i = 0; i < spawnedObjects.Length; i++)
                {
                    if (spawnedObjects[i].miniGameType ==
                        missionManager.GetMissionByType(MissionType.MiniGame).miniGameType)
                    {
                        currentSpawnedObject = spawnedObjects[i];
                        break;
                    }
                }
            }
            else
            {
                // Each non-forced spawn brings the forced pick one step closer.
                ApplicationModel.RunnerGameModel.SpawnMissionMiniGameCounter--;
                currentSpawnedObject = spawnedObjects[Random.Range(0, spawnedObjects.Length)];
                if (currentSpawnedObject.miniGameType ==
                    missionManager.GetMissionByType(MissionType.MiniGame).miniGameType)
                {
                    ApplicationModel.RunnerGameModel.SpawnMissionMiniGameCounter =
                        Random.Range(ApplicationModel.RunnerGameModel.SPAWN_MISSION_MINI_GAME_COUNT_MIN,
                            ApplicationModel.RunnerGameModel.SPAWN_MISSION_MINI_GAME_COUNT_MAX + 1);
                }
            }
        }
        else
        {
            currentSpawnedObject = spawnedObjects[Random.Range(0, spawnedObjects.Length)];
        }

        currentSpawnedObject.gameObject.SetActive(true);
        currentSpawnedObject.EnableTriggerCollider(true);
    }
    #endregion

    #region Private/Protected Variables

    private MissionManager missionManager;
    #endregion
}
