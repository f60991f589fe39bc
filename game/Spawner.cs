/*
 * Base for spawners that instantiate every prefab in objectPrefabs once in Awake and show one copy
 * at a time. Copies take the spawner's pose but are parented to its parent, so they stay visible
 * after the spawner deactivates itself. OnSpawned hides the previous pick; subclasses then choose
 * and activate currentSpawnedObject.
 */
using UnityEngine;

public class Spawner<T> : MonoBehaviour, ISegmentSpawnMessageReceiver 
    where T:MonoBehaviour
{
    #region Unity Methods
    public virtual void Awake()
    {
        SpawnObjects();
        this.gameObject.SetActive(false);
    }
    #endregion

    #region Public Methods
    public virtual void OnSpawned()
    {
        if (currentSpawnedObject != null)
        {
            currentSpawnedObject.gameObject.SetActive(false);
        }
    }
    #endregion

    #region Protected/Private Methods
    protected virtual void SpawnObjects()
    {
        spawnedObjects = new T[objectPrefabs.Length];
        for (int i = 0; i < objectPrefabs.Length; i++)
        {
            T spawnedObject = GameObject.Instantiate(objectPrefabs[i]);
            spawnedObject.transform.position = this.transform.position;
            spawnedObject.transform.rotation = this.transform.rotation;
            // worldPositionStays true keeps the copied world pose under the new parent.
            spawnedObject.transform.SetParent(this.transform.parent, true);
            spawnedObjects[i] = spawnedObject;

            spawnedObject.gameObject.SetActive(false);
        }
        this.gameObject.SetActive(false);
    }
    #endregion

    #region Private/Protected Variables
    public T[] objectPrefabs;

    protected T currentSpawnedObject;

    protected T[] spawnedObjects;
    #endregion
}
