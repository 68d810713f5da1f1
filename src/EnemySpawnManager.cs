/*
 * Runs the enemy, wall-enemy, barrel, surprise-box and reaper spawning for a level, each on its
 * own repeating coroutine, once StartSpawning is called. StartSpawning copies the per-world enemy
 * tables and scales light-stone health. It then unlocks a share of enemy types by level position,
 * normalises their spawn weights, collects spawn points from tagged scene objects and launches the
 * coroutines. Regular spawns pick a weighted enemy type and scale its stats by genericLevelFactor
 * and the currentLevelDifficulty factors, which SpawnRegularlyCoroutine raises every 45 seconds.
 * StopSpawning halts the coroutines and kills or explodes whatever is parented under the enemy and
 * barrel containers, and EnemySpawned and ReaperSpawned announce each new enemy or reaper.
 */
using System;
using TMPro;
using UnityEngine;

public class EnemySpawnManager : CustomMonoBehaviour
{
    #region Properties

    [Space] public WorldInfo[] worldInfos;

    [Space] public EnemyInfo[] wallEnemyInfo;

    /// <summary>
    /// Seconds between wall-enemy waves; the coroutine waits before spawning, so the first wave
    /// also comes this long after start.
    /// </summary>
    [Space] public int wallEnemySpawnPeriod = 45;

    /// <summary>
    /// Seconds between barrel waves, with the wait likewise coming before each wave.
    /// </summary>
    public int barrelSpawnPeriod = 25;

    [Space] public GameObject barrelPrefab;

    [Space] public GameObject surpriseBoxPrefab;

    /// <summary>
    /// Extra random spread on top of surpriseBoxSpawnPeriod; the integer Random.Range excludes its
    /// maximum, so 30 and 10 give waits of 30 to 39 seconds, and 0 always gives 30.
    /// </summary>
    [Range(0, 60)] public int surpriseBoxSpawnPeriodInterval;
    [Space] public int surpriseBoxSpawnPeriod = 30;


    /// <summary>
    /// Set in StartSpawning to 1 + 0.02 per level index, so index 10 gives 1.2; it multiplies enemy
    /// stats, walk speed, reaper damage and coin, and light-stone max health.
    /// </summary>
    [System.NonSerialized] public float genericLevelFactor = 1f;

    #endregion

    #region Members

    /// <summary>
    /// Holds the first instance to run Awake; later instances leave it unchanged.
    /// </summary>
    private static EnemySpawnManager instance;

    private Coroutine spawnRegularlyCoroutine;
    private Coroutine spawnWallEnemyCoroutine;
    private Coroutine spawnBarrelCoroutine;
    private Coroutine spawnSupriseCoroutine;
    private Coroutine bigReaperCoroutine;

    private GameObject enemyContainer;
    private GameObject barrelContainer;
    private GameObject levelSpawnPointsContainer;
    private GameObject demolotionPointContainer;
    private GameObject platform;
    private GameObject reaper;

    private Transform[] enemySpawnPoints;
    private Transform[] lightStonesTransform;
    private Transform[] wallSpawnPoints;
    private Transform[] barrelSpawnPoints;
    private Transform[] barrelExitPoints;

    /// <summary>
    /// Per-run copies of worldInfos, so unlocking types and rewriting spawnProbability never touch
    /// the serialized entries.
    /// </summary>
    private WorldInfo[] worldCurrentInfos;
    /// <summary>
    /// Written by GetRandomSpawnPosition and read by SpawnRandomEnemy right after its own call, so
    /// the latest pick is the one used.
    /// </summary>
    private EnemySpawnPointInfo enemySpawnPointInfo;
    private WallDemolitionController wallDemolitionController;
    private TextMeshProUGUI timerText;
    /// <summary>
    /// Reset to base factors in StartSpawning and raised step by step in SpawnRegularlyCoroutine.
    /// </summary>
    private CurrentLevelDifficulty currentLevelDifficulty;

    private System.Collections.Generic.List<Vector2> surpriseBoxSpawnPoints =
        new System.Collections.Generic.List<Vector2>();

    private System.Collections.Generic.List<Vector2> bigReaperSpawnPoints =
        new System.Collections.Generic.List<Vector2>();

