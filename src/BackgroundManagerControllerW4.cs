/*
 * Spawns five groups of fire decorations when the scene starts. Each group pairs a named container
 * under decorations (Fires_1 to Fires_5) with its own prefab. CollectSpawnPoints looks up the
 * containers, and Start runs the five wrappers, which all delegate to SpawnFires. No count
 * settings are read: every marker child receives a fire.
 */
using System.Collections.Generic;
using Unity.Linq;
using UnityEngine;

public class BackgroundManagerControllerW4 : BackgroundManagerControllerBase
{
    [Header("Asset prefabs:")]
    public GameObject fire1Prefab;
    public GameObject fire2Prefab;
    public GameObject fire3Prefab;
    public GameObject fire4Prefab;
    public GameObject fire5Prefab;

    // Spawn points:
    private Transform fires1;
    private Transform fires2;
    private Transform fires3;
    private Transform fires4;
    private Transform fires5;

    /// <summary>
    /// Adds nothing beyond the base Awake.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        SpawnFires1();
        SpawnFires2();
        SpawnFires3();
        SpawnFires4();
        SpawnFires5();
    }

    protected override void CollectSpawnPoints()
    {
        fires1 = decorations.Find("Fires_1");
        fires2 = decorations.Find("Fires_2");
        fires3 = decorations.Find("Fires_3");
        fires4 = decorations.Find("Fires_4");
        fires5 = decorations.Find("Fires_5");
    }

    private void SpawnFires1()
    {
        SpawnFires(fires1, fire1Prefab);
    }

    private void SpawnFires2()
    {
        SpawnFires(fires2, fire2Prefab);
    }

    private void SpawnFires3()
    {
        SpawnFires(fires3, fire3Prefab);
    }

    private void SpawnFires4()
    {
        SpawnFires(fires4, fire4Prefab);
    }

    private void SpawnFires5()
    {
        SpawnFires(fires5, fire5Prefab);
    }

    /// <summary>
    /// Skips silently when the container was not found. Otherwise it places the prefab at every
    /// marker child, then destroys the markers.
    /// </summary>
    private void SpawnFires(Transform fireContainer, GameObject firePrefab)
    {
        if (fireContainer)
        {
            // The children are copied into a list so the same references can be handed to Spawn
            // and then destroyed.
            List<Transform> spawnPointList = new List<Transform>(fireContainer.GetChildren());

            // Spawn the items!
            Spawn(firePrefab, fireContainer, spawnPointList);

            // Now we have our spawn points, we can destroy our spawn point holder.
            spawnPointList.ForEach(x => Destroy(x.gameObject));
            // Empties the list of references to the destroyed markers.
            spawnPointList.Clear();
        }
    }
}
