/*
 * Runs the level flow as a singleton. It holds the world list, picks a level template for each
 * level and builds the level scene from it. NewGame copies the crystal-count template lists and
 * sets the world and level indexes, and GotoNextLevel advances them. Each random pick removes its
 * template from the copied list, so GetRandomLevel does not repeat a template until the next
 * NewGame. PrepareLevel then applies the template: it places light stones, spawn points, thorns
 * and wall markers, instantiates the world's background manager, reskins the platform tiles and
 * fills the breakable markers. CreateRandomizer must run before these steps, since their random
 * picks use the shared ImRandom.
 */
using System.Collections.Generic;
using System.Linq;
using CreativeSpore.SuperTilemapEditor;
using Unity.Linq;
using UnityEngine;

public class LevelManager : CustomMonoBehaviour
{
    [Space]
    public GameObject lightStonePrefab;
    public GameObject singleThornePrefab;
    public GameObject doubleThornePrefab;
    public GameObject tripleThornePrefab;

    [Space]
    public List<WorldInformation> worldList;

    /// <summary>
    /// Reused scratch tile data. ReplacePlatformTiles resets its flags and sets tileId before each
    /// write.
    /// </summary>
    private TileData tileData = new TileData();

    /// <summary>
    /// Loaded from Resources by the first instance's Awake and shared statically. NewGame copies
    /// its lists instead of changing them.
    /// </summary>
    public static LevelTemplateInfos levelTemplateInfos;

    public const string LEVEL_TEMPLATE_INFOS_ASSET_FILE_NAME = "LevelTemplateInfos";

    /// <summary>
    /// Set by the first LevelManager to wake. Later instances leave it unchanged and skip
    /// initialization.
    /// </summary>
    private static LevelManager instance;
    public static LevelManager Instance
    {
        get { return instance; }
    }

    // TileMap stuff:
    private Tilemap tilemapScript;

    /// <summary>
    /// Working copies of the template lists for the current run. GetRandomLevel removes each
    /// template it returns.
    /// </summary>
    private List<LevelTemplateInfo> singleCrystalLevelTemplateListTemp;
    private List<LevelTemplateInfo> doubleCrystalLevelTemplateListTemp;
    private List<LevelTemplateInfo> tripleCrystalLevelTemplateListTemp; 

    /// <summary>
    /// Buffer handed to GetChildren in PlaceBreakables. It is created once in Initialize and reused
    /// on every call.
    /// </summary>
    private List<Transform> breakableSpawnPointList;

    /// <summary>
    /// Template for the current level, set by NewGame or GotoNextLevel and read by each placement
    /// step of PrepareLevel.
    /// </summary>
    private LevelTemplateInfo levelTemplateInfo;

    private ImRandom random;

    #region INDEXIS
    private int worldIndex;
    /// <summary>
    /// Compared with worldIndex by IsWorldChanged. GotoNextLevel stores the previous world here
    /// when it crosses into the next world.
    /// </summary>
    private int oldWorldIndex;
    private int levelIndexInTheWorld;
    /// <summary>
    /// World used as the starting point when NewGame has no forced scene.
    /// </summary>
    private int selectedWorldIndex;
    #endregion

    #region Properties
    public WorldInformation CurrentWorld
    {
        get { return worldList[worldIndex]; }
    }

    /// <summary>
    /// Returns null when the current world is the last one.
    /// </summary>
    public WorldInformation NextWorld
    {
        get
        {
            int nextWorldIndex = worldIndex + 1;

            if (nextWorldIndex >= worldList.Count)
            {
                return null;
            }

            return worldList[nextWorldIndex];
        }
    }

    public LevelInfo CurrentLevel
    {
        get { return CurrentWorld.levelList[levelIndexInTheWorld]; }
    }

    /// <summary>
    /// Setting false acknowledges a change by syncing oldWorldIndex; setting true does nothing.
    /// </summary>
    public bool IsWorldChanged
    {
        get { return worldIndex != oldWorldIndex; }
        set
        {
            if (!value)
            {
                oldWorldIndex = worldIndex;
            }
        }
    }

    public int WorldIndex
    {
        get { return worldIndex; }
    }

    public int LevelIndexInTheWorld
    {
        get { return levelIndexInTheWorld; }
    }

    /// <summary>
    /// Global index across worlds. For example, with worlds of 5 and 4 levels, world 1 level 2
    /// gives 5 + 2 = 7.
    /// </summary>
    public int LevelIndex
    {
        get { return TotalLevelCountBeforeThisWorld + levelIndexInTheWorld; }
    }