    /// <summary>
    /// Weight multiplier handed out by SetEnemiesWillSpawn: 1.0 for the first unlocked type, then
    /// 0.4 more for each next one.
    /// </summary>
    private float probabilityCoefficient = 1f;
    /// <summary>
    /// Running sum of unlocked weights in CalculateSpawnProbability, zeroed again at its end.
    /// </summary>
    private float sumOfProbabilitiesUnlocked;
    private float total;
    private float numberOfEnemyTypes;
    /// <summary>
    /// Number of enemy types unlocked for this level, not a count of enemies; it also bounds the
    /// weighted pick in SpawnRandomEnemy.
    /// </summary>
    private float numberOfEnemiesToSpawn;

    /// <summary>
    /// Seconds between regular spawns; CollectSpawnPoints overwrites it from the level's
    /// spawningFrequency, each 45-second step lowers it by 0.5, and the coroutine floors it at 1.5.
    /// </summary>
    [Range(0.5f, 5f)] private float defaultSpawningPeriod = 5f;

    /// <summary>
    /// One more than the number of 45-second steps already applied, so the next step is due at 45
    /// times this value.
    /// </summary>
    private int minuteSinceLevelLoad = 1;
    /// <summary>
    /// Compared with the enemy container's child count; wall enemies and the reaper are parented
    /// there too and count toward it, though they don't check it.
    /// </summary>
    private int maxAllowedNumberOfEnemiesInTheScene = 10;
    /// <summary>
    /// Checked once per barrel wave before spawning one barrel per entrance point.
    /// </summary>
    private int barrelsNumberOnStagelimit = 2;

    /// <summary>
    /// Seconds of reaper countdown per light stone that isn't fully healed.
    /// </summary>
    [Space] public int bigReaperSpawnPeriod = 120;

    /// <summary>
    /// Walls are demolished only on the first wave of each kind; these flags are reset in
    /// StartSpawning.
    /// </summary>
    private bool enemyWallBroken;
    private bool barrelWallBroken;
    private int levelIndex;

    #endregion


    #region Events

    public event Action<EnemyControllerBase> EnemySpawned;
    public event Action<BigReaperController> ReaperSpawned;

    #endregion

    #region Accessors

    public static EnemySpawnManager Instance => instance;

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Order matters: the copies from GetWorldInfo must exist before SetEnemiesWillSpawn and
    /// CalculateSpawnProbability edit them, and CollectSpawnPoints must fill the point arrays
    /// before StartSpawnCoroutines reads them.
    /// </summary>
    public void StartSpawning()
    {
        levelIndex = LevelManager.Instance.LevelIndex;
        genericLevelFactor = 1 + 0.02f * levelIndex;
        platform = GameObject.FindGameObjectWithTag("TileMapPlatform");
        surpriseBoxSpawnPoints = SpawnPointProvider.Instance.CollectSpawnPoints(platform, 2);
        // Both fields now refer to one list, so clearing it in StopSpawnCoroutines empties both
        // until StartSpawning collects the points again.
        bigReaperSpawnPoints = surpriseBoxSpawnPoints;
        GetWorldInfo();
        // Reads genericLevelFactor, so it must follow the assignment above.
        SetLightStoneHealth();

        currentLevelDifficulty.healthFactor = 1;
        currentLevelDifficulty.soulFactor = 1.2f;
        currentLevelDifficulty.walkSpeedFactor = 1f;
        currentLevelDifficulty.damageFactor = 1f;
        currentLevelDifficulty.coinFactor = 1f;
        minuteSinceLevelLoad = 1;
        enemyWallBroken = false;
        barrelWallBroken = false;

        CurrentLevelRankInfo currentLevelRankInfo = GamePlayObserver.Instance.CurrentLevelRankInfo;
        GamePlayObserver.Instance.CurrentLevelRankInfo.CurrentLevelTotalSoul = 0;

        if (currentLevelRankInfo.VictimList != null) GamePlayObserver.Instance.CurrentLevelRankInfo.VictimList.Clear();

        CollectSpawnPoints();
        // barrelExitPoints is only assigned when the container exists; the short-circuit keeps its
        // length from being read otherwise.
        if (demolotionPointContainer != null && barrelExitPoints.Length > 0)
            wallDemolitionController.RemoveBarrelExitWalls();

        SetEnemiesWillSpawn();
        CalculateSpawnProbability();
        StartSpawnCoroutines();
    }

