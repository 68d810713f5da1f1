/*
 * Checks that starting or advancing a game builds the level scene from one of the level templates
 * and places the hero, spawn points, tiles, background and music to match it. Template() finds the
 * template in use by matching the light stone positions and the platform tile mask against every
 * single, double and triple crystal template. The tests then compare the scene's containers with
 * that template's lists. NextLevel() repeats the end-of-level sequence and reloads the level
 * scene, and is called in a loop to walk a run through ten levels. Each test advances time with
 * Engine.Run and ends by requiring that the engine recorded no exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Looked up by tag on every access, so after a scene reload it refers to the new scene's
    /// tilemap and not to the one that was destroyed.
    /// </summary>
    static Tilemap Map => GameObject.FindWithTag(GameManager.TILE_MAP_PLATFORM_TAG).GetComponent<Tilemap>();

    /// <summary>
    /// Gives the world positions of the container's direct children in child order, with z dropped;
    /// callers compare these arrays element by element with template lists, so the order matters as
    /// much as the values.
    /// </summary>
    static Vector2[] Points(string containerTag) =>
        GameObject.FindWithTag(containerTag).transform.Cast<Transform>().Select(t => (Vector2)t.position).ToArray();

    /// <summary>The template the level was built from: its tiles are the map's and its stones stand at its points.</summary>
    static LevelTemplateInfo Template()
    {
        // Single throws unless exactly one template has both these stone points and this tile
        // mask, so an ambiguous or unknown layout fails the calling test at this point.
        var all = LevelManager.levelTemplateInfos;
        var stones = LightStoneContainerController.Instance.lightStoneControllerList.Select(s => (Vector2)s.transform.position);
        // Entry i of platformTileData is compared with whether cell (i % GridWidth, i / GridWidth)
        // holds a tile, so the mask is read row by row; with a width of 30, entry 65 is cell (5,
        // 2).
        return all.singleCrystalLevelTemplateList.Concat(all.doubleCrystalLevelTemplateList).Concat(all.tripleCrystalLevelTemplateList).Single(t =>
            t.lightStoneSpawnPoints.SequenceEqual(stones)
            && t.platformTileData.Select((tile, i) => tile == (Map.GetTileData(i % Map.GridWidth, i / Map.GridWidth) != TileData.Empty)).All(same => same));
    }

    static void NextLevel()
    {
        // As a level ends: spawning stops and the saluting hero's input is locked.
        GameManager.Instance.StopAllSpawnings();
        GameManager.Instance.PlayerInfo.PlayerController.IsInputEnabled.SetState(false, CallReason.Salute);
        // The level index is advanced before the scene reload, and the short run afterwards lets
        // the new scene start before callers inspect it.
        LevelManager.Instance.GotoNextLevel();
        GameManager.Instance.LoadScene(Level.LevelTemplate);
        Engine.Run(0.1f, Program.FrameTime);
    }

    [Fact]
    public void NewGameBuildsALevelFromATemplateAndStartsIt()
    {
        // World index 1 is the one whose scene objects carry the suffix W2, as the background
        // lookup below shows.
        var hero = Play.ToLevel(PlayableCharacter.Ranger, world: 1);
        var world = LevelManager.Instance.CurrentWorld;
        Assert.NotNull(LevelManager.Instance.Random);
        Assert.Contains("Sunken Halls", Program.Screen());
        Assert.Contains("Level 1", Program.Screen());

        var template = Template();
        Assert.Contains(template, LevelManager.levelTemplateInfos.singleCrystalLevelTemplateList);
        var ids = new List<int>();
        for (int y = 0; y < Map.GridHeight; y++)
            for (int x = 0; x < Map.GridWidth; x++)
                if (Map.GetTileData(x, y) != TileData.Empty) ids.Add(new TileData(Map.GetTileData(x, y)).tileId);
        // Every tile id on the map must be one of the world's middle pieces or its two side
        // pieces, and both side pieces must actually appear.
        Assert.Subset(new HashSet<int>(world.middlePlatformTilesIndexes.Append(world.leftSidePlatformIndex).Append(world.rightSidePlatformIndex)), new HashSet<int>(ids));
        Assert.Contains(world.leftSidePlatformIndex, ids);
        Assert.Contains(world.rightSidePlatformIndex, ids);

        Assert.Equal(template.enemySpawnPoints, Points(GameManager.ENEMY_SPAWN_POINTS_CONTAINER_TAG));
        Assert.Equal(template.collectibleSpawnPoints, Points(GameManager.COLLECTIBLE_SPAWN_POINTS_CONTAINER_TAG));
        var thorns = template.singleThornSpawnPoints.Concat(template.doubleThornSpawnPoints).Concat(template.tripleThornSpawnPoints);
        var placedThorns = GameObject.FindWithTag(GameManager.TRAP_CONTAINER_TAG).transform.Cast<Transform>();
        Assert.Equal(thorns.Select(t => (Vector2)t), placedThorns.Select(t => (Vector2)t.position));
        // Thorn points keep their rotation in z, and the placed rotation is rounded because Euler
        // angles read back from a transform can differ slightly from whole degrees.
        Assert.Equal(thorns.Select(t => t.z), placedThorns.Select(t => (float)Math.Round(t.rotation.eulerAngles.z)));
        // Breakables are expected at the floor of the template's y, so a template point at y 3.7
        // should stand at 3.
        Assert.Equal(template.breakableSpawnPoints.Select(p => new Vector2(p.x, Mathf.Floor(p.y))), Points(GameManager.BREAKABLE_CONTAINER_TAG));
        var walls = GameObject.FindWithTag(GameManager.DEMOLOTION_POINT_CONTAINER_TAG).transform;
        // The demolition container's first three children hold wall enemy, barrel spawn and barrel
        // exit points, in that order.
        Assert.Equal(template.wallEnemySpawnPoints, walls.GetChild(0).Cast<Transform>().Select(t => (Vector2)t.position));
        Assert.Equal(template.barrelSpawnPoints, walls.GetChild(1).Cast<Transform>().Select(t => (Vector2)t.position));
        Assert.Equal(template.barrelExitPoints, walls.GetChild(2).Cast<Transform>().Select(t => (Vector2)t.position));

        // The manager's name ends in WorldIndex + 1, the same pattern the run test builds, so
        // world index 1 gives W2 here.
        var background = GameObject.Find("BackgroundManagerW2").transform.Find("Backgrounds");
        Assert.Equal(1, background.childCount);
        Assert.Contains(background.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("demonEyesPrefab"));

        // (15, 2, 0) is where the hero stands at the start of every level in these tests.
        Assert.Equal(new Vector3(15f, 2f, 0f), hero.transform.position);
        Assert.Same(hero.transform, GameManager.Instance.cameraScript.CameraTargets.Single().TargetTransform);
        Assert.Equal("1", hero.GaugeController.LevelText);
        Assert.Equal(1f, hero.GaugeController.healthImage.fillAmount);
        // The expected move speed works out to 13.
        Assert.Equal(10f + 6 * 0.5f, hero.PlatformBehaviour.MoveSpeed);
        Assert.NotNull(TouchItemStateController.Instance.attackButton.image.sprite);
        Assert.StartsWith("W2Theme", SoundTrackManager.Instance.FadeInAudioSource.clip.name);
        Assert.True(SceneEffectManager.Instance.rainEffect.isPlaying);
        Assert.Equal(1, GameObject.Find("EnemyContainer").transform.childCount);

        // After two seconds of play the level title shown on start must be hidden again.
        Engine.Run(2f, Program.FrameTime);
        Assert.False(OnScreenMessageController.Instance.IsVisible);
        Assert.Empty(Engine.Exceptions);
    }

    [Theory]
    [InlineData(PlayableCharacter.Knight)]
    [InlineData(PlayableCharacter.Ranger)]
    [InlineData(PlayableCharacter.Wizard)]
    [InlineData(PlayableCharacter.Necromancer)]
    [InlineData(PlayableCharacter.Warrior)]
    public void EachHeroStartsALevelStandingOnTheFloor(PlayableCharacter character)
    {
        // Run once per character; each component's type name must be the character's name plus a
        // fixed suffix, so Knight gives KnightController, KnightAnimator, KnightPlatformController
        // and KnightInputController.
        var hero = Play.ToLevel(character);
        Engine.Run(3f, Program.FrameTime);
        Assert.Equal(character + "Controller", hero.GetType().Name);
        Assert.Equal(character + "Animator", hero.AnimatorBase.GetType().Name);
        Assert.Equal(character + "PlatformController", hero.PlatformBehaviour.GetType().Name);
        Assert.Equal(character + "InputController", hero.GetComponent<PlayerInputController>().GetType().Name);
        Assert.True(hero.PlatformBehaviour.IsGrounded);
        // After three seconds the hero is grounded at the spawn height of 2.
        Assert.Equal(2f, hero.transform.position.y);

        // Reloading the level scene must keep the same hero instance and must not create a second
        // PlayerController.
        GameManager.Instance.LoadScene(Level.LevelTemplate);
        Engine.Run(0.1f, Program.FrameTime);
        Assert.Same(hero, UnityEngine.Object.FindObjectsOfType<PlayerController>().Single());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void NextLevelKeepsTheHeroAndPutsItBackAtTheSpawnPoint()
    {
        var hero = Play.ToLevel(PlayableCharacter.Knight);
        // Moving for half a second shifts x away from 15, so the reset to the spawn point in
        // NextLevel can be seen.
        Play.Do("axis 1", "wait 0.5", "axis 0");
        Assert.NotEqual(15f, hero.transform.position.x);
        CurrencyManager.Instance.AddCoin(7);

        NextLevel();
        Assert.Same(hero, GameManager.Instance.PlayerInfo.PlayerController);
        Assert.Equal(new Vector3(15f, 2f, 0f), hero.transform.position);
        Assert.Equal("7", hero.GaugeController.coinText.text);
        Assert.True(hero.GetComponent<PlayerInputController>().enabled);
        // The second level stands two light stones.
        Assert.Equal(2, LightStoneContainerController.Instance.lightStoneControllerList.Count);
        Assert.Contains("Level 2", Program.Screen());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AGameStartedInTheLevelSceneGoesToTheMenuAndForcesThatTemplate()
    {
        // Booted straight into the level scene, the game must first go to the main menu within
        // five seconds; the next new game is then built from the template named after the level
        // scene.
        Play.Boot(firstScene: Level.LevelTemplate.ToString());
        Play.Until(() => Engine.ActiveSceneName == Level.MainMenu.ToString(), 5f);
        Engine.Run(1.5f, Program.FrameTime);
        Assert.Equal(GaugesStatus.MainMenu, ScreenGaugesController.Instance.GaugesStatus);

        Play.NewGame(PlayableCharacter.Knight);
        Assert.Equal(Level.LevelTemplate.ToString(), Template().levelName);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RestartSceneStopsSpawningAndReloadsTheLevel()
    {
        var hero = Play.ToLevel(PlayableCharacter.Knight);
        // Enemies are captured before the restart; Unity's bool conversion of a destroyed object
        // is false, which is what the asserts below rely on.
        var enemies = GameObject.Find("EnemyContainer").transform.Cast<Transform>().ToList();
        var stone = LightStoneContainerController.Instance;
        Assert.NotEmpty(enemies);

        GameManager.Instance.RestartScene();
        Engine.Run(0.1f, Program.FrameTime);
        Assert.All(enemies, enemy => Assert.False(enemy));
        Assert.Empty(GamePlayObserver.Instance.CurrentLevelRankInfo.VictimList);
        Assert.False(stone);
        Assert.Equal(Level.LevelTemplate.ToString(), Engine.ActiveSceneName);
        // The hero survives the restart and is moved back to the spawn point.
        Assert.Equal(new Vector3(15f, 2f, 0f), hero.transform.position);
        // Spawning starts again in the new scene.
        Assert.Equal(1, GameObject.Find("EnemyContainer").transform.childCount);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ARunBuildsEachLevelFromATemplateOfItsOwnWithItsCrystals()
    {
        Play.ToLevel(PlayableCharacter.Knight);
        var names = new List<string> { Template().levelName };
        // Nine transitions give ten levels; in each, the number of stone points must be the
        // level's crystalCount plus one.
        for (int level = 1; level < 10; level++)
        {
            NextLevel();
            var template = Template();
            names.Add(template.levelName);
            Assert.Equal((int)LevelManager.Instance.CurrentLevel.crystalCount + 1, template.lightStoneSpawnPoints.Length);
            Assert.NotNull(GameObject.Find("BackgroundManagerW" + (LevelManager.Instance.WorldIndex + 1)));
            // Breakables may be mirrored, so only the magnitude of scale x is checked.
            Assert.All(GameObject.FindWithTag(GameManager.BREAKABLE_CONTAINER_TAG).transform.Cast<Transform>(), b => Assert.Equal(1f, Mathf.Abs(b.localScale.x)));
        }
        // All ten template names must differ, so no template is used twice in one run.
        Assert.Equal(4, LevelManager.Instance.WorldIndex);
        Assert.Equal(names.Count, names.Distinct().Count());
        Assert.Empty(Engine.Exceptions);
    }
}