    /// <summary>
    /// Sums the level counts of every world before the current one.
    /// </summary>
    public int TotalLevelCountBeforeThisWorld
    {
        get { return worldList.Take(WorldIndex).Sum(x => x.levelList.Count); }
    }

    public bool IsThisLastLevelOfTheWorld
    {
        get { return levelIndexInTheWorld == CurrentWorld.levelList.Count - 1; }
    }

    public bool IsThisFirstLevel
    {
        get { return worldIndex == 0 && levelIndexInTheWorld == 0; }
    }

    public bool IsThisLastLevel
    {
        get { return worldIndex == worldList.Count - 1 && IsThisLastLevelOfTheWorld; }
    }

    public int SelectedWorldIndex
    {
        set
        {
            selectedWorldIndex = value;
        }
        get { return selectedWorldIndex; }
    }

    public ImRandom Random
    {
        get { return random; }
    }
    #endregion

    #region Methods

    private void Awake()
    {
        if (!instance)
        {
            instance = this;
            levelTemplateInfos = Resources.Load<LevelTemplateInfos>(LEVEL_TEMPLATE_INFOS_ASSET_FILE_NAME);

            Initialize();
        }
    }

    private void Initialize()
    {
        breakableSpawnPointList = new List<Transform>();

        // First world is always unlocked:
        worldList[0].isLocked = false;
    }

    /// <summary>
    /// Must be called before NewGame, GotoNextLevel and PrepareLevel, which all draw from this
    /// generator.
    /// </summary>
    public void CreateRandomizer(int randomSeed)
    {
        random = new ImRandom(randomSeed);
    }

    /// <summary>
    /// Fresh copies let GetRandomLevel remove templates without changing the loaded asset. With no
    /// forced scene, play starts at the first level of the selected world. Otherwise the world and
    /// level indexes are drawn at random, the named template is used, and the ref argument is
    /// cleared so the caller's forced scene applies only once.
    /// </summary>
    public void NewGame(ref string sceneNameToBeForced)
    {
        // Fill copy levelTemplateInfo list:
        singleCrystalLevelTemplateListTemp = levelTemplateInfos.singleCrystalLevelTemplateList.ToList();
        doubleCrystalLevelTemplateListTemp = levelTemplateInfos.doubleCrystalLevelTemplateList.ToList();
        tripleCrystalLevelTemplateListTemp = levelTemplateInfos.tripleCrystalLevelTemplateList.ToList(); 

        if (string.IsNullOrEmpty(sceneNameToBeForced))
        {
            worldIndex = selectedWorldIndex;
            oldWorldIndex = worldIndex;

            levelIndexInTheWorld = 0;
            // The indexes are set first because GetRandomLevel reads CurrentLevel to choose its
            // template pool.
            levelTemplateInfo = GetRandomLevel();
        }
        else
        {
            // Set indexes:
            worldIndex = random.Range(0, worldList.Count);
            // oldWorldIndex is left as it was on this path, so IsWorldChanged reflects any
            // difference from its previous value. The level index is drawn after the world index
            // because its range depends on CurrentWorld.
            levelIndexInTheWorld = random.Range(0, CurrentWorld.levelList.Count);

            levelTemplateInfo = FindLevelToBeForced(sceneNameToBeForced);

            sceneNameToBeForced = null;
        }
    }

    /// <summary>
    /// Searches the original asset lists, not the working copies, in single, double, triple order,
    /// so a name found in several lists resolves to the first one. Logs an error and returns null
    /// when the name is absent.
    /// </summary>
    private LevelTemplateInfo FindLevelToBeForced(string sceneNameToBeForced)
    {
        // First search sceneNameToBeForced in single crystal level list:
        LevelTemplateInfo levelTemplateInfoTemp = levelTemplateInfos.singleCrystalLevelTemplateList.Find(x => x.levelName == sceneNameToBeForced);
        if (levelTemplateInfoTemp != null) return levelTemplateInfoTemp;

        // Second search sceneNameToBeForced in double crystal level list:
        levelTemplateInfoTemp = levelTemplateInfos.doubleCrystalLevelTemplateList.Find(x => x.levelName == sceneNameToBeForced);
        if (levelTemplateInfoTemp != null) return levelTemplateInfoTemp;

        // Third search sceneNameToBeForced in triple crystal level list:
        levelTemplateInfoTemp = levelTemplateInfos.tripleCrystalLevelTemplateList.Find(x => x.levelName == sceneNameToBeForced);
        if (levelTemplateInfoTemp != null) return levelTemplateInfoTemp;

        Logger.LogError("FindLevelToBeForced", "No such level has been found!");

        return null;
    }

