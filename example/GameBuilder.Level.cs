using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameBuilder
{
    static readonly string[] worldNames = { "The Forgotten Keep", "Sunken Halls", "Ember Caves", "Fire Pits", "Skull Throne" };
    static readonly PlayableCharacter[] worldUnlocks = { PlayableCharacter.Ranger, PlayableCharacter.Wizard, PlayableCharacter.Necromancer, PlayableCharacter.Warrior, PlayableCharacter.None };

    static void BuildMainMenu()
    {
        BuildLevelLayout();
    }

    static void BuildLevelTemplate()
    {
        BuildLevelLayout();
    }

    /// <summary>What the scripts look up by tag: the tile map platform, the containers and the light stone container.</summary>
    static void BuildLevelLayout()
    {
        var level = Obj("Level");
        var tiles = Obj("TileMapPlatform", level.transform);
        tiles.tag = GameManager.TILE_MAP_PLATFORM_TAG;
        var map = tiles.AddComponent<CreativeSpore.SuperTilemapEditor.Tilemap>();
        map.GridWidth = GameManager.SCREEN_WIDTH / GameManager.CELL_SIZE;
        map.GridHeight = 270 / GameManager.CELL_SIZE;
        foreach (var tag in new[] { GameManager.LIGHT_STONE_CONTAINER_TAG, GameManager.ENEMY_SPAWN_POINTS_CONTAINER_TAG, GameManager.COLLECTIBLE_SPAWN_POINTS_CONTAINER_TAG, GameManager.BREAKABLE_CONTAINER_TAG, GameManager.TRAP_CONTAINER_TAG, GameManager.PARTICLE_EFFECT_CONTAINER_TAG })
            Obj(tag, level.transform).tag = tag;
    }

    static List<WorldInformation> Worlds()
    {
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
                levelList = new List<LevelInfo>
                {
                    new LevelInfo { name = "Level 1", crystalCount = LevelCrystalCount.One, spawningFrequency = 5f, willRain = i % 2 == 1 },
                    new LevelInfo { name = "Level 2", crystalCount = LevelCrystalCount.Two, spawningFrequency = 4f, willRain = true, willRainOnStart = i % 2 == 0 },
                },
            };
            worlds.Add(world);
        }
        return worlds;
    }

}
