using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps ready copies of the scene's prefabs and hands them out by prefab name. It never runs dry:
/// when no copy is kept, a new one is made, since nothing returns the explosion and message copies.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    public static ObjectPool instance;
    [Tooltip("Prefabs handed out by their name")]
    public GameObject[] objectPrefabs;
    [Tooltip("How many copies of each prefab are made ready when the pool wakes")]
    public int[] amountToBuffer;
    List<GameObject>[] pooledObjects;

    void Awake()
    {
        instance = this;
        pooledObjects = new List<GameObject>[objectPrefabs.Length];
        for (int i = 0; i < objectPrefabs.Length; i++)
        {
            pooledObjects[i] = new List<GameObject>();
            for (int n = 0; n < amountToBuffer[i]; n++)
            {
                PoolObject(NewCopy(i));
            }
        }
    }

    GameObject NewCopy(int index)
    {
        GameObject obj = Instantiate(objectPrefabs[index]);
        obj.name = objectPrefabs[index].name;
        return obj;
    }

    /// <summary>
    /// The copy comes active and off the pool's container. onlyPooled is kept for the callers: a
    /// new copy is made whenever none is kept.
    /// </summary>
    public GameObject GetObjectForType(string objectType, bool onlyPooled)
    {
        for (int i = 0; i < objectPrefabs.Length; i++)
        {
            if (objectPrefabs[i].name != objectType)
            {
                continue;
            }
            if (pooledObjects[i].Count == 0)
            {
                return NewCopy(i);
            }
            GameObject obj = pooledObjects[i][0];
            pooledObjects[i].RemoveAt(0);
            obj.transform.parent = null;
            obj.SetActive(true);
            return obj;
        }
        return null;
    }

    public void PoolObject(GameObject obj)
    {
        for (int i = 0; i < objectPrefabs.Length; i++)
        {
            if (objectPrefabs[i].name == obj.name)
            {
                obj.SetActive(false);
                obj.transform.parent = transform;
                pooledObjects[i].Add(obj);
                return;
            }
        }
    }
}