    /// <summary>
    /// Moves to the next level in the current world, or to the first level of the next world,
    /// drawing a new template either way. Returns false at the last level of the last world and
    /// leaves the indexes unchanged.
    /// </summary>
    public bool GotoNextLevel()
    {
        if (levelIndexInTheWorld < CurrentWorld.levelList.Count - 1)
        {
            levelIndexInTheWorld++;

            levelTemplateInfo = GetRandomLevel();

            return true;
        }
        else if (worldIndex < worldList.Count - 1)
        {
            // Recording the old index makes IsWorldChanged true until a caller sets it to false.
            oldWorldIndex = worldIndex;
            worldIndex++;

            levelIndexInTheWorld = 0;

            levelTemplateInfo = GetRandomLevel();

            return true;
        }

        return false;
    }

    // DEBUG ONLY!!!
    public void SetLevelMaxLevelIndexForDebug()
    {
        // After this call, the next GotoNextLevel crosses into the next world.
        levelIndexInTheWorld = CurrentWorld.levelList.Count - 1;
    }

    /// <summary>
    /// Order matters here. The tileset is set before ReplacePlatformTiles writes tile ids.
    /// ApplyLevelTemplate creates the breakable markers that PlaceBreakables later uses. UpdateMesh
    /// runs after all tile data has changed. The scene must contain objects with the tags looked up
    /// here and in the helpers.
    /// </summary>
    public void PrepareLevel()
    {
        // Firstly find TileMap object and it's script:
        GameObject tileMapObj = GameObject.FindWithTag("TileMapPlatform");
        tilemapScript = tileMapObj.GetComponent<Tilemap>();

        // Change map's tileset according to the current world tile set:
        tilemapScript.Tileset = CurrentWorld.platformTileSet;

        ApplyLevelTemplate();

        // Instantiate & find world's background manager:
        GameObject backgroundObj = Instantiate(CurrentWorld.backgroundManagerPrefab, Vector3.zero, Quaternion.identity);
        // Removes the "(Clone)" suffix that Unity adds to instantiated objects.
        backgroundObj.name = CurrentWorld.backgroundManagerPrefab.name;

        BackgroundManagerControllerBase backgroundManagerController = backgroundObj.GetComponent<BackgroundManagerControllerBase>();

        // Replace platform tiles accordingly:
        ReplacePlatformTiles(backgroundManagerController);

        // Update map mesh:
        tilemapScript.UpdateMesh();

        // Instantiate random breakables:
        PlaceBreakables();
    }

    /// <summary>
    /// The thorn arrays are optional and skipped when null or empty. The other template arrays are
    /// read without such checks.
    /// </summary>
    private void ApplyLevelTemplate()
    {
        // 1) INSTANTIATE LIGHT STONES:
        InstantiateLightStones();

        // 2) PLACE ENEMY SPANWNPOINTS:
        PlaceEnemySpawnPoints();

        // 3) PLACE COLLECTIBLE SPANWNPOINTS:
        PlaceSpawnPoints("CollectibleWeaponSpawnPointsContainer", "CollectibleSpawnPoint", ref levelTemplateInfo.collectibleSpawnPoints);

        // 4) PLACE BREAKABLE SPANWNPOINTS:
        PlaceSpawnPoints("BreakableContainer", "BreakableSpawnPoint", ref levelTemplateInfo.breakableSpawnPoints);

        // 5) THORN SPAWN POINTS:
        if (levelTemplateInfo.singleThornSpawnPoints != null && levelTemplateInfo.singleThornSpawnPoints.Length > 0)
        {
            InstantiateThornes(singleThornePrefab, ref levelTemplateInfo.singleThornSpawnPoints);
        }

        if (levelTemplateInfo.doubleThornSpawnPoints != null && levelTemplateInfo.doubleThornSpawnPoints.Length > 0)
        {
            InstantiateThornes(doubleThornePrefab, ref levelTemplateInfo.doubleThornSpawnPoints);
        }

        if (levelTemplateInfo.tripleThornSpawnPoints != null && levelTemplateInfo.tripleThornSpawnPoints.Length > 0)
        {
            InstantiateThornes(tripleThornePrefab, ref levelTemplateInfo.tripleThornSpawnPoints);
        }

        // WALL / BARREL SPAWN POINTS:
        RepositionWallSpawnPoints();
    }

