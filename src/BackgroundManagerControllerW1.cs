/*
 * Decorates the chosen background. After the base Awake picks it, Awake reads that background's
 * BackgroundControllerW1 counts, and Start spawns each decoration group. Torches, lanterns, torch
 * fires and demon eyes get a random subset of their markers, while flags and lightning effects get
 * one instance per marker. Spawned objects are parented to their group container, and the original
 * markers are destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundManagerControllerW1 : BackgroundManagerControllerBase
{
    [Header("Asset prefabs:")]
    public GameObject torchPrefab;
    public GameObject lanternPrefab;
    public GameObject torchFirePrefab;
    public GameObject flagBluePrefab;
    public GameObject flagRedPrefab;
    public GameObject demonEyesPrefab;
    public GameObject lightiningEffectPrefab;

    private BackgroundControllerW1 backgroundController;

    private Transform torchs;
    private Transform lanterns;
    private Transform torchFires;
    private Transform flagsBlue;
    private Transform flagsRed;
    private Transform demonEyes;
    private Transform lightiningEffects;

    #region Unity functions
    protected override void Awake()
    {
        // base.Awake must run first, because it sets the background this component is read from.
        base.Awake();
        backgroundController = background.GetComponent<BackgroundControllerW1>();
    }

    void Start()
    {
        // Start runs after this object's Awake, so the containers and counts are set by now.
        SpawnTorches();
        SpawnLanterns();
        SpawnTorchFires();
        SpawnFlags();
        SpawnDemonEyes();
        SpawnLightiningEffects();
    }
    #endregion

    protected override void CollectSpawnPoints()
    {
        // Transform.Find returns null when the child is missing, which the guarded spawn methods
        // below test for.
        torchs = decorations.Find("Torchs");
        lanterns = decorations.Find("Lanterns");
        torchFires = decorations.Find("TorchFires");
        flagsBlue = decorations.Find("FlagsBlue");
        flagsRed = decorations.Find("FlagsRed");
        demonEyes = decorations.Find("DemonEyes");
        lightiningEffects = decorations.Find("LightningEffects");
    }

    void SpawnTorches()
    {
        if (torchs)
        {
            // No maxCount is passed, so the upper bound is the number of torch markers.
            var pointList = GetRandomSpawnPoints(torchs, backgroundController.minTorchCount);
            Spawn(torchPrefab, torchs, pointList);
        }
    }

    void SpawnLanterns()
    {
        if (lanterns)
        {
            var pointList = GetRandomSpawnPoints(lanterns, backgroundController.minLanternCount);
            Spawn(lanternPrefab, lanterns, pointList);
        }
    }

    void SpawnTorchFires()
    {
        if (torchFires)
        {
            var pointList = GetRandomSpawnPoints(torchFires, backgroundController.minTorchFireCount);
            Spawn(torchFirePrefab, torchFires, pointList);
        }
    }

    void SpawnFlags()
    {
        if (flagsBlue)
        {
            // The markers are copied to a list before spawning, so the new flags parented to the
            // same container are not destroyed with them.
            List<Transform> list = new List<Transform>(flagsBlue.GetChildren());
            Spawn(flagBluePrefab, flagsBlue, list);
            list.ForEach(x => Destroy(x.gameObject));
        }

        if (flagsRed)
        {
            List<Transform> list = new List<Transform>(flagsRed.GetChildren());
            Spawn(flagRedPrefab, flagsRed, list);
            list.ForEach(x => Destroy(x.gameObject));
        }
    }

    void SpawnDemonEyes()
    {
        // Here maxDemonEyesCount also caps the count, e.g. min 5, max 10 and 7 markers gives
        // Range(5, 7).
        var pointList = GetRandomSpawnPoints(demonEyes, backgroundController.minDemonEyesCount, backgroundController.maxDemonEyesCount);
        Spawn(demonEyesPrefab, demonEyes, pointList);
    }

    private void SpawnLightiningEffects()
    {
        List<Transform> list = new List<Transform>(lightiningEffects.GetChildren());
        Spawn(lightiningEffectPrefab, lightiningEffects, list);
        list.ForEach(x => Destroy(x.gameObject));
    }
}
