using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameBuilder
{
    static void BuildIntro()
    {
        var intro = Obj("Intro");
        Filled<IntroController>(intro, c =>
        {
            c.splash = Add<Image>("Splash", intro.transform, false);
            c.splashText = Add<TextMeshProUGUI>("TouchToStart", intro.transform);
            c.splashText.text = "TOUCH TO START";
            c.splashText.enabled = false;
        });
    }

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
}