    /// <summary>
    /// Each coroutine starts only while its handle is null, so repeated calls don't run duplicate
    /// spawners.
    /// </summary>
    public void StartSpawnCoroutines()
    {
        if (spawnRegularlyCoroutine == null)
            spawnRegularlyCoroutine = StartCoroutine(SpawnRegularlyCoroutine());
        // The wall and barrel points are assigned only inside the demolition-container branch of
        // CollectSpawnPoints, so a level without that container spawns neither.
        if (demolotionPointContainer != null && spawnWallEnemyCoroutine == null)
            spawnWallEnemyCoroutine = StartCoroutine(SpawnWallEnemyCoroutine());
        if (demolotionPointContainer != null && barrelSpawnPoints.Length > 0 && spawnBarrelCoroutine == null)
            spawnBarrelCoroutine = StartCoroutine(SpawnBarrelCoroutine());
        if (surpriseBoxSpawnPoints.Count > 0 && spawnSupriseCoroutine == null)
            spawnSupriseCoroutine = StartCoroutine(SpawnSupriseBoxCoroutine());
        if (bigReaperSpawnPoints.Count > 0 && bigReaperCoroutine == null)
            bigReaperCoroutine = StartCoroutine(BigReaperCoroutine());
    }

    /// <summary>
    /// Stops every tracked coroutine, then kills each enemy under the container with a death sound
    /// each and explodes each barrel.
    /// </summary>
    public void StopSpawning(Action completedAction = null)
    {
        StopSpawnCoroutines();
        if (enemyContainer)
            for (int i = 0; i < enemyContainer.transform.childCount; i++)
            {
                EnemyControllerBase enemyController =
                    enemyContainer.transform.GetChild(i).GetComponent<EnemyControllerBase>();
                enemyController.Die(true);
                SoundFxManager.Instance.PlayEnemyDied(1);
            }

        if (barrelContainer)
            for (int i = 0; i < barrelContainer.transform.childCount; i++)
            {
                // As in SpawnBarrels, the barrel controller sits on the first child of each barrel
                // root.
                BarrelRollingController barrelController = barrelContainer.transform.GetChild(i).transform.GetChild(0)
                    .GetComponent<BarrelRollingController>();
                barrelController.Explode();
            }

        Destroy(GameObject.FindGameObjectWithTag("ParticleEffectContainer"));
        StopCoroutine(SpawnWallEnemyCoroutine());
    }

    /// <summary>
    /// Nulls each handle after stopping it so StartSpawnCoroutines can start it again.
    /// </summary>
    private void StopSpawnCoroutines()
    {
        if (spawnRegularlyCoroutine != null)
        {
            StopCoroutine(spawnRegularlyCoroutine);
            spawnRegularlyCoroutine = null;
        }

        if (spawnWallEnemyCoroutine != null)
        {
            StopCoroutine(spawnWallEnemyCoroutine);
            spawnWallEnemyCoroutine = null;
        }

        if (spawnBarrelCoroutine != null)
        {
            StopCoroutine(spawnBarrelCoroutine);
            spawnBarrelCoroutine = null;
        }

        if (spawnSupriseCoroutine != null)
        {
            StopCoroutine(spawnSupriseCoroutine);
            // This list is shared with bigReaperSpawnPoints, so both become empty here.
            surpriseBoxSpawnPoints.Clear();
            spawnSupriseCoroutine = null;
        }

        if (bigReaperCoroutine != null)
        {
            StopCoroutine(bigReaperCoroutine);
            bigReaperCoroutine = null;
        }
    }

