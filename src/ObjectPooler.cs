using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps inactive copies of a prefab under one container object and hands them out on Pull. A pool
/// without a parent keeps its container across scene loads, like the GameManager and heroes that
/// own such pools; its owner must call Destroy when it goes away.
/// </summary>
public class ObjectPooler
{
    private readonly GameObject prefab;
    private readonly Transform container;
    private readonly List<GameObjectInfo> pooledObjects;

    public ObjectPooler(GameObject prefab, int size, Transform parent = null, string poolName = null)
    {
        this.prefab = prefab;
        pooledObjects = new List<GameObjectInfo>(size);

        GameObject containerObject = new GameObject();
        containerObject.name = poolName ?? prefab.name + "Pool";
        container = containerObject.transform;

        if (parent)
        {
            container.SetParent(parent, false);
        }
        else
        {
            Object.DontDestroyOnLoad(containerObject);
        }

        for (int i = 0; i < size; i++)
        {
            AddObject();
        }
    }

    /// <summary>
    /// Hands out the first inactive copy, activated; when every copy is out the pool grows by one.
    /// </summary>
    public GameObjectInfo Pull()
    {
        GameObjectInfo gameObjectInfo = pooledObjects.Find(x => !x.GameObject.activeSelf) ?? AddObject();
        gameObjectInfo.GameObject.SetActive(true);

        return gameObjectInfo;
    }

    public void Destroy()
    {
        pooledObjects.ForEach(x => Object.Destroy(x.GameObject));
        pooledObjects.Clear();
        Object.Destroy(container.gameObject);
    }

    private GameObjectInfo AddObject()
    {
        GameObject pooledObject = Object.Instantiate(prefab, container);
        pooledObject.name = prefab.name + "_" + (pooledObjects.Count + 1);

        var gameObjectInfo = new GameObjectInfo(pooledObject, container);

        foreach (IPooledObject item in pooledObject.GetComponentsInChildren<IPooledObject>(true))
        {
            item.GameObjectInfo = gameObjectInfo;
        }

        pooledObject.SetActive(false);
        pooledObjects.Add(gameObjectInfo);

        return gameObjectInfo;
    }
}