    private void InstantiateLightStones()
    {
        // Find light stone parent transform:
        GameObject lightStoneParent = GameObject.FindGameObjectWithTag("LightStoneContainer");

        int i, lightStoneSpawnPointCount = levelTemplateInfo.lightStoneSpawnPoints.Length;
        
        // Instantiate light stone prefabs into that specific position:
        for (i = 0; i < lightStoneSpawnPointCount; i++)
        {
            GameObject lightStoneObj = Instantiate(lightStonePrefab, levelTemplateInfo.lightStoneSpawnPoints[i], Quaternion.identity, lightStoneParent.transform);
            // Stone names are numbered from 1.
            lightStoneObj.name = "LightStone_" + (i + 1);
        }

        // Runs after the loop, so every stone is already a child when CollectLightStones is
        // called.
        lightStoneParent.GetComponent<LightStoneContainerController>().CollectLightStones();
    }

    private void PlaceEnemySpawnPoints()
    {
        // Find enemy spawn point parent transform:
        GameObject enemySpawnPointParent = GameObject.FindGameObjectWithTag("EnemySpawnPointsContainer");

        int i, spawnPointCount = levelTemplateInfo.enemySpawnPoints.Length;

        // Create enemy spawn points at those specific positions:
        for (i = 0; i < spawnPointCount; i++)
        {
            // Plain GameObjects act as markers; only enemy markers get an EnemySpawnPoint
            // component.
            GameObject spawnPoint = new GameObject();
            spawnPoint.transform.position = levelTemplateInfo.enemySpawnPoints[i];
            spawnPoint.transform.SetParent(enemySpawnPointParent.transform);

            spawnPoint.name = "EnemySpawnPoint_" + (i + 1);
            spawnPoint.AddComponent<EnemySpawnPoint>();
        }
    }

    /// <summary>
    /// Creates bare, numbered marker objects under the container found by tag. The ref array is
    /// only read. The breakable markers created here are the ones PlaceBreakables later fills.
    /// </summary>
    private void PlaceSpawnPoints(string containerTag, string objectName, ref Vector2[] spawnPoints)
    {
        // Find spawn point parent transform:
        GameObject spawnPointParent = GameObject.FindGameObjectWithTag(containerTag);
        int i, spawnPointCount = spawnPoints.Length;

        // Create spawn points at those specific positions:
        for (i = 0; i < spawnPointCount; i++)
        {
            GameObject spawnPoint = new GameObject();
            spawnPoint.transform.position = spawnPoints[i];
            spawnPoint.transform.SetParent(spawnPointParent.transform);

            spawnPoint.name = objectName + "_" + (i + 1);
        }
    }

    private void InstantiateThornes(GameObject prefab, ref Vector3[] spawnPoints)
    {
        // Find trap parent transform:
        GameObject trapParent = GameObject.FindGameObjectWithTag("TrapContainer");

        int i, spawnPointCount = spawnPoints.Length;

        // Instantiate trap prefabs into that specific position:
        for (i = 0; i < spawnPointCount; i++)
        {
            // Each Vector3 packs the 2D position in x and y and the z rotation in degrees in z.
            // The cast drops z from the position, and Quaternion.Euler applies it as rotation.
            GameObject thorneObj = Instantiate(prefab, (Vector2)spawnPoints[i], Quaternion.Euler(0, 0, spawnPoints[i].z), trapParent.transform);
            thorneObj.name = prefab.name + "_" + (i + 1);
        }
    }

    /// <summary>
    /// Moves existing children instead of creating new markers. Child 0 holds the wall enemy
    /// points, child 1 the barrel points and child 2 the barrel exit points. The i-th template
    /// value goes to the i-th child, so each group needs at least as many children as values.
    /// </summary>
    private void RepositionWallSpawnPoints()
    {
        // Find demolition point parent transform:
        GameObject wallEnemySpawnpointsTransform = GameObject.FindGameObjectWithTag("DemolitionPointContainer");

        Transform wallEnemisContainer = wallEnemySpawnpointsTransform.transform.GetChild(0);
        int wallEnemySpawnPointCount = levelTemplateInfo.wallEnemySpawnPoints.Length;
        
        for (int i = 0; i < wallEnemySpawnPointCount; i++)
        {
            wallEnemisContainer.GetChild(i).position = levelTemplateInfo.wallEnemySpawnPoints[i];
        }

        Transform barrelContainer = wallEnemySpawnpointsTransform.transform.GetChild(1);
        wallEnemySpawnPointCount = levelTemplateInfo.barrelSpawnPoints.Length;

        for (int i = 0; i < wallEnemySpawnPointCount; i++)
        {
            barrelContainer.GetChild(i).position = levelTemplateInfo.barrelSpawnPoints[i];
        }

        Transform barrelExitContainer = wallEnemySpawnpointsTransform.transform.GetChild(2);
        wallEnemySpawnPointCount = levelTemplateInfo.barrelExitPoints.Length;

        for (int i = 0; i < wallEnemySpawnPointCount; i++)
        {
            barrelExitContainer.GetChild(i).position = levelTemplateInfo.barrelExitPoints[i];
        }
    }