    /// <summary>
    /// Picks a random collected point; health and soul come straight from the world's reaperInfo,
    /// while damage and coin are scaled, e.g. coin 10 at factor 1.2 and coinFactor 1 gives
    /// CeilToInt(12) = 12.
    /// </summary>
    private void SpawnReaper()
    {
        int bigReaperCoordinate = UnityEngine.Random.Range(0, bigReaperSpawnPoints.Count);
        ReaperInfo reaperInfo = LevelManager.Instance.CurrentWorld.reaperInfo;
        reaper = Instantiate(reaperInfo.prefab, bigReaperSpawnPoints[bigReaperCoordinate], Quaternion.identity);
        reaper.name = "Reaper";
        // Keeping the reaper in the reaper field lets BigReaperCoroutine see when it is gone and
        // start a new countdown.
        reaper.transform.SetParent(enemyContainer.transform);
        BigReaperController bigReaperController = reaper.GetComponent<BigReaperController>();
        EnemyProperties enemyProperties = bigReaperController.enemyProperties;
        enemyProperties.Health = reaperInfo.health;
        enemyProperties.Soul = reaperInfo.soul;
        enemyProperties.Damage = reaperInfo.damage * genericLevelFactor * currentLevelDifficulty.damageFactor;
        enemyProperties.Coin = Mathf.CeilToInt(reaperInfo.coin * genericLevelFactor * currentLevelDifficulty.coinFactor);
        enemyProperties.Sprite = reaperInfo.prefab.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite;
        if (ReaperSpawned != null)
            ReaperSpawned(bigReaperController);
    }

    private void SpawnSurpriseBox()
    {
        // At most one surprise box at a time: nothing spawns while any object tagged SurpriseBox
        // exists.
        if (!GameObject.FindWithTag("SurpriseBox"))
        {
            byte randomCoordinate = (byte)UnityEngine.Random.Range(0, surpriseBoxSpawnPoints.Count);
            GameObject surpriseBox = Instantiate(surpriseBoxPrefab, surpriseBoxSpawnPoints[randomCoordinate],
                Quaternion.identity);
            surpriseBox.name = "SurpriseBox";
        }
    }

    /// <summary>
    /// Replaces worldCurrentInfos with fresh copies on every StartSpawning, discarding the previous
    /// run's unlocks and weights.
    /// </summary>
    private void GetWorldInfo()
    {
        worldCurrentInfos = new WorldInfo[worldInfos.Length];
        for (int i = 0; i < worldInfos.Length; i++)
        {
            worldCurrentInfos[i] = worldInfos[i].GetCopy();
        }
    }

    /// <summary>
    /// Scales each stone's healthMax and starts it at half, e.g. 100 at factor 1.2 becomes 120 with
    /// health 60.
    /// </summary>
    private void SetLightStoneHealth()
    {
        GameObject lightStoneContainer = GameObject.FindGameObjectWithTag("LightStoneContainer");
        if (lightStoneContainer)
        {
            lightStonesTransform = lightStoneContainer.transform.GetChildren();
            foreach (Transform lightStone in lightStonesTransform)
            {
                LightStoneController lightStoneController = lightStone.GetComponent<LightStoneController>();
                lightStoneController.healthMax = lightStoneController.healthMax * genericLevelFactor;
                lightStoneController.Health = lightStoneController.healthMax / 2;
            }
        }
    }

    /// <summary>
    /// Unlocks the first N types of the current world, N growing with the level's place in the
    /// world; with 6 types, 3 levels and the second level, 6 / 3 * 2 = 4 gets coefficients 1.0,
    /// 1.4, 1.8 and 2.2.
    /// </summary>
    private void SetEnemiesWillSpawn()
    {
        probabilityCoefficient = 1f;
        numberOfEnemyTypes = worldCurrentInfos[LevelManager.Instance.WorldIndex].enemyInfos.Length;
        // numberOfEnemyTypes is a float, so the division isn't truncated; 5 types over 3 levels on
        // the first level gives Ceil(1.67) = 2.
        numberOfEnemiesToSpawn =
            Mathf.Ceil(numberOfEnemyTypes / LevelManager.Instance.CurrentWorld.levelList.Count *
            (levelIndex + 1 - LevelManager.Instance.TotalLevelCountBeforeThisWorld));
        for (int i = 0; i < numberOfEnemiesToSpawn; i++)
        {
            worldCurrentInfos[LevelManager.Instance.WorldIndex].enemyInfos[i].locked = false;
            worldCurrentInfos[LevelManager.Instance.WorldIndex].enemyInfos[i].probabilityCoefficient =
                probabilityCoefficient;
            probabilityCoefficient += 0.4f;
        }
    }

