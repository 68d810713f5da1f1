/*
 * Fills the background with decorations when the scene starts. Awake caches BackgroundControllerW5
 * for its demon eye bounds. CollectSpawnPoints finds the DemonEyes and GroundFires containers
 * under decorations. Start spawns demon eyes, ground fires, big skulls and a meteor effect in that
 * order. Only the fires use marker children; the skulls and the meteor go to fixed positions under
 * background.
 */
using System.Collections.Generic;
using Unity.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class BackgroundManagerControllerW5 : BackgroundManagerControllerBase
{
    [Header("Asset prefabs:")]
    public GameObject demonEyesPrefab;
    public GameObject bigSkullsPrefab;
    public GameObject meteorEffectPrefab;
    public GameObject firePrefab;

    private BackgroundControllerW5 backgroundController;

    private Transform demonEyes;
    private Transform fires;

    protected override void Awake()
    {
        base.Awake();

        backgroundController = background.GetComponent<BackgroundControllerW5>();
    }

    private void Start()
    {
        SpawnDemonEyes();
        SpawnFires();
        SpawnBigSkulls();
        SpawnMeteorEffect();
    }

    protected override void CollectSpawnPoints()
    {
        demonEyes = decorations.Find("DemonEyes");
        fires = decorations.Find("GroundFires");
    }

    private void SpawnDemonEyes()
    {
        // Reads both demon eye bounds from BackgroundControllerW5.
        List<Vector3> spawnPointList = GetRandomSpawnPoints(demonEyes, backgroundController.minDemonEyesCount, backgroundController.maxDemonEyesCount);

        // Spawn the items!
        Spawn(demonEyesPrefab, demonEyes, spawnPointList);
    }

    private void SpawnFires()
    {
        // Both the prefab and the container must exist. Each marker child gets a fire, and then
        // the markers are destroyed.
        if (firePrefab && fires)
        {
            List<Transform> spawnPointList = new List<Transform>(fires.GetChildren());

            // Spawn the items!
            Spawn(firePrefab, fires, spawnPointList);

            // Now we have our spawn points, we can destroy our spawn point holder.
            spawnPointList.ForEach(x => Destroy(x.gameObject));
        }
    }

    private void SpawnBigSkulls()
    {
        // Skipped when no skull prefab is assigned.
        if (bigSkullsPrefab)
        {
            // Placed two units above this manager's own position and parented to background.
            Instantiate(bigSkullsPrefab, transform.position + 2 * Vector3.up, Quaternion.identity, background);
        }
    }

    private void SpawnMeteorEffect()
    {
        if (meteorEffectPrefab)
        {
            // Placed at the world origin rather than relative to this manager.
            Instantiate(meteorEffectPrefab, Vector3.zero, Quaternion.identity, background);
        }
    }
}
