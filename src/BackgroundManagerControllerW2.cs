/*
 * Fills the background with decorations when the scene starts. Awake caches the
 * BackgroundControllerW2 whose inspector counts set how much is spawned. CollectSpawnPoints looks
 * up named container transforms under decorations. Start then spawns torches, flags, demon eyes
 * and liquid flows in that order. Because Start runs after Awake, the cached controller exists
 * before any spawn step reads its counts. The flag prefab choice draws from LevelManager's shared
 * randomizer.
 */
using System.Collections.Generic;
using Unity.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class BackgroundManagerControllerW2 : BackgroundManagerControllerBase
{
    [Header("Asset prefabs:")]
    public GameObject torchPrefab;
    public GameObject torchW2Prefab;
    public GameObject[] flagPrefabs;
    public GameObject demonEyesPrefab;
    public GameObject liquidFlowEffectPrefab;

    private BackgroundControllerW2 backgroundController;

    // Spawn points:
    private Transform torchs;
    private Transform torchsW2;
    private Transform flags;
    private Transform demonEyes;
    private Transform liquidFlowEffects;

    protected override void Awake()
    {
        base.Awake();

        backgroundController = background.GetComponent<BackgroundControllerW2>();
    }

    private void Start()
    {
        SpawnTorches();
        SpawnFlags();
        SpawnDemonEyes();
        SpawnLiquidFlows();
    }

    protected override void CollectSpawnPoints()
    {
        torchs = decorations.Find("Torchs");
        torchsW2 = decorations.Find("TorchsW2");
        flags = decorations.Find("Flags");
        demonEyes = decorations.Find("DemonEyes");
        liquidFlowEffects = decorations.Find("LiquidFlows");
    }

    private void SpawnTorches()
    {
        // The Torchs container takes precedence. TorchsW2, with its own prefab, is used only when
        // Torchs is absent, and no torches spawn when both are missing.
        if (torchs)
        {
            List<Vector3> spawnPointList = GetRandomSpawnPoints(torchs, backgroundController.minTorchCount);

            // Spawn the items!
            Spawn(torchPrefab, torchs, spawnPointList);
        }
        else if (torchsW2)
        {
            // Both branches read the same minimum torch count; only the container and prefab
            // differ.
            List<Vector3> spawnPointList = GetRandomSpawnPoints(torchsW2, backgroundController.minTorchCount);

            // Spawn the items!
            Spawn(torchW2Prefab, torchsW2, spawnPointList);
        }
    }

    private void SpawnFlags()
    {
        // Every child of Flags is a spawn point, and one randomly chosen flag prefab is used for
        // all of them.
        List<Transform> spawnPointList = new List<Transform>(flags.GetChildren());

        // Spawn the items!
        Spawn(flagPrefabs.GetRandomItem(LevelManager.Instance.Random), flags, spawnPointList);

        // The marker children are destroyed once Spawn has used them.
        spawnPointList.ForEach(x => Destroy(x.gameObject));
    }

    private void SpawnDemonEyes()
    {
        // Passes both a minimum and a maximum count, unlike torches, which pass only a minimum.
        List<Vector3> spawnPointList = GetRandomSpawnPoints(demonEyes, backgroundController.minDemonEyesCount, backgroundController.maxDemonEyesCount);

        // Spawn the items!
        Spawn(demonEyesPrefab, demonEyes, spawnPointList);
    }

    private void SpawnLiquidFlows()
    {
        // Liquid flows spawn only when the container has at least one marker child.
        if (liquidFlowEffects.childCount > 0)
        {
            List<Vector3> spawnPointList = GetRandomSpawnPoints(liquidFlowEffects, backgroundController.minLiquidFlowCount, backgroundController.maxLiquidFlowCount);

            // Spawn the items!
            Spawn(liquidFlowEffectPrefab, liquidFlowEffects, spawnPointList);
        }
    }
}
