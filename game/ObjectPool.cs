/*
 * Keeps a set of Unity objects for reuse, split between an idle list and a list of objects handed
 * out. Get moves the first idle object to the active list, and Recycle moves it back and
 * deactivates its GameObject. Callers should check Available before Get.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool<T> where T : Object
{
    public string name;
    protected List<T> objectPool = new List<T>();
    protected List<T> activePool = new List<T>();

    public ObjectPool() {}

    public ObjectPool(T obj, int size, bool disableObjectsOnInit = true)
    {
        InitialisePool(obj, size, disableObjectsOnInit);
    }

    /// <summary>
    /// Each copy is made with Object.Instantiate from obj. Only Components and GameObjects can be
    /// deactivated; any other Object type is stored as created.
    /// </summary>
    protected void InitialisePool(T obj, int size, bool disableObjectsOnInit)
    {
        T pooledObject = null;

        for (int i = 0; i < size; i++)
        {
            pooledObject = Object.Instantiate(obj) as T;

            // Disable object
            if (disableObjectsOnInit)
            {
                // The casts go through object because C# does not convert a generic T straight to
                // Component or GameObject.
                if (pooledObject is Component)
                {
                    ((Component)(object)pooledObject).gameObject.SetActive(false);
                }
                else if (pooledObject is GameObject)
                {
                    ((GameObject)(object)pooledObject).SetActive(false);
                }
            }

            objectPool.Add(pooledObject);
        }
    }

    public void Add(T obj)
    {
        objectPool.Add(obj);
    }

    public void Remove(T obj)
    {
        objectPool.Remove(obj);
        activePool.Remove(obj);
    }

    public bool Contains(T obj)
    {
        return objectPool.Contains(obj) ||
            activePool.Contains(obj);
    }

    public bool Available()
    {
        return objectPool.Count > 0;
    }

    public T Get()
    {
        // Throws when the idle list is empty, which Available reports.
        T obj = objectPool[0];
        objectPool.RemoveAt(0);
        activePool.Add(obj);
        return obj;
    }

    public void Recycle(T obj)
    {
        // Objects that are not currently active are ignored, so recycling the same object twice
        // has no further effect.
        if (activePool.Contains(obj))
        {
            activePool.Remove(obj);
            objectPool.Add(obj);

            if (obj is Component)
            {
                ((Component)(object)obj).gameObject.SetActive(false);
            }
            else if (obj is GameObject)
            {
                ((GameObject)(object)obj).SetActive(false);
            }
        }
    }
}