    /// <summary>
    /// Reskins every filled cell based on its neighbours. With side walls, columns 0 and width-1
    /// lie outside the play area, so cells at x=1 and x=width-2 treat their outer side as filled.
    /// Positions beyond the top and bottom rows count as empty.
    /// </summary>
    private void ReplacePlatformTiles(BackgroundManagerControllerBase backgroundManagerController)
    {
        int tileMapWidth = tilemapScript.GridWidth;
        int tileMapHeight = tilemapScript.GridHeight;

        int containerMinX = 0;
        int containerMaxX = 0;

        if (backgroundManagerController.isSideWallsExist)
        {
            containerMinX = 1;
            containerMaxX = tileMapWidth - 2;
        }
        else
        {
            containerMinX = 0;
            containerMaxX = tileMapWidth - 1;
        }

        for (int y = 0; y < tileMapHeight; y++)
        {
            for (int x = 0; x < tileMapWidth; x++)
            {
                if (IsTileExistsAtPosition(x, y))
                {
                    // If there exist a tile next to this position-> x - 1, x + 1, y + 1, y - 1

                    // Start looking up from x - 1:
                    bool left = x > containerMinX ? IsTileExistsAtPosition(x - 1, y) : true;
                    bool right = x < containerMaxX ? IsTileExistsAtPosition(x + 1, y) : true;
                    bool up = y < tileMapHeight - 1 ? IsTileExistsAtPosition(x, y + 1) : false;
                    bool down = y > 0 ? IsTileExistsAtPosition(x, y - 1) : false;

                    // Process the middle ground tiles:
                    tileData.rot90 = false;
                    tileData.flipHorizontal = false;
                    tileData.flipVertical = false;

                    // A random middle tile is used when the cell has neighbours on both sides or
                    // neither side, or any tile above or below. Only a lone horizontal end gets an
                    // edge tile. Example: in a row filled at x=3..5 with nothing above or below,
                    // x=3 gets the left tile, x=4 a middle tile and x=5 the right tile.
                    if ((left && right) || (!left && !right) || up || down)
                    {
                        // Change this tile's id:
                        tileData.tileId = CurrentWorld.middlePlatformTilesIndexes.GetRandomItem(random);
                    }
                    else if (!up && !down)
                    {
                        if (!left)
                            tileData.tileId = CurrentWorld.leftSidePlatformIndex;   // Left
                        else if (!right)
                            tileData.tileId = CurrentWorld.rightSidePlatformIndex;   // Right
                    }

                    // Set new tile data to position (x,y):
                    tilemapScript.SetTileData(x, y, tileData.Value);
                }
            }
        }
    }

    /// <summary>
    /// Skipped when the container is missing or the world has no breakables. Each marker gets a
    /// random breakable at the marker's x and floored y.
    /// </summary>
    private void PlaceBreakables()
    {
        GameObject breakableContainer = GameObject.FindWithTag("BreakableContainer");

        if (breakableContainer && CurrentWorld.breakableInfos != null && CurrentWorld.breakableInfos.Length > 0)
        {
            breakableContainer.transform.GetChildren(breakableSpawnPointList, true);

            // Create a copy list not to lose actual spawn point positions.
            List<Transform> spawnPointList = breakableSpawnPointList.ToList();

            foreach (Transform spawnPoint in breakableSpawnPointList)
            {
                // Get a random breakable:
                BreakableInfo breakableInfo = CurrentWorld.breakableInfos.GetRandomItem(random);

                // Flooring snaps the height down to a whole unit; for example, y 3.7 becomes 3.
                Vector3 pos = new Vector3(spawnPoint.position.x, Mathf.Floor(spawnPoint.position.y));

                // Instantiate random breakable:
                GameObject breakableObj = Instantiate(breakableInfo.prefab, pos, Quaternion.identity, breakableContainer.transform);

                if (breakableInfo.canBeFlippedHorizontally)
                {
                    // Range(0, 2) * 2 - 1 gives -1 (flipped) or 1 (unflipped).
                    breakableObj.transform.localScale = new Vector3((random.Range(0, 2) * 2 - 1) * breakableObj.transform.localScale.x, breakableObj.transform.localScale.y, 1);
                }
            }

            // Destroy children's:
            spawnPointList.ForEach(x => x.gameObject.Destroy());
        }
    }

