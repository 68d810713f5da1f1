/*
 * Builds a level's backdrop on Awake. It replaces the BackgroundDetails object, keeps one random
 * child of Backgrounds and destroys the rest, then finds that background's Decorations and lets a
 * subclass collect its spawn groups. The order matters, since PickDecorations needs the chosen
 * background and CollectSpawnPoints needs decorations. Subclasses then turn random marker children
 * into positions and instantiate prefabs there.
 */
using System;
using System.Collections.Generic;
using Unity.Linq;
using UnityEngine;
using Random = System.Random;

public abstract class BackgroundManagerControllerBase : CustomMonoBehaviour
{
    [Header("World properties:")]
    public GameObject backgroundDetailsPrefab;
    public bool isSideWallsExist;

    protected Transform background;
    protected Transform decorations;

    #region Unity functions

    protected virtual void Awake()
    {
        SetBackgroundDetails();
        PickRandomBackground();
        PickDecorations();
        CollectSpawnPoints();
    }

    #endregion

    protected void SetBackgroundDetails()
    {
        var tilePlatform = GameObject.FindWithTag("TileMapPlatform");
        // The old details object is looked up as a direct child of the parent of the object tagged
        // TileMapPlatform, then destroyed.
        var backgroundDetails = tilePlatform.transform.parent.gameObject.Child("BackgroundDetails");
        backgroundDetails.Destroy();

        if (backgroundDetailsPrefab)
        {
            GameObject newBackgroundDetails = Instantiate(backgroundDetailsPrefab, transform);
            newBackgroundDetails.name = "BackgroundDetails";
        }
    }

    protected void PickRandomBackground()
    {
        Transform backgroundContainer = transform.Find("Backgrounds");
        background = backgroundContainer.GetRandomChild(LevelManager.Instance.Random);
        background.gameObject.SetActive(true);

        // Destroy is deferred to the end of the frame, so the container's children stay in place
        // while this loop walks them.
        foreach (Transform backgroundItem in backgroundContainer)
        {
            if (backgroundItem != background)
                Destroy(backgroundItem.gameObject);
        }
    }

    protected abstract void CollectSpawnPoints();

    protected void PickDecorations()
    {
        decorations = background.transform.Find("Decorations");
    }

    protected List<Vector3> GetRandomSpawnPoints(Transform container, int minCount, int? maxCount = null)
    {
        // Example: with 8 markers, minCount 5 and no maxCount this gives Range(5, 8); with
        // maxCount 6 the upper bound becomes 6.
        int numberOfItemsToSpawn = LevelManager.Instance.Random.Range(minCount, Mathf.Min(container.childCount, maxCount ?? container.childCount));

        List<Transform> childList = new List<Transform>(container.GetChildren());
        List<Vector3> list = new List<Vector3>(container.childCount);
        for (int i = 0; i < numberOfItemsToSpawn; i++)
        {
            Transform randomChild = childList.GetRandomItem(LevelManager.Instance.Random);
            list.Add(randomChild.position);
            // Removing the picked marker keeps it from being picked twice, and its position was
            // already captured before the destroy.
            childList.Remove(randomChild);
            Destroy(randomChild.gameObject);
        }

        childList.ForEach(x => Destroy(x.gameObject));

        return list;
    }

    protected void Spawn(GameObject prefab, Transform container, List<Vector3> pointList)
    {
        for (int i = 0; i < pointList.Count; i++)
        {
            SpawnItem(prefab, container, pointList[i], i);
        }
    }

    protected void Spawn(GameObject prefab, Transform container, List<Transform> transformList)
    {
        for (int i = 0; i < transformList.Count; i++)
        {
            SpawnItem(prefab, container, transformList[i].position, i);
        }
    }

    private void SpawnItem(GameObject prefab, Transform container, Vector3 point, int index)
    {
        GameObject itemOfSpawn = Instantiate(prefab, point, Quaternion.identity, container);
        // Names are one-based, so index 0 of a prefab named Torch gives Torch_1.
        itemOfSpawn.name = prefab.name + "_" + (index + 1);
    }
}
