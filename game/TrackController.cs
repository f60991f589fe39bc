/*
 * Builds an endless track from segment instances laid end to end ahead of the main camera. Awake
 * creates the start, continue and reward segments, one pool per distinct prefab name grouped into
 * difficulty tiers, and one instance per mini-game type. Each frame, Update recycles at most one
 * segment left behind the camera, then spawns until the newest end passes the far clip plane. A
 * countdown inserts a mini-game segment every few spawns. Reset clears the queue, restarts the
 * track and must run before Update.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class SegmentDifficultyCollection
{
    public AbstractSegment[] segmentPrefabs;

    [Tooltip("If = -1.0f, this means keep it accessible until there's an easier difficultySegment to replace it")]
    public float difficulty = -1f;
}

public class SegmentPoolByDifficulty
{
    /// <summary>
    /// Read by GetSegmentPoolByDifficulty as the lower edge of this tier's range.
    /// </summary>
    public float difficulty = -1.0f;

    /// <summary>
    /// Pools may be shared with other tiers, since pools are keyed by prefab name.
    /// </summary>
    public List<ObjectPool<AbstractSegment>> pools = new List<ObjectPool<AbstractSegment>>();
}

[System.Serializable]
public class MiniGameTypeSegment
{
    public MiniGameType miniGameType;
    public AbstractSegment segmentPrefab;
}

public class TrackController : MonoBehaviour
{
    public void Awake()
    {
        mainCamera = Camera.main;

        //Spawn instances of each track segment and store them in the ObjectPool
        if (startSegmentPrefab != null)
        {
            startSegmentInst = Instantiate(startSegmentPrefab);
            startSegmentInst.transform.SetParent(transform);
            startSegmentInst.gameObject.SetActive(false);
        }

        if (continueSegmentPrefab != null)
        {
            continueSegmentInst = Instantiate(continueSegmentPrefab);
            continueSegmentInst.transform.SetParent(transform);
            continueSegmentInst.gameObject.SetActive(false);
        }

        if (rewardSegmentPrefab != null)
        {
            rewardSegmentInst = Instantiate(rewardSegmentPrefab);
            rewardSegmentInst.transform.SetParent(transform);
            rewardSegmentInst.gameObject.SetActive(false);
        }

        InitialiseSegmentDifficultyPool();
        InitialiseMiniGameSegmentPool();
    }

    private void InitialiseSegmentDifficultyPool()
    {
        Dictionary<string, ObjectPool<AbstractSegment>> difficultySegmentPools =
            new Dictionary<string, ObjectPool<AbstractSegment>>();

        for (int i = 0; i < segmentDifficultys.Length; i++)
        {
            SegmentDifficultyCollection difficultyCollection = segmentDifficultys[i];

            SegmentPoolByDifficulty segmentPoolByDifficulty = new SegmentPoolByDifficulty();
            segmentPoolByDifficulty.difficulty = difficultyCollection.difficulty;

            for (int j = 0; j < difficultyCollection.segmentPrefabs.Length; j++)
            {
                AbstractSegment segmentPrefab = difficultyCollection.segmentPrefabs[j];
                if (segmentPrefab == null)
                {
                    //Unity has a strange bug where it can add a duplicate element when adding a new difficulty to theinspector.
                    continue;
                }

                // Keying by name gives a prefab listed in several tiers one pool that all those
                // tiers draw from; different prefabs sharing a name would share it too.
                if (!difficultySegmentPools.ContainsKey(segmentPrefab.name))
                {
                    difficultySegmentPools.Add(segmentPrefab.name, InitialiseSegmentPool(segmentPrefab));
                }

                segmentPoolByDifficulty.pools.Add(difficultySegmentPools[segmentPrefab.name]);
            }

            segmentDifficultyPool.Add(segmentPoolByDifficulty);
        }
    }

    private ObjectPool<AbstractSegment> InitialiseSegmentPool(AbstractSegment segmentPrefab)
    {
        ObjectPool<AbstractSegment> segmentPool = new ObjectPool<AbstractSegment>();
        segmentPool.name = segmentPrefab.name;

        AbstractSegment segment = null;
        for (int k = 0; k < poolSize; k++)
        {
            segment = Instantiate(segmentPrefab);
            segment.transform.SetParent(transform);
            segment.gameObject.SetActive(false);

            // poolParent is set only here, so only these copies go back to a pool in
            // RecycleSegment; start, continue, reward and mini-game instances are just
            // deactivated.
            segment.poolParent = segmentPool;

            segmentPool.Add(segment);
        }

        return segmentPool;
    }

    private void InitialiseMiniGameSegmentPool()
    {
        for (int i = 0; i < miniGameSegmentPrefabs.Length; i++)
        {
            MiniGameTypeSegment miniGameSegment = new MiniGameTypeSegment();
            // The entry's segmentPrefab holds the scene instance, not the prefab, and each type
            // has one instance, so a type on the track cannot spawn again until recycled.
            AbstractSegment segmentInstance = Instantiate(miniGameSegmentPrefabs[i].segmentPrefab);
            segmentInstance.transform.SetParent(transform);
            segmentInstance.gameObject.SetActive(false);

            miniGameSegment.miniGameType = miniGameSegmentPrefabs[i].miniGameType;
            miniGameSegment.segmentPrefab = segmentInstance;

            miniGameSegmentInstances.Add(miniGameSegment);
        }
    }

    public void Update()
    {
        // A segment is recycled once the camera passes its start by its length plus
        // recycleBehindCameraLength. At z 100 with length 30 and a margin of 20, it goes when the
        // camera reaches z 150.
        if (frontOfQueue.transform.position.z + (frontOfQueue.Length + recycleBehindCameraLength) <=
            mainCamera.transform.position.z)
        {
            RecycleSegment(frontOfQueue);
        }

        SpawnSegmentsToFill();
    }

    /// <summary>
    /// Resets the track spawner and respawns the runner at the new provided z position.
    /// </summary>
    public void Reset(float zPosition = 0f, bool continueTrack = false, bool rewardTrack = false)
    {
        // Each segment is dequeued before RecycleSegment runs, so that method's front-of-queue
        // check sees the next segment and does not dequeue twice.
        while (activeSegmentsQueue.Count > 0)
        {
            RecycleSegment(activeSegmentsQueue.Dequeue());
        }

        //Make sure the track queue is clear before spawning the new track.
        activeSegmentsQueue.Clear();
        frontOfQueue = null;
        lastSpawnedSegment = null;
        resetZPosition = zPosition;

        // A continued run keeps its mini-game countdown, so continuing neither delays nor brings
        // forward the next mini-game.
        if (continueTrack == false)
        {
            //Restart the countdown to the next mini game
            nextMiniGameCountdown = UnityEngine.Random.Range(nextMiniGameRangeMin, nextMiniGameRangeMax + 1);
        }

        AbstractSegment segmentPrefab = startSegmentInst;
        // Continue takes precedence over reward when both flags are set; with neither, the start
        // segment is used.
        if (continueTrack)
        {
            segmentPrefab = continueSegmentInst;
        }
        else if (rewardTrack)
        {
            segmentPrefab = rewardSegmentInst;
        }

        // When the chosen segment was never assigned, nothing is placed here, and
        // SpawnSegmentsToFill places its first segment at resetZPosition.
        if (segmentPrefab != null)
        {
            segmentPrefab.transform.position = new Vector3(transform.position.x, transform.position.y, zPosition);
            segmentPrefab.gameObject.SetActive(true);
            segmentPrefab.OnSegmentSpawned();
            activeSegmentsQueue.Enqueue(segmentPrefab);

            lastSpawnedSegment = segmentPrefab;
        }

        //Spawn additional segments
        SpawnSegmentsToFill();

        frontOfQueue = activeSegmentsQueue.Peek();
    }

    public void SetDifficulty(float difficulty)
    {
        this.difficulty = difficulty;
    }

    private void SpawnSegmentsToFill()
    {
        // If no segment exists yet, the first one is placed at the z position of the last Reset so
        // the loop below has an end transform to measure from.
        if (lastSpawnedSegment == null)
        {
            SpawnNextSegment();
        }

        //If the end of the last spawned segment is no longer in the camera frustum then spawn the next segment
        while (lastSpawnedSegment.endTransform.position.z - spawnBeforeCameraFrustumLength <=
               (mainCamera.transform.position.z + mainCamera.farClipPlane))
        {
            // With the last end at z 500, a margin of 10, the camera at 0 and a far plane of 500,
            // 490 <= 500, so another segment is spawned.
            AbstractSegment previousSegment = lastSpawnedSegment;
            SpawnNextSegment();

            // Every pool of the tier is in use: nothing was placed, so the attempt does not count
            // towards the next mini-game and the spawn is tried again next frame.
            if (lastSpawnedSegment == previousSegment)
            {
                nextMiniGameCountdown++;
                break;
            }
        }
    }

    private void SpawnNextSegment()
    {
        // The countdown drops on every spawn attempt; SpawnSegmentsToFill adds one back when the
        // attempt places nothing.
        nextMiniGameCountdown -= 1;
        if (nextMiniGameCountdown <= 0 && buildingSpawner == false)
        {
            // The mini-game segment is placed first and a regular segment right after it in the
            // same call; buildingSpawner suppresses mini-games, but the countdown still falls.
            SpawnMiniGameSegment();

            //Set up the next mini game countdown
            nextMiniGameCountdown = UnityEngine.Random.Range(nextMiniGameRangeMin, nextMiniGameRangeMax + 1);
        }

        SpawnRandomSegment();
    }

    private void SpawnMiniGameSegment()
    {
        AbstractSegment segment = null;
        MissionLevel currentMissionLevel = ApplicationModel.RunnerGameModel.CachedMissionLevel;
        if (currentMissionLevel.HasMissionType(MissionType.MiniGame))
        {
            RunnerGameModel runnerGameModel = ApplicationModel.RunnerGameModel;
            // The pacing matches MiniGameTriggerSpawner: at zero or below the mission's type is
            // forced and the shared counter re-rolled. Otherwise a random type is chosen, and the
            // counter is re-rolled only if it matches.
            if (runnerGameModel.SpawnMissionMiniGameCounter <= 0)
            {
                runnerGameModel.SpawnMissionMiniGameCounter =
                    Random.Range(runnerGameModel.SPAWN_MISSION_MINI_GAME_COUNT_MIN,
                        runnerGameModel.SPAWN_MISSION_MINI_GAME_COUNT_MAX + 1);
                for (int i = 0; i < miniGameSegmentInstances.Count; i++)
                {
                    if (miniGameSegmentInstances[i].miniGameType ==
                        currentMissionLevel.GetMissionByType(MissionType.MiniGame).miniGameType)
                    {
                        segment = miniGameSegmentInstances[i].segmentPrefab;
                        break;
                    }
                }
            }
            else
            {
                runnerGameModel.SpawnMissionMiniGameCounter--;
                MiniGameTypeSegment miniGameTypeSegment =
                    miniGameSegmentInstances[UnityEngine.Random.Range(0, miniGameSegmentInstances.Count)];
                segment = miniGameTypeSegment.segmentPrefab;
                if (miniGameTypeSegment.miniGameType ==
                    currentMissionLevel.GetMissionByType(MissionType.MiniGame).miniGameType)
                {
                    runnerGameModel.SpawnMissionMiniGameCounter = Random.Range(
                        runnerGameModel.SPAWN_MISSION_MINI_GAME_COUNT_MIN,
                        runnerGameModel.SPAWN_MISSION_MINI_GAME_COUNT_MAX + 1);
                }
            }
        }
        else
        {
            segment = miniGameSegmentInstances[UnityEngine.Random.Range(0, miniGameSegmentInstances.Count)]
                .segmentPrefab;
        }

        //Make sure the selected map isn't being used; with every one on the track, none is spawned
        if (miniGameSegmentInstances.TrueForAll(m => m.segmentPrefab.gameObject.activeInHierarchy))
        {
            return;
        }

        // The loop ends because the check above leaves at least one instance inactive; a pick
        // already on the track is replaced by a random inactive one.
        while (segment.gameObject.activeInHierarchy)
        {
            segment = miniGameSegmentInstances[UnityEngine.Random.Range(0, miniGameSegmentInstances.Count)]
                .segmentPrefab;
        }

        SpawnSegment(segment);
    }

    private void SpawnRandomSegment()
    {
        SegmentPoolByDifficulty difficultyPoolByDifficulty = GetSegmentPoolByDifficulty(difficulty);

        // Random.Range with ints excludes the upper bound, so every pool in the tier is a
        // candidate.
        int poolIndex = UnityEngine.Random.Range(0, difficultyPoolByDifficulty.pools.Count);

        if (DEBUGTestSegmentIndex != -1)
        {
            poolIndex = DEBUGTestSegmentIndex;
        }

        // When the random pool has nothing available, the tier is scanned from the start and the
        // first available pool is used. If none is, poolIndex ends at -1 and nothing spawns.
        if (difficultyPoolByDifficulty.pools[poolIndex].Available() == false)
        {
            for (int k = 0; k < difficultyPoolByDifficulty.pools.Count; k++)
            {
                poolIndex = k;
                if (difficultyPoolByDifficulty.pools[poolIndex].Available())
                {
                    break;
                }

                //No available pool found yet
                poolIndex = -1;
            }
        }

        if (poolIndex == -1) {return;}

        SpawnSegment(difficultyPoolByDifficulty.pools[poolIndex].Get());
    }

    private void SpawnSegment(AbstractSegment segment)
    {
        segment.gameObject.SetActive(true);
        segment.OnSegmentSpawned();
        activeSegmentsQueue.Enqueue(segment);

        //Update the position of the new road, so that the beginning of the road is on top of the last road's endTransform.
        if (lastSpawnedSegment != null)
        {
            Vector3 lastEnd = lastSpawnedSegment.endTransform.position;

            // Segments chain by their end transform: the new segment's origin goes where the
            // previous one ends.
            segment.transform.position = lastEnd;
        }
        else
        {
            // Vector3.forward * resetZPosition places the first segment at x = 0, y = 0 and z =
            // resetZPosition.
            segment.transform.position = Vector3.forward * resetZPosition;
        }

        //Update tile UV if they are shifted between segments
        TileUv lastTile = lastSpawnedSegment != null ? lastSpawnedSegment.GetComponentInChildren<TileUv>() : null;
        if (lastTile != null)
        {
            TileUv spawnedTile = segment.GetComponentInChildren<TileUv>();
            // With last initialOffset.y 0.2, spawned UV.y 2 and last Offset.y 0.1, the new offset
            // is 0.2 + 0.5 - 0.1 = 0.6. The % keeps it below 1 in magnitude, and a negative sum
            // stays negative.
            spawnedTile.initialOffset.y =
                lastTile.initialOffset.y + (spawnedTile.UV.y - 1.0f) * 0.5f + ( -lastTile.Offset.y );
            spawnedTile.initialOffset.y %= 1.0f;
            spawnedTile.UpdateUVOffsetValues();
        }

        //Update this recently spawned road's endTransform to be the lastSpawnedRoad's endTransform
        lastSpawnedSegment = segment;
    }

    private void RecycleSegment(AbstractSegment segment)
    {
        segment.gameObject.SetActive(false);

        // Only the front segment is dequeued; a segment elsewhere in the queue is deactivated and
        // pooled but stays queued.
        if (activeSegmentsQueue.Count > 0 && activeSegmentsQueue.Peek().Equals(segment))
        {
            activeSegmentsQueue.Dequeue();
        }

        if (activeSegmentsQueue.Count > 0)
        {
            frontOfQueue = activeSegmentsQueue.Peek();
        }

        if (segment.poolParent != null)
        {
            segment.poolParent.Recycle(segment);
        }
    }

    private SegmentPoolByDifficulty GetSegmentPoolByDifficulty(float difficulty)
    {
        SegmentPoolByDifficulty chosenPool = null;

        // -1 maps to the largest float, which falls through to the last tier.
        if (difficulty == -1.0f)
        {
            difficulty = float.MaxValue;
        }

        if (segmentDifficultyPool.Count == 1)
        {
            chosenPool = segmentDifficultyPool[0];
        }
        else
        {
            // Tiers are checked in list order as ranges from their own difficulty up to the next
            // one's. With tiers at 0, 5 and 10, a difficulty of 7 picks the 5 tier, 12 picks the
            // last and -3 falls back to the first.
            for (int i = 0; i < segmentDifficultyPool.Count - 1; i++)
            {
                if (difficulty >= segmentDifficultyPool[i].difficulty && difficulty < segmentDifficultyPool[i + 1].difficulty)
                {
                    chosenPool = segmentDifficultyPool[i];
                }
            }

            if (chosenPool == null)
            {
                if (segmentDifficultyPool[segmentDifficultyPool.Count - 1].difficulty <= difficulty)
                {
                    chosenPool = segmentDifficultyPool[segmentDifficultyPool.Count - 1];
                }
                else
                {
                    chosenPool = segmentDifficultyPool[0];
                }
            }
        }

        return chosenPool;
    }

    #region Public/Private Variables

    [Tooltip("The number of track pieces of a particular type which are pooled for recycling.")]
    public int poolSize = 1;

    [Tooltip("The track is recycled if it is this distance behind the camera.")]
    public float recycleBehindCameraLength = 20;

    [Tooltip("How far along the length of a road should a new one be spawned?This should be short enough that the spawning occurs behind the camera.")]
    public float spawnBeforeCameraFrustumLength = 10;

    [Tooltip("The range of segments spawned between mini games")]
    public int nextMiniGameRangeMin = 5;

    [Tooltip("The range of segments spawned between mini games")]
    public int nextMiniGameRangeMax = 8;

    public bool buildingSpawner;

    public AbstractSegment startSegmentPrefab;
    public AbstractSegment continueSegmentPrefab;
    public AbstractSegment rewardSegmentPrefab;
    public MiniGameTypeSegment[] miniGameSegmentPrefabs;


    // self cache variables
    private AbstractSegment lastSpawnedSegment;
    /// <summary>
    /// Z position from the last Reset, used to place a first segment when none exists yet.
    /// </summary>
    private float resetZPosition;

    /// <summary>
    /// When not -1, every regular spawn uses this pool index in the current tier instead of a
    /// random one.
    /// </summary>
    public int DEBUGTestSegmentIndex = -1;

    /// <summary>
    /// Stays 0 until SetDifficulty is called.
    /// </summary>
    private float difficulty;

    public SegmentDifficultyCollection[] segmentDifficultys;

    private List<SegmentPoolByDifficulty> segmentDifficultyPool = new List<SegmentPoolByDifficulty>();

    /// <summary>
    /// Counts down regular spawns to the next mini-game segment; it keeps falling below zero while
    /// buildingSpawner is set.
    /// </summary>
    private int nextMiniGameCountdown;

    private AbstractSegment startSegmentInst;
    private AbstractSegment continueSegmentInst;
    private AbstractSegment rewardSegmentInst;
    private List<MiniGameTypeSegment> miniGameSegmentInstances = new List<MiniGameTypeSegment>();

    private Queue<AbstractSegment> activeSegmentsQueue = new Queue<AbstractSegment>();
    /// <summary>
    /// Cached head of activeSegmentsQueue, read by Update each frame.
    /// </summary>
    private AbstractSegment frontOfQueue;

    private Camera mainCamera;

    public float DEBUGTestDifficulty = -1.0f;
    #endregion
}
