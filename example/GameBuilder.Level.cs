/*
 * Lays out the level scene's object tree and builds the per-world data and prefabs that the
 * LevelManager holds. BuildLevelLayout creates the tagged objects and containers that other
 * scripts find by tag or name, and both BuildMainMenu and BuildLevelTemplate reuse it. Worlds
 * walks the three per-world tables in step, one entry per world index. For each world it calls
 * BackgroundManagerPrefab, which picks a manager subtype by that index. SetUpLevelManager runs as
 * a setup callback when the root is built and stores the worlds, the light stone and the three
 * thorn prefabs.
 */
using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameBuilder
{
    /// <summary>
    /// Index i here, in worldUnlocks and in decorationGroups is the same world, so the three arrays
    /// must keep the same length (five), because Worlds loops over this one and reads the others at
    /// the same index.
    /// </summary>
    static readonly string[] worldNames = { "The Forgotten Keep", "Sunken Halls", "Ember Caves", "Fire Pits", "Skull Throne" };
    // A world's hero is unlocked when the world is reached (ScorePanelController reads the new world's).
    static readonly PlayableCharacter[] worldUnlocks = { PlayableCharacter.None, PlayableCharacter.Ranger, PlayableCharacter.Wizard, PlayableCharacter.Necromancer, PlayableCharacter.Warrior };

    /// <summary>The decoration groups that each world's background manager looks up, by world.</summary>
    static readonly string[][] decorationGroups =
    {
        new[] { "Torchs", "Lanterns", "TorchFires", "FlagsBlue", "FlagsRed", "DemonEyes", "LightningEffects" },
        new[] { "Torchs", "Flags", "DemonEyes", "LiquidFlows" },
        new[] { "DemonEyes", "Clouds", "FireBugs" },
        new[] { "Fires_1", "Fires_2", "Fires_3", "Fires_4", "Fires_5" },
        new[] { "DemonEyes", "GroundFires" },
    };

    static void BuildMainMenu()
    {
        // Builds only the layout, without the BuildRoot call or the hazards that
        // BuildLevelTemplate adds.
        BuildLevelLayout();
    }

    /// <summary>The level scene holds the game controller as well, so that the game can start in it; a
    /// game that comes from the menu keeps its own, and the scene's copy destroys itself.</summary>
    static void BuildLevelTemplate()
    {
        BuildRoot();
        BuildLevelLayout();
        BuildLevelHazards();
    }

    /// <summary>What the scripts look up by tag: the tile map platform, the containers and the light stone container.</summary>
    static void BuildLevelLayout()
    {
        var level = Obj("Level");
        var tiles = Obj("TileMapPlatform", level.transform);
        tiles.tag = GameManager.TILE_MAP_PLATFORM_TAG;
        tiles.layer = GroundLayer;
        var map = tiles.AddComponent<CreativeSpore.SuperTilemapEditor.Tilemap>();
        // Width uses plain integer division and drops any partial column, while height rounds up
        // by adding CELL_SIZE minus one first. With a height of 100 and cells of 16, (100 + 15) /
        // 16 gives 7 rows where 100 / 16 would give 6, so the partial row is still covered.
        map.GridWidth = GameManager.SCREEN_WIDTH / GameManager.CELL_SIZE;
        map.GridHeight = (GameManager.SCREEN_HEIGHT + GameManager.CELL_SIZE - 1) / GameManager.CELL_SIZE;
        Obj("BackgroundDetails", level.transform).tag = GameManager.TILE_MAP_BACKGROUND_DETAILS_TAG;
        // Each container is named and tagged with the same string, which is what lets the next
        // line find the light stone container by name with Transform.Find.
        foreach (var tag in new[] { GameManager.LIGHT_STONE_CONTAINER_TAG, GameManager.ENEMY_SPAWN_POINTS_CONTAINER_TAG, GameManager.COLLECTIBLE_SPAWN_POINTS_CONTAINER_TAG, GameManager.BREAKABLE_CONTAINER_TAG, GameManager.TRAP_CONTAINER_TAG, GameManager.PARTICLE_EFFECT_CONTAINER_TAG })
            Obj(tag, level.transform).tag = tag;
        Filled<LightStoneContainerController>(level.transform.Find(GameManager.LIGHT_STONE_CONTAINER_TAG).gameObject);
        Add<TextMeshProUGUI>("Timer", level.transform).tag = GameManager.TIMER_TAG;

        // The wall points: 0 the wall enemies', 1 the barrels' entrances, 2 their exits, each walled up.
        var demolition = Obj(GameManager.DEMOLOTION_POINT_CONTAINER_TAG, level.transform);
        demolition.tag = GameManager.DEMOLOTION_POINT_CONTAINER_TAG;
        demolition.AddComponent<WallDemolitionController>();
        // Three kinds with two points each give six points, named like BarrelExits_2, and each
        // holds a Wall sprite. Only the wall enemy points go past the continue to get a
        // WallSpawnPoint and a disabled collider set one unit to the right.
        foreach (var kind in new[] { "WallEnemyPoints", "BarrelEntrances", "BarrelExits" })
        {
            var points = Obj(kind, demolition.transform);
            for (int i = 0; i < 2; i++)
            {
                var point = Obj(kind + "_" + (i + 1), points.transform);
                Add<SpriteRenderer>("Wall", point.transform);
                if (kind != "WallEnemyPoints") continue;
                point.AddComponent<WallSpawnPoint>();
                var blocker = point.AddComponent<BoxCollider2D>();
                blocker.offset = new Vector2(1f, 0f);
                blocker.enabled = false;
            }
        }
    }

    static void SetUpLevelManager(LevelManager levelManager)
    {
        // The three thorn prefabs differ only in name, tag and thorn count.
        levelManager.worldList = Worlds();
        levelManager.lightStonePrefab = LightStonePrefab();
        levelManager.singleThornePrefab = ThornPrefab("ThornSingle", GameManager.THORN_SINGLE_TAG, 1);
        levelManager.doubleThornePrefab = ThornPrefab("ThornDouble", GameManager.THORN_DOUBLE_TAG, 2);
        levelManager.tripleThornePrefab = ThornPrefab("ThornTriple", GameManager.THORN_TRIPLE_TAG, 3);
    }

    static List<WorldInformation> Worlds()
    {
        // The breakable array is built once, and the same instance is assigned to every world.
        var breakables = new[]
        {
            new BreakableInfo { prefab = SpritePrefab("Vase"), canBeFlippedHorizontally = true },
            new BreakableInfo { prefab = SpritePrefab("Crate") },
        };
        var worlds = new List<WorldInformation>();
        for (int i = 0; i < worldNames.Length; i++)
        {
            var world = new WorldInformation
            {
                name = worldNames[i],
                platformTileSet = new Tileset(),
                middlePlatformTilesIndexes = new[] { 10 * i + 1, 10 * i + 2, 10 * i + 3 },
                leftSidePlatformIndex = 10 * i,
                rightSidePlatformIndex = 10 * i + 4,
                unlockableCharacter = worldUnlocks[i],
                soundTracks = new[] { new AudioClip("W" + (i + 1) + "Theme1", 60f), new AudioClip("W" + (i + 1) + "Theme2", 60f) },
                backgroundManagerPrefab = BackgroundManagerPrefab(i),
                breakableInfos = breakables,
                reaperInfo = new ReaperInfo { prefab = ReaperPrefab(), health = 1000, soul = 100, damage = 20, coin = 50 },
                levelList = new List<LevelInfo>
                {
                    new LevelInfo { name = "Level 1", crystalCount = LevelCrystalCount.One, spawningFrequency = 5f, willRain = i % 2 == 1 },
                    new LevelInfo { name = "Level 2", crystalCount = i < 4 ? LevelCrystalCount.Two : LevelCrystalCount.Three, spawningFrequency = 4f, willRain = true, willRainOnStart = i % 2 == 0 },
                },
            };
            worlds.Add(world);
        }
        return worlds;
    }

    /// <summary>
    /// A world's scenery: two backgrounds (one is picked), each with the decoration groups its
    /// manager fills, six points to a group.
    /// </summary>
    static GameObject BackgroundManagerPrefab(int world)
    {
        var p = Prefab("BackgroundManagerW" + (world + 1));
        var backgrounds = Obj("Backgrounds", p.transform);
        for (int b = 1; b <= 2; b++)
        {
            var background = Obj("Background" + b, backgrounds.transform, false);
            // Indexes 0, 1, 2 and 4 each add their matching background controller to both
            // backgrounds; index 3 adds none here.
            if (world == 0) background.AddComponent<BackgroundControllerW1>();
            if (world == 1) background.AddComponent<BackgroundControllerW2>();
            if (world == 2) background.AddComponent<BackgroundControllerW3>();
            if (world == 4) background.AddComponent<BackgroundControllerW5>();
            var decorations = Obj("Decorations", background.transform);
            // decorationGroups[world] throws for an index outside 0 to 4, so world must be a valid
            // world index.
            foreach (var name in decorationGroups[world])
            {
                var group = Obj(name, decorations.transform);
                // Six points per group lie in a row at local y 12, with x = 2 + 5i, giving 2, 7,
                // 12, 17, 22 and 27.
                for (int i = 0; i < 6; i++) Obj("Point" + (i + 1), group.transform).transform.localPosition = new Vector3(2 + 5 * i, 12);
            }
        }
        // The manager subtype follows the world index. Only indexes 1 and 2 get extra prefabs:
        // flags, and clouds plus fire bugs.
        switch (world)
        {
            case 0: Filled<BackgroundManagerControllerW1>(p); break;
            case 1: Filled<BackgroundManagerControllerW2>(p, m => m.flagPrefabs = new[] { SpritePrefab("FlagBlue"), SpritePrefab("FlagRed") }); break;
            case 2: Filled<BackgroundManagerControllerW3>(p, m => { m.cloudPrefab = CloudPrefab(); m.fireBugPrefabs = new[] { SpritePrefab("FireBug") }; }); break;
            case 3: Filled<BackgroundManagerControllerW4>(p, m => m.isSideWallsExist = true); break;
            case 4: Filled<BackgroundManagerControllerW5>(p); break;
        }
        // Set through the base class, so it covers whichever subtype the switch added.
        p.GetComponent<BackgroundManagerControllerBase>().isSideWallsExist = true;
        return p;
    }

    static GameObject SpritePrefab(string name)
    {
        var p = Prefab(name);
        p.AddComponent<SpriteRenderer>().sprite = blankSprite;
        return p;
    }

    static GameObject CloudPrefab()
    {
        var p = Prefab("Cloud");
        p.tag = GameManager.CLOUD_TAG;
        Filled<CloudController>(p);
        return p;
    }

    /// <summary>A light stone: the trigger the hero feeds it through, the damage collider (child 0), the
    /// crystal's sprites and effects, and the shine clip.</summary>
    static GameObject LightStonePrefab()
    {
        var p = Prefab("LightStone");
        p.tag = GameManager.LIGHT_STONE_TAG;
        p.layer = PickupLayer;
        // The feed trigger is 2 by 2 and raised by its offset of 1, so it spans local y 0 to 2
        // above the stone's pivot.
        var feed = p.AddComponent<BoxCollider2D>();
        feed.isTrigger = true;
        feed.size = new Vector2(2f, 2f);
        feed.offset = new Vector2(0f, 1f);
        // Added before Shard, Light and Aura so that it stays child 0.
        var damage = Add<BoxCollider2D>("DamageCollider", p.transform);
        damage.isTrigger = true;
        damage.gameObject.layer = PickupLayer;
        p.AddComponent<Animator>().AddClip("Shine", 1f, "OnShineAnimationFinished");
        Filled<LightStoneController>(p, s =>
        {
            s.healthMax = 500;
            // Starts at half its maximum, 250 of 500.
            s.health = 250;
            s.crystalShard = Add<SpriteRenderer>("Shard", p.transform);
            s.crystalLight = Add<SpriteRenderer>("Light", p.transform);
            s.crystalAura = Add<SpriteRenderer>("Aura", p.transform);
        });
        return p;
    }

    /// <summary>A row of one to three thorns, hurting the hero's hurt box; tinted per world.</summary>
    static GameObject ThornPrefab(string name, string tag, int count)
    {
        var p = Prefab(name);
        p.tag = tag;
        var box = p.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        // The trigger is one unit wide per thorn and half a unit high, e.g. 3 by 0.5 for the
        // triple.
        box.size = new Vector2(count, 0.5f);
        // A single thorn draws on the root and gets SingleThornController, while two or three
        // thorns each get a child sprite named Thorn1 onward.
        if (count == 1)
        {
            p.AddComponent<SpriteRenderer>().sprite = blankSprite;
            p.AddComponent<SingleThornController>();
        }
        else for (int i = 0; i < count; i++) Add<SpriteRenderer>("Thorn" + (i + 1), p.transform).sprite = blankSprite;
        Filled<ThornController>(p, t =>
        {
            // Only the hurt box layer is in the mask: with that layer at 9, for instance, the
            // value would be 1 << 9 = 512.
            t.targetMask = new LayerMask { value = 1 << HurtBoxLayer };
            // Five colours, the same count as the worlds.
            t.colors = new[] { Color.white, Color.cyan, Color.red, Color.red, Color.black };
        });
        return p;
    }
}
