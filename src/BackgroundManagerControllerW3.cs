/*
 * Fills the background with decorations when the scene starts. Awake caches BackgroundControllerW3
 * for its counts, and CollectSpawnPoints finds the DemonEyes, Clouds and FireBugs containers under
 * decorations. Start then spawns demon eyes, at most one cloud, and fire bugs.
 */
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class BackgroundManagerControllerW3 : BackgroundManagerControllerBase
{
    [Header("Asset prefabs:")]
    public GameObject demonEyesPrefab;
    public GameObject cloudPrefab;
    public GameObject[] fireBugPrefabs;

    private BackgroundControllerW3 backgroundController;

    // Spawn points:
    private Transform demonEyes;
    private Transform clouds;
    private Transform fireBugs;

    protected override void Awake()
    {
        base.Awake();

        backgroundController = background.GetComponent<BackgroundControllerW3>();
    }

    private void Start()
    {
        SpawnDemonEyes();
        SpawnCloud();
        SpawnFireBugs();
    }

    protected override void CollectSpawnPoints()
    {
        demonEyes = decorations.Find("DemonEyes");
        clouds = decorations.Find("Clouds");
        fireBugs = decorations.Find("FireBugs");
    }

    private void SpawnDemonEyes()
    {
        List<Vector3> spawnPointList = GetRandomSpawnPoints(demonEyes, backgroundController.minDemonEyesCount, backgroundController.maxDemonEyesCount);

        // Spawn the items!
        Spawn(demonEyesPrefab, demonEyes, spawnPointList);
    }

    private void SpawnCloud()
    {
        if (clouds)
        {
            // Only the first Clouds child serves as a marker.
            Transform spawnPoint = clouds.GetChild(0);

            // The cloud appears only when the draw returns 0, and the marker below is destroyed
            // either way.
            if (LevelManager.Instance.Random.Range(0, 2) == 0)
            {
                Instantiate(cloudPrefab, spawnPoint.position, Quaternion.identity, clouds);
            }

            Destroy(spawnPoint.gameObject);
        }
    }

    private void SpawnFireBugs()
    {
        // Fire bugs are skipped entirely when the container was not found.
        if (fireBugs)
        {
            // One fire bug prefab is picked at random and used for every selected point.
            List <Vector3> spawnPointList = GetRandomSpawnPoints(fireBugs, backgroundController.minFireBugCount);

            // Spawn the items!
            Spawn(fireBugPrefabs.GetRandomItem(LevelManager.Instance.Random), fireBugs, spawnPointList);
        }
    }
}