    /// <summary>
    /// Multiplies each unlocked weight by its coefficient, then divides by their sum so unlocked
    /// probabilities add to 1; bases 0.5 and 0.5 with coefficients 1.0 and 1.4 give 0.5 and 0.7,
    /// then about 0.417 and 0.583.
    /// </summary>
    private void CalculateSpawnProbability()
    {
        foreach (var e in worldCurrentInfos[LevelManager.Instance.WorldIndex].enemyInfos)
        {
            if (!e.locked)
            {
                e.spawnProbability *= e.probabilityCoefficient;
                sumOfProbabilitiesUnlocked += e.spawnProbability;
            }
        }

        foreach (EnemyInfo e in worldCurrentInfos[LevelManager.Instance.WorldIndex].enemyInfos)
        {
            if (!e.locked)
            {
                e.spawnProbability /= sumOfProbabilitiesUnlocked;
                total += e.spawnProbability;
            }
        }

        // Zeroed so the next call's sum starts fresh.
        sumOfProbabilitiesUnlocked = 0;
    }

    /// <summary>
    /// Picks a point uniformly; its facing comes from an EnemySpawnPoint component, or Left when
    /// the point has none.
    /// </summary>
    private EnemySpawnPointInfo GetRandomSpawnPosition(Transform[] currentEnemySpawnPoints)
    {
        int randomArrayIndex = UnityEngine.Random.Range(0, currentEnemySpawnPoints.Length);
        enemySpawnPointInfo.position =
            currentEnemySpawnPoints[randomArrayIndex]
                .position;
        if (currentEnemySpawnPoints[randomArrayIndex].GetComponent<EnemySpawnPoint>())
            enemySpawnPointInfo.direction = currentEnemySpawnPoints[randomArrayIndex].GetComponent<EnemySpawnPoint>()
                .direction;
        else
            enemySpawnPointInfo.direction = Direction.Left;

        return enemySpawnPointInfo;
    }

    /// <summary>
    /// Tagged containers are looked up fresh each time StartSpawning runs.
    /// </summary>
    private void CollectSpawnPoints()
    {
        levelSpawnPointsContainer = GameObject.FindGameObjectWithTag("EnemySpawnPointsContainer");
        defaultSpawningPeriod = LevelManager.Instance.CurrentLevel.spawningFrequency;

        demolotionPointContainer = GameObject.FindGameObjectWithTag("DemolitionPointContainer");
        if (demolotionPointContainer != null)
        {
            wallDemolitionController = demolotionPointContainer.GetComponent<WallDemolitionController>();
            // Initialize runs before the controller's point arrays are read.
            wallDemolitionController.Initialize();
            wallSpawnPoints = wallDemolitionController.EnemySpawnPoints;
            barrelSpawnPoints = wallDemolitionController.BarrelEnterancePoints;
            barrelExitPoints = wallDemolitionController.BarrelExitPoints;
        }

        if (levelSpawnPointsContainer)
        {
            // Points keep the container's child order.
            enemySpawnPoints = new Transform[levelSpawnPointsContainer.transform.childCount];
            int i = 0;
            foreach (Transform enemySpawnPoint in levelSpawnPointsContainer.transform)
            {
                enemySpawnPoints[i++] = enemySpawnPoint;
            }
        }
    }