    /// <summary>
    /// Picks from the working list that matches the current level's crystal count, with
    /// unrecognised values falling back to single. It removes the pick so later calls in the same
    /// run cannot return it. Callers must update the indexes first, because CurrentLevel decides
    /// which list is used.
    /// </summary>
    private LevelTemplateInfo GetRandomLevel()
    {
        List<LevelTemplateInfo> levelInfoList;
        switch (CurrentLevel.crystalCount)
        {
            case LevelCrystalCount.One:
            default:
                levelInfoList = singleCrystalLevelTemplateListTemp;
                break;
            
            case LevelCrystalCount.Two:
                levelInfoList = doubleCrystalLevelTemplateListTemp;
                break;

            case LevelCrystalCount.Three:
                levelInfoList = tripleCrystalLevelTemplateListTemp;
                break;
        }

        LevelTemplateInfo levelTemplateInfoLocal = levelInfoList.GetRandomItem(random);
        levelInfoList.Remove(levelTemplateInfoLocal);

        Logger.Log("GetRandomLevel", levelTemplateInfoLocal.levelName);

        return levelTemplateInfoLocal;
    }

    private bool IsTileExistsAtPosition(int x, int y)
    {
        // platformTileData is a flattened row-major grid with stride GridWidth. For example, (x=2,
        // y=3) on a 10-wide grid reads index 2 + 3 * 10 = 32.
        return levelTemplateInfo.platformTileData[x + y * tilemapScript.GridWidth];
    }

    #endregion
}

#region Helper Classes

/// <summary>
/// Serialized per-level layout read by ApplyLevelTemplate. platformTileData must cover GridWidth
/// times GridHeight cells.
/// </summary>
[System.Serializable]
public class LevelTemplateInfo
{
    [Space]
    public string levelName;

    [Space]
    public bool[] platformTileData;

    [Space]
    public Vector2[] lightStoneSpawnPoints;
    public Vector2[] enemySpawnPoints;
    public Vector2[] collectibleSpawnPoints;
    public Vector2[] breakableSpawnPoints;

    /// <summary>
    /// x and y give the position; z gives the rotation in degrees.
    /// </summary>
    public Vector3[] singleThornSpawnPoints;
    public Vector3[] doubleThornSpawnPoints;
    public Vector3[] tripleThornSpawnPoints;

    /// <summary>
    /// Applied in order to the children of the DemolitionPointContainer groups.
    /// </summary>
    [Header("Wall spawn points:")]
    public Vector2[] wallEnemySpawnPoints;
    public Vector2[] barrelSpawnPoints;
    public Vector2[] barrelExitPoints;
}

/// <summary>
/// Per-world settings. PrepareLevel reads the tileset, the tile ids, the background prefab and the
/// breakables.
/// </summary>
[System.Serializable]
public class WorldInformation
{
    public string name;

    [Header("Tile Set Properties:")]
    public Tileset platformTileSet;
    [Space]
    public int[] middlePlatformTilesIndexes;

    [Space]
    public int leftSidePlatformIndex;
    public int rightSidePlatformIndex;

    [Space]
    public Sprite wallPartSprite;

    [Header("Unlockable Character:")]
    public PlayableCharacter unlockableCharacter;

    [Header("Audio:")]
    public AudioClip[] soundTracks;

    [Header("Background manager:")]
    public GameObject backgroundManagerPrefab;

    [Header("Breakables:")]
    public BreakableInfo[] breakableInfos;

    [Header("Reaper:")]
    public ReaperInfo reaperInfo;

    [Header("Level Infos:")]
    public List<LevelInfo> levelList;

    /// <summary>
    /// Initialize clears this flag for the first world only.
    /// </summary>
    [Space]
    public bool isLocked = true;
}

[System.Serializable]
public class LevelInfo
{
    public string name;

    /// <summary>
    /// Selects the template pool GetRandomLevel draws from.
    /// </summary>
    public LevelCrystalCount crystalCount;

    public float spawningFrequency;

    [Header("Effects:")]
    public bool willRain;
    public bool willRainOnStart;
}

#endregion