    /// <summary>
    /// Roulette pick: a roll in [0, 1] is compared with running sums of the unlocked probabilities,
    /// and the first type whose sum exceeds it spawns; with 0.417 and 0.583, a roll of 0.5 picks
    /// the second type.
    /// </summary>
    private void SpawnRandomEnemy()
    {
        if (!enemyContainer)
        {
            enemyContainer = new GameObject();
            enemyContainer.name = "EnemyContainer";
        }

        if (enemyContainer.transform.childCount < maxAllowedNumberOfEnemiesInTheScene)
        {
            float probabilityCoef = 0;

            GetRandomSpawnPosition(enemySpawnPoints);

            float random = UnityEngine.Random.Range(0f, 1f);

            // The loop only covers the first numberOfEnemiesToSpawn entries because
            // SetEnemiesWillSpawn unlocks exactly those.
            for (int k = 0; k < numberOfEnemiesToSpawn; k++)
            {
                EnemyInfo enemy = worldCurrentInfos[LevelManager.Instance.WorldIndex].enemyInfos[k];
                probabilityCoef += enemy.spawnProbability;
                if (probabilityCoef > random)
                {
                    enemy.count++;
                    GameObject enemyGameObject = Instantiate(enemy.enemy, enemySpawnPointInfo.position,
                        Quaternion.identity);
                    Vector3 scale = enemyGameObject.transform.GetChild(0).localScale;

                    // Multiplying the absolute x-scale by the direction's integer value sets the
                    // sprite's facing regardless of the prefab's own sign.
                    enemyGameObject.transform.GetChild(0).localScale = new Vector3(
                        Mathf.Abs(scale.x) * (int)enemySpawnPointInfo.direction, scale.y,
                        scale.z); //guarantee the enemies to be spawned properly 

                    EnemyControllerBase enemyController = enemyGameObject.GetComponent<EnemyControllerBase>();
                    enemyController.enemyProperties.Health = enemy.health * genericLevelFactor *
                                                             currentLevelDifficulty.healthFactor;
                    enemyController.enemyProperties.Soul = enemy.soul * genericLevelFactor *
                                                           currentLevelDifficulty.soulFactor;
                    enemyController.enemyProperties.Damage = enemy.damage * genericLevelFactor *
                                                             currentLevelDifficulty.damageFactor;
                    enemyController.enemyProperties.Coin =
                        Mathf.CeilToInt(enemy.coin * genericLevelFactor * currentLevelDifficulty.coinFactor);
                    // Regular enemies get the bare factor product as walk speed, while wall
                    // enemies also multiply their animator's MoveSpeed.
                    enemyController.currentWalkSpeed = currentLevelDifficulty.walkSpeedFactor * genericLevelFactor;
                    enemyController.enemyProperties.Sprite =
                        enemyGameObject.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite;

                    enemyGameObject.transform.SetParent(enemyContainer.transform);
                    if (EnemySpawned != null)
                        EnemySpawned(enemyController);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The first wave demolishes the barrel entrance walls; since the cap is checked once per wave,
    /// a wave can push the count past it by up to one less than the number of entrances.
    /// </summary>
    private void SpawnBarrels()
    {
        if (!barrelWallBroken)
        {
            wallDemolitionController.DemolishWalls(barrelSpawnPoints);
            barrelWallBroken = true;
        }

        if (!barrelContainer)
        {
            barrelContainer = new GameObject();
            barrelContainer.name = "BarrelContainer";
        }

        if (barrelContainer.transform.childCount < barrelsNumberOnStagelimit)
        {
            foreach (var barrelSpawnPoint in barrelSpawnPoints)
            {
                // Points at x 15 or less roll right, others left; the direction is written onto
                // the prefab before Instantiate so the clone carries it.
                Direction direction = barrelSpawnPoint.position.x <= 15f ? Direction.Right : Direction.Left;
                barrelPrefab.transform.GetChild(0).GetComponent<BarrelRollingController>().direction = direction;
                GameObject spawnedBarrel = Instantiate(barrelPrefab, barrelSpawnPoint.position, Quaternion.identity);
                spawnedBarrel.transform.SetParent(barrelContainer.transform);
                // The integer Range gives 10 to 19, and the direction's sign sets which way the
                // impulse pushes.
                float randomForce = (int)direction * UnityEngine.Random.Range(10, 20);
                spawnedBarrel.transform.GetChild(0).GetComponent<Rigidbody2D>()
                    .AddForce(randomForce * Vector2.right, ForceMode2D.Impulse);
            }
        }
    }

    /// <summary>
    /// Spawns one randomly chosen wall enemy per wall point each wave, with unscaled health, soul,
    /// damage and coin; only walk speed uses the level factors.
    /// </summary>
    private void SpawnEnemyFromWall()
    {
        if (!enemyWallBroken)
        {
            wallDemolitionController.DemolishWalls(wallSpawnPoints);
            enemyWallBroken = true;
        }

        for (int i = 0; i < wallSpawnPoints.Length; i++)
        {
            int randomEnemyIndex = UnityEngine.Random.Range(0, wallEnemyInfo.Length);

            if (!enemyContainer)
            {
                enemyContainer = new GameObject();
                enemyContainer.name = "EnemyContainer";
            }

            EnemyInfo enemy = wallEnemyInfo[randomEnemyIndex];
            GameObject enemyGameObject = enemy.enemy;
            Transform wallSpawnPoint = wallSpawnPoints[i];
            WallSpawnPoint wallSpawnPosition = wallSpawnPoint.GetComponent<WallSpawnPoint>();
            // Places the enemy 2 units opposite the point's direction, e.g. x - 2 when direction
            // is 1.
            GameObject spawnedEnemyGameObject = Instantiate(enemyGameObject, wallSpawnPoint.position +
                                                                             -2 * (int)wallSpawnPosition.direction *
                                                                             Vector3.right, Quaternion.identity);

            EnemyControllerBase enemyController = spawnedEnemyGameObject.GetComponent<EnemyControllerBase>();
            enemyController.enemyProperties.Health = enemy.health;
            enemyController.enemyProperties.Soul = enemy.soul;
            enemyController.enemyProperties.Damage = enemy.damage;
            enemyController.enemyProperties.Coin = enemy.coin;
            enemyController.currentWalkSpeed = enemyController.enemyAnimator.MoveSpeed *
                                               currentLevelDifficulty.walkSpeedFactor * genericLevelFactor;
            enemyController.wallEnemy = true;
            enemyController.enemyProperties.Sprite =
                spawnedEnemyGameObject.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite;

            // Enemies only get a target when player info exists.
            if (GameManager.Instance.PlayerInfo != null)
                enemyController.targetTransform =
                    GameManager.Instance.PlayerInfo.PlayerController.transform;

            // On the first wave the point's collider is switched on and its x-offset mirrored by
            // the direction; later waves find it enabled and leave it alone.
            BoxCollider2D boxCollider = wallSpawnPoint.GetComponent<BoxCollider2D>();
            if (!boxCollider.enabled)
            {
                boxCollider.enabled = true;
                boxCollider.offset = new Vector2(boxCollider.offset.x * (int)wallSpawnPosition.direction, 0f);
            }

            spawnedEnemyGameObject.transform.SetParent(enemyContainer.transform);
            if (EnemySpawned != null)
                EnemySpawned(enemyController);
        }
    }

    /// <summary>
    /// Finds the Timer-tagged text once and caches it; a negative time blanks the text.
    /// </summary>
    private void SetTimerText(Int16 time)
    {
        if (!timerText)
        {
            timerText = GameObject.FindGameObjectWithTag("Timer").GetComponent<TextMeshProUGUI>();
        }

        timerText.text = time >= 0 ? time.ToString() : string.Empty;
    }

    #endregion

    #region Coroutines

    /// <summary>
    /// Each pass may apply a difficulty step, spawns one enemy, then waits the clamped period.
    /// </summary>
    private System.Collections.IEnumerator SpawnRegularlyCoroutine()
    {
        while (true)
        {
            // Truncated seconds divided by 45 times the step count; at 46 s with step 1 this is 1,
            // so the period drops 5 to 4.5 and the next step is due at 90 s.
            if ((int)Time.timeSinceLevelLoad / (45 * minuteSinceLevelLoad) >= 1)
            {
                defaultSpawningPeriod -= 0.5f;
                minuteSinceLevelLoad++;
                currentLevelDifficulty.healthFactor += 0.2f;
                currentLevelDifficulty.walkSpeedFactor += 0.15f;
                currentLevelDifficulty.damageFactor += 0.05f;
            }

            GetRandomSpawnPosition(enemySpawnPoints);
            SpawnRandomEnemy();
            if (defaultSpawningPeriod < 1.5f)
                defaultSpawningPeriod = 1.5f;
            yield return WaitForSecondsCoroutine(defaultSpawningPeriod);
        }
    }

    /// <summary>
    /// Waits first, then spawns a wave, indefinitely.
    /// </summary>
    private System.Collections.IEnumerator SpawnWallEnemyCoroutine()
    {
        while (true)
        {
            yield return WaitForSecondsCoroutine(wallEnemySpawnPeriod);
            SpawnEnemyFromWall();
        }
    }

    private System.Collections.IEnumerator SpawnBarrelCoroutine()
    {
        while (true)
        {
            yield return WaitForSecondsCoroutine(barrelSpawnPeriod);
            SpawnBarrels();
        }
    }

    /// <summary>
    /// Each wait is drawn anew, so surprise boxes arrive at uneven intervals.
    /// </summary>
    private System.Collections.IEnumerator SpawnSupriseBoxCoroutine()
    {
        while (true)
        {
            yield return WaitForSecondsCoroutine(UnityEngine.Random.Range(surpriseBoxSpawnPeriod,
                surpriseBoxSpawnPeriod + surpriseBoxSpawnPeriodInterval));
            SpawnSurpriseBox();
        }
    }

    /// <summary>
    /// The countdown is the period times the light stones not fully healed, counted once at start,
    /// e.g. 120 × 2 = 240 seconds. It ticks each second, then after one more second clears the
    /// timer and spawns a reaper. While the reaper exists it waits frame by frame, and once it is
    /// gone the full countdown restarts. With no unhealed stones the total is 0, so a reaper comes
    /// one second after each one disappears.
    /// </summary>
    private System.Collections.IEnumerator BigReaperCoroutine()
    {
        var numberOfLightStones =
            LightStoneContainerController.Instance.lightStoneControllerList.FindAll(x => !x.IsFullyHealed).Count;
        short totalTime = (Int16)Mathf.RoundToInt(bigReaperSpawnPeriod * numberOfLightStones);
        short time = totalTime;
        while (true)
        {
            if (!reaper)
            {
                SetTimerText(time);
                while (!reaper && time > 0)
                {
                    yield return WaitForSecondsCoroutine(1f);
                    time--;
                    SetTimerText(time);
                }

                yield return WaitForSecondsCoroutine(1f);
                time = totalTime;
                SetTimerText(-1);
                SpawnReaper();
            }
            else
            {
                yield return null;
            }
        }
    }

    #endregion
}

#region Classes

[Serializable]
public class WorldInfo
{
    public string worldName;
    public EnemyInfo[] enemyInfos;

    /// <summary>
    /// Builds new EnemyInfo objects field by field so runtime edits stay off the serialized data;
    /// the prefab reference is shared and count starts at 0.
    /// </summary>
    public WorldInfo GetCopy()
    {
        WorldInfo worldInfo = new WorldInfo();
        worldInfo.worldName = worldName;
        worldInfo.enemyInfos = new EnemyInfo[enemyInfos.Length];
        for (int i = 0; i < worldInfo.enemyInfos.Length; i++)
        {
            EnemyInfo info = enemyInfos[i];

            worldInfo.enemyInfos[i] = new EnemyInfo()
            {
                enemy = info.enemy,
                health = info.health,
                soul = info.soul,
                damage = info.damage,
                coin = info.coin,
                locked = info.locked,
                spawnProbability = info.spawnProbability,
                probabilityCoefficient = info.probabilityCoefficient
            };
        }

        return worldInfo;
    }
}

/// <summary>
/// In the run copies, spawnProbability begins as a base weight and becomes a normalised share after
/// CalculateSpawnProbability; count rises by one per regular spawn.
/// </summary>
[Serializable]
public class EnemyInfo
{
    public GameObject enemy;
    [Range(0, 1)] public float spawnProbability;
    public bool locked;

    [Space] public float health;

    public float soul;
    public float damage;
    public int coin;

    [Space] public float probabilityCoefficient;

    public int count;
}

/// <summary>
/// SpawnReaper uses health and soul as given but scales damage and coin.
/// </summary>
[Serializable]
public class ReaperInfo
{
    public GameObject prefab;
    public float health;
    public float soul;
    public float damage;
    public int coin;
}

#endregion

public class EnemyTypeInfo
{
    public EnemyInfo EnemyInfo { get; set; }
    public int Count { get; set; }
    public float ProbabilityCoefficient { get; set; }
    public float CurrentProbability { get; set; }
    public float CurrentHealth { get; set; }
    public float CurrentSoul { get; set; }
}
