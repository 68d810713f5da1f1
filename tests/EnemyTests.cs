/*
 * Tests that run the game frame by frame through the Play and Engine helpers and check how enemies
 * spawn, scale, move, hurt, die and pay out, along with barrels, surprise boxes, the reaper,
 * hazards, per-hero stats and the giant demon. Each test loads a menu or level and changes spawner
 * periods or subscribes to spawner events before the game starts. It then advances simulated time
 * with Engine.Run, Play.Do or Play.Until and asserts on the scene's objects. Every test ends by
 * checking that Engine.Exceptions stayed empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests
{
    /// <summary>
    /// Expression-bodied, so each access looks the singleton up again and stays valid after a scene
    /// reload.
    /// </summary>
    static EnemySpawnManager Spawner => EnemySpawnManager.Instance;
    /// <summary>
    /// Found by name on every access; spawned enemies are parented here, which the reaper test
    /// asserts.
    /// </summary>
    static Transform Enemies => GameObject.Find("EnemyContainer").transform;
    /// <summary>
    /// The first stone in the container's list; the tests that use it treat it as the level's
    /// stone.
    /// </summary>
    static LightStoneController Stone => LightStoneContainerController.Instance.lightStoneControllerList[0];

    static void NextLevel()
    {
        // Spawning stops before the level index advances and the template scene reloads; the 0.1 s
        // of frames lets the new scene start before tests look things up in it.
        GameManager.Instance.StopAllSpawnings();
        LevelManager.Instance.GotoNextLevel();
        GameManager.Instance.LoadScene(Level.LevelTemplate);
        Engine.Run(0.1f, Program.FrameTime);
    }

    /// <summary>The hero walks off the light stone, so that what touches it is not the stone.</summary>
    static PlayerController ToLevelOffTheStone()
    {
        var hero = Play.ToLevel(PlayableCharacter.Knight);
        // Holds the axis left for 0.3 s and then releases it, so the hero also ends up facing
        // left.
        Play.Do("axis -1", "wait 0.3", "axis 0");
        return hero;
    }

    [Fact]
    public void SpawningScalesTheLevelAndSendsItsUnlockedKindsToTheSpawnPoints()
    {
        Play.ToMainMenu();
        // Facing is the sign of the first child's local x scale; time is measured from level load
        // so that spawn gaps can be compared with the level period.
        var spawns = new List<(string name, Vector3 at, float facing, float health, float speed, float time)>();
        bool clear = false;
        // Subscribed before NewGame so the first spawn is caught; wall enemies are skipped, and
        // once clear is set each spawn is destroyed at once so the enemy cap is never reached
        // during the long runs.
        Spawner.EnemySpawned += e =>
        {
            if (e.wallEnemy) return;
            spawns.Add((e.name, e.transform.position, e.transform.GetChild(0).localScale.x, e.enemyProperties.Health, e.currentWalkSpeed, Time.timeSinceLevelLoad));
            if (clear) Object.Destroy(e.gameObject);
        };
        Play.NewGame(PlayableCharacter.Knight, world: 1);
        var kinds = Spawner.worldInfos[1].enemyInfos;
        var first = Enemies.GetChild(0).GetComponent<EnemyControllerBase>();
        // Single throws unless exactly one spawn point sits where the first enemy appeared.
        var point = GameObject.FindWithTag(GameManager.ENEMY_SPAWN_POINTS_CONTAINER_TAG).transform.Cast<Transform>().Single(p => p.position == spawns[0].at);
        Assert.Equal((float)point.GetComponent<EnemySpawnPoint>().direction, Mathf.Sign(spawns[0].facing));
        // World 2, level 1 is the third level: 1 + 0.02 * 2.
        Assert.Equal(1.04f, Spawner.genericLevelFactor, 4);
        Assert.Equal(kinds[0].enemy.name + "(Clone)", first.name);
        // Health, damage and coin scale by the level factor, and soul takes an extra 1.2; coin
        // rounds up, so a coin of 3 gives 3.12 and then 4.
        Assert.Equal(kinds[0].health * 1.04f, first.enemyProperties.Health, 3);
        Assert.Equal(kinds[0].soul * 1.04f * 1.2f, first.enemyProperties.Soul, 3);
        Assert.Equal(kinds[0].damage * 1.04f, first.enemyProperties.Damage, 3);
        Assert.Equal(Mathf.CeilToInt(kinds[0].coin * 1.04f), first.enemyProperties.Coin);
        // A speed of exactly 1.04 means the base walk speed times the factor.
        Assert.Equal(1.04f, first.currentWalkSpeed, 4);
        Object.Destroy(first.gameObject);
        // From here on every non-wall spawn is destroyed as it appears.
        clear = true;

        // Every 45 s the period shortens by 0.5 s and the enemies grow stronger, in every level (run
        // at 20 frames a second to save time).
        for (int level = 0; level < 2; level++)
        {
            // Runs up to 55 s after level load whatever time has already passed, stepping 0.05 s.
            Engine.Run(55f - Time.timeSinceLevelLoad, 0.05f);
            // Both are read after each level load, so the second pass uses the next level's period
            // and factor.
            float period = LevelManager.Instance.CurrentLevel.spawningFrequency, factor = Spawner.genericLevelFactor;
            var health = kinds.ToDictionary(k => k.enemy.name + "(Clone)", k => k.health * factor);
            // The first spawn whose health beats the scaled base (0.01 guards rounding) is the
            // first one after the 45 s step.
            int step = spawns.FindIndex(s => s.health > health[s.name] + 0.01f);
            // The window allows the step at 45 s plus the wait until the next spawn.
            Assert.InRange(spawns[step].time, 44.9f, 50.1f);
            Assert.InRange(spawns[1].time - spawns[0].time, period - 0.1f, period + 0.1f);
            // After the step the gap is the period less 0.5 s, within 0.1 s; a 5 s period gives
            // 4.4 to 4.6 s.
            Assert.InRange(spawns[step + 1].time - spawns[step].time, period - 0.6f, period - 0.4f);
            Assert.All(spawns.Take(step), s => Assert.Equal(health[s.name], s.health, 3));
            // Stronger enemies have 1.2 times the scaled health and walk at 1.15 times the factor.
            Assert.Equal(health[spawns[step].name] * 1.2f, spawns[step].health, 3);
            Assert.Equal(1.15f * factor, spawns[step].speed, 4);
            // Level 1 of the world has its first kind only; level 2 unlocks the second.
            Assert.Subset(new HashSet<string>(health.Keys.Take(level + 1)), new HashSet<string>(spawns.Select(s => s.name)));
            spawns.Clear();
            // Only the first pass advances the level; the second pass ends the loop.
            if (level == 0) NextLevel();
        }

        // At most 10 are out at once.
        clear = false;
        // Object.Destroy takes effect at the end of the frame, so one frame runs before the
        // children are counted.
        foreach (Transform enemy in Enemies) Object.Destroy(enemy.gameObject);
        Engine.Frame(Program.FrameTime);
        while (Enemies.childCount < 10) Object.Instantiate(kinds[0].enemy, new Vector3(3.5f, 2f), Quaternion.identity, Enemies).SetActive(false);
        spawns.Clear();
        // 8.5 s is long enough for several spawn periods, yet nothing may spawn while 10 are out.
        Engine.Run(8.5f, 0.05f);
        Assert.Empty(spawns);
        Assert.Equal(10, Enemies.childCount);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WallsOpenForBarrelsAndForWallEnemiesThatFlyAtTheHero()
    {
        Play.ToMainMenu();
        // Periods are shortened before NewGame so barrels and wall enemies come within a few
        // seconds.
        Spawner.barrelSpawnPeriod = 2;
        Spawner.wallEnemySpawnPeriod = 3;
        var wallEnemies = new List<(EnemyControllerBase enemy, Vector3 at)>();
        Spawner.EnemySpawned += e => { if (e.wallEnemy) wallEnemies.Add((e, e.transform.position)); };
        var hero = Play.NewGame(PlayableCharacter.Knight);
        var walls = GameObject.FindWithTag(GameManager.DEMOLOTION_POINT_CONTAINER_TAG).transform;
        // For wall group kind, gives each point's child count; group 0 feeds wall enemies and
        // group 1 barrels, per the assertions below.
        Func<int, int[]> wallParts = kind => walls.GetChild(kind).Cast<Transform>().Select(p => p.childCount).ToArray();
        Assert.Equal(new[] { 1, 1 }, wallParts(0));
        Assert.Equal(new[] { 1, 1 }, wallParts(1));
        Assert.Equal(new[] { 0, 0 }, wallParts(2));

        // Barrels break through their walls and roll in, away from their side.
        Play.Until(() => GameObject.Find("BarrelContainer"), 3f);
        Assert.Equal(new[] { 0, 0 }, wallParts(1));
        var barrels = GameObject.Find("BarrelContainer").transform.Cast<Transform>().Select(b => b.GetChild(0).GetComponent<Rigidbody2D>()).ToList();
        // Barrels appear at the group 1 wall points, in the same order.
        Assert.Equal(walls.GetChild(1).Cast<Transform>().Select(p => p.position), barrels.Select(b => b.transform.position));
        // Sign(15 - x) is +1 left of x = 15 and -1 right of it, so the product is positive when a
        // barrel rolls inward; a barrel at x = 1 moving at 12 gives 12.
        Assert.All(barrels, b => Assert.InRange(b.velocity.x * Mathf.Sign(15f - b.transform.position.x), 10f, 19f));
        // One rolls into the hero and explodes.
        barrels[0].transform.position = hero.transform.position - 1.5f * Vector3.right;
        Play.Do("wait 0.3");
        Assert.False(barrels[0]);
        Assert.Equal(hero.CharacterProperties.HealthMax - 50f, hero.CharacterProperties.Health);

        // Wall enemies break out 2 units inside their walls and fly at the hero.
        Play.Until(() => wallEnemies.Count == 2, 2f);
        Assert.Equal(new[] { 0, 0 }, wallParts(0));
        // Each break-out spot is its wall point moved 2 units toward x = 15: a point at x = 0
        // gives x = 2, and one at x = 30 gives x = 28.
        Assert.Equal(walls.GetChild(0).Cast<Transform>().Select(p => p.position + 2f * Mathf.Sign(15f - p.position.x) * Vector3.right), wallEnemies.Select(w => w.at));
        Assert.All(wallEnemies, w => Assert.Same(hero.transform, w.enemy.targetTransform));
        // Wall enemies take the configured health as it is, without the level factor.
        Assert.All(wallEnemies, w => Assert.Equal(Spawner.wallEnemyInfo[0].health, w.enemy.enemyProperties.Health));
        Play.Do("wait 1");
        // After 1 s each must be at least 1 unit nearer the hero than where it broke out.
        Assert.All(wallEnemies, w => Assert.InRange(Vector2.Distance(w.enemy.transform.position, hero.transform.position), 0f, Vector2.Distance(w.at, hero.transform.position) - 1f));

        // Stopping kills the enemies quietly and explodes the barrels.
        Play.Until(() => GameObject.Find("BarrelContainer").transform.childCount > 0, 3f);
        // Snapshot taken before stopping, since the container's children are destroyed afterwards.
        var enemies = Enemies.Cast<Transform>().ToList();
        GameManager.Instance.StopAllSpawnings();
        Play.Do("wait 1.5");
        Assert.Equal(0, GameObject.Find("BarrelContainer").transform.childCount);
        Assert.All(enemies, e => Assert.False(e));
        // No kill, experience, coin or death effect may come from the quiet stop.
        Assert.Equal(0, GamePlayObserver.Instance.TotalKilledEnemyCount);
        Assert.Equal(0f, hero.PlayerExpInfo.Exp);
        Assert.Empty(Object.FindObjectsOfType<CoinController>());
        Assert.Empty(Object.FindObjectsOfType<TransferDeadParticleEffectController>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SurpriseBoxesAndTheReaperComeOnTheirTimers()
    {
        Play.ToMainMenu();
        // Short periods, and an interval of 0, make the reaper and boxes arrive within the 8 s
        // wait below.
        Spawner.bigReaperSpawnPeriod = 3;
        Spawner.surpriseBoxSpawnPeriod = 1;
        Spawner.surpriseBoxSpawnPeriodInterval = 0;
        BigReaperController spawned = null;
        Spawner.ReaperSpawned += r => spawned = r;
        var hero = Play.NewGame(PlayableCharacter.Knight);
        // Moves on to the second level, where the factor is 1.02.
        NextLevel();
        // Candidate spots taken from the platform tilemap; box and reaper positions must be among
        // them.
        var points = SpawnPointProvider.Instance.CollectSpawnPoints(GameObject.FindWithTag(GameManager.TILE_MAP_PLATFORM_TAG), 2);

        // The countdown is the period times the two stones not yet healed.
        var timer = new List<string>();
        // Reads the timer text each frame until the reaper spawns or 8 s pass.
        Play.Until(() => { timer.Add(GameObject.FindWithTag(GameManager.TIMER_TAG).GetComponent<TMPro.TextMeshProUGUI>().text); return spawned; }, 8f);
        // Distinct keeps first-seen order, so the countdown must run 6 down to 0 (period 3 times
        // two stones) and then clear.
        Assert.Equal(new[] { "6", "5", "4", "3", "2", "1", "0", "" }, timer.Distinct());
        Assert.DoesNotContain("Timer:", Program.Screen());

        // One surprise box at a time, on a spot with room above it.
        var boxes = GameObject.FindGameObjectsWithTag(GameManager.SURPRISE_BOX_TAG);
        // Only one box exists even though the box period is 1 s.
        Assert.Single(boxes);
        Assert.Contains((Vector2)boxes[0].transform.position, points);

        // The reaper rises from its shadow at such a spot, then follows the hero and reaps it.
        var reaper = GameObject.Find("Reaper");
        Assert.Same(spawned.gameObject, reaper);
        Assert.Same(Enemies, reaper.transform.parent);
        Assert.Contains((Vector2)reaper.transform.position, points);
        var info = LevelManager.Instance.CurrentWorld.reaperInfo;
        // Reaper health is not scaled, while damage and coin use the second level's 1.02; a coin
        // of 5 would give 5.1 and then 6.
        Assert.Equal(info.health, spawned.enemyProperties.Health);
        Assert.Equal(info.damage * 1.02f, spawned.enemyProperties.Damage, 4);
        Assert.Equal(Mathf.CeilToInt(info.coin * 1.02f), spawned.enemyProperties.Coin);
        var sprite = reaper.transform.GetChild(0).GetComponent<SpriteRenderer>();
        // At 1.9 s only the shadow shows; the sprite must turn on within the next 0.5 s.
        Play.Do("wait 1.9");
        Assert.False(sprite.enabled);
        Play.Until(() => sprite.enabled, 0.5f);
        Play.Until(() => hero.AnimatorBase.IsDead, 10f);
        // The hero dies with the reaper within 2 units of it.
        Assert.InRange(Vector2.Distance(reaper.transform.position, hero.transform.position), 0f, 2f);
        Assert.Single(GameObject.FindGameObjectsWithTag(GameManager.SURPRISE_BOX_TAG));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EnemiesWalkFlyHurtTheHeroAndCorruptTheStones()
    {
        var hero = ToLevelOffTheStone();
        var walker = Enemies.GetChild(0).GetComponent<GroundedEnemyController>();
        var platform = walker.GetComponent<EnemyPlatformController>();
        // A walker keeps walking at its speed: a unit in a second.
        float walked = 0f;
        // Sums the absolute x movement of each frame over 60 frames, so turning at an edge does
        // not cancel any distance.
        for (int frame = 0; frame < 60; frame++)
        {
            float x = walker.transform.position.x;
            Engine.Frame(Program.FrameTime);
            walked += Mathf.Abs(walker.transform.position.x - x);
        }
        // The walker's speed is handed to its platform mover unchanged.
        Assert.Equal(walker.currentWalkSpeed, platform.MoveSpeed);
        Assert.InRange(walked, 0.9f * walker.currentWalkSpeed, 1.1f * walker.currentWalkSpeed);

        // An enemy on the hero hurts it as long as they touch, once a second (the hero's immunity).
        float health = hero.CharacterProperties.Health;
        // Placed on the hero again before each wait, since it keeps walking; the second wait ends
        // 1.2 s after the first touch, past the hero's immunity.
        walker.transform.position = hero.transform.position;
        Play.Do("wait 0.5");
        Assert.Equal(health - walker.enemyProperties.Damage, hero.CharacterProperties.Health);
        walker.transform.position = hero.transform.position;
        Play.Do("wait 0.7");
        Assert.Equal(health - 2 * walker.enemyProperties.Damage, hero.CharacterProperties.Health);

        // A flyer makes for a light stone, corrupts it and is gone.
        var stone = Stone;
        float stoneHealth = stone.health;
        // Starts 3 units right of the stone and 1.6 up; damage is set to 7 so the stone's loss can
        // be checked.
        var flyer = Object.Instantiate(Spawner.worldInfos[0].enemyInfos[1].enemy, stone.transform.position + new Vector3(3f, 1.6f), Quaternion.identity).GetComponent<FlyingEnemyController>();
        flyer.enemyProperties.Damage = 7f;
        Play.Do("wait 0.5");
        Assert.Same(stone.transform, flyer.targetTransform);
        Assert.InRange(Vector2.Distance(flyer.transform.position, stone.transform.position), 0f, 3f);
        // The flyer destroys itself within 3 s of reaching the stone.
        Play.Until(() => !flyer, 3f);
        // The stone loses at least the flyer's 7.
        Assert.InRange(stone.health, 0f, stoneHealth - 7f);
        // The stone-damage clip must be the last one-shot played.
        Assert.Equal(SoundFxManager.Instance.audioClips.lightStoneGetDamage, SoundFxManager.Instance.audioSource.LastOneShot);

        // A flyer that lands on the floor by the left wall patrols away from the wall.
        var patroller = Object.Instantiate(Spawner.worldInfos[0].enemyInfos[1].enemy, new Vector3(2.2f, 2f), Quaternion.identity);
        Play.Do("wait 1.5");
        Assert.InRange(patroller.transform.position.x, 3f, 5f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HitsTakeHealthAndAKillPaysSoulsExperienceAndCoins()
    {
        var hero = ToLevelOffTheStone();
        var enemy = Enemies.GetChild(0).GetComponent<EnemyControllerBase>();
        // The hero last walked left, so an enemy 1.5 units to its left is in front of it when it
        // attacks.
        enemy.transform.position = hero.transform.position - 1.5f * Vector3.right;
        // 1000 health keeps the first hit from killing, so the loss equals the hero's damage.
        enemy.enemyProperties.Health = 1000f;
        Play.Do("press Attack", "wait 0.5");
        Assert.Equal(1000f - hero.CharacterProperties.Damage, enemy.enemyProperties.Health);

        enemy.transform.position = hero.transform.position - 1.5f * Vector3.right;
        enemy.enemyProperties.Health = 1f;
        enemy.enemyProperties.Coin = 17;
        // A chance of 1 makes the health pot drop certain.
        enemy.spawnHealthPotPossibility = 1f;
        float soul = enemy.enemyProperties.Soul;
        Play.Do("press Attack", "wait 0.5");
        var observer = GamePlayObserver.Instance;
        Assert.Equal(1, observer.TotalKilledEnemyCount);
        // The level's soul total is the soul rounded to an int; the hero's experience keeps the
        // exact float.
        Assert.Equal(Mathf.RoundToInt(soul), observer.CurrentLevelRankInfo.CurrentLevelTotalSoul);
        var victim = Assert.Single(observer.CurrentLevelRankInfo.VictimList);
        Assert.Equal(enemy.enemyProperties.Name, victim.victimName);
        Assert.Equal(1, victim.numberOfDeaths);
        Assert.Equal(soul, hero.PlayerExpInfo.Exp);
        // 17 coins: one of 10, one of 5 and two of 1.
        Assert.Equal(new[] { 1, 1, 5, 10 }, Object.FindObjectsOfType<CoinController>().Select(c => c.value).OrderBy(v => v));
        Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "HealthPot(Clone)");

        // Once the death effect ends the souls fly to the hero, who is near.
        Play.Do("wait 3");
        Assert.False(enemy);
        // Souls reach the hero within 0.1 of the enemy's soul value.
        Assert.InRange(hero.CharacterProperties.Soul, soul - 0.1f, soul);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Ice slows walkers and flyers for 1 s; fire burns them for 2 s, a third of the hit a second.</summary>
    [Fact]
    public void IceSlowsAndFireBurnsWalkersAndFlyersAlike()
    {
        Play.ToLevel(PlayableCharacter.Knight);
        var walker = Enemies.GetChild(0).GetComponent<GroundedEnemyController>();
        walker.transform.position = new Vector3(3.5f, 2f);
        var flyer = Object.Instantiate(Spawner.worldInfos[0].enemyInfos[1].enemy, new Vector3(3f, 14f), Quaternion.identity).GetComponent<FlyingEnemyController>();
        Play.Do("wait 0.1");
        var enemies = new EnemyControllerBase[] { walker, flyer };
        // Reads both speeds anew on each call, so slowed and restored values can be compared with
        // the first reading.
        Func<float[]> speeds = () => new[] { walker.GetComponent<EnemyPlatformController>().MoveSpeed, flyer.flySpeed };
        var speed = speeds();
        foreach (var enemy in enemies)
        {
            enemy.enemyProperties.Health = 1000f;
            // 1000 health keeps the enemies alive through four 30-point hits and the burns.
            enemy.ApplyDamage(new DamageInfo { amount = 30f, element = Element.Ice });
        }
        Play.Do("wait 0.5");
        Assert.Equal(speed.Select(s => 0.7f * s), speeds());
        // A second hit while slowed slows for a full second from then.
        foreach (var enemy in enemies) enemy.ApplyDamage(new DamageInfo { amount = 30f, element = Element.Ice });
        Play.Do("wait 0.6");
        Assert.Equal(speed.Select(s => 0.7f * s), speeds());
        Play.Do("wait 0.5");
        Assert.Equal(speed, speeds());

        // A second burn while burning lasts its full 2 s: 15 + 20 burnt.
        foreach (var enemy in enemies) enemy.ApplyDamage(new DamageInfo { amount = 30f, element = Element.Fire });
        // The first burn is cut short after 1.5 s (15) and the second runs a full 2 s (20); with
        // four direct hits that gives 1000 - 120 - 35 = 845.
        Play.Do("wait 1.5");
        foreach (var enemy in enemies) enemy.ApplyDamage(new DamageInfo { amount = 30f, element = Element.Fire });
        Play.Do("wait 2.5");
        Assert.All(enemies, e => Assert.Equal(1000f - 4 * 30f - 35f, e.enemyProperties.Health, 0));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EachHeroKeepsItsOwnKillsWeaponsAndCounts()
    {
        var hero = Play.ToLevel(PlayableCharacter.Knight);
        var observer = GamePlayObserver.Instance;
        var ghoul = new EnemyProperties { Name = "Ghoul", Soul = 10.4f };
        // The same Ghoul is recorded twice, once with the flag set to true, and a Bat once.
        observer.WriteDeadEnemyInfo(PlayableCharacter.Knight, false, ghoul);
        observer.WriteDeadEnemyInfo(PlayableCharacter.Knight, true, ghoul);
        observer.WriteDeadEnemyInfo(PlayableCharacter.Knight, false, new EnemyProperties { Name = "Bat", Soul = 5f });
        foreach (var (weapon, element) in new[] { (WeaponItemType.Axe, Element.Fire), (WeaponItemType.Axe, Element.Fire), (WeaponItemType.Axe, Element.Ice), (WeaponItemType.Spear, Element.None) })
            observer.WriteCollectibleWeaponInfo(hero, new CollectibleWeaponInfo { throwableWeapon = weapon, element = element });
        // Each counter is raised once for the knight.
        foreach (var increase in new Action<PlayerController>[] { observer.IncreaseDeathCount, observer.IncreaseKilledByMagicCount, observer.IncreasePeacePotCount, observer.IncreaseResurrectedCount, observer.IncreaseSpecialPowerUsageCount, observer.IncreaseEnemyKillCount, observer.IncreaseSavedLightStoneCount })
            increase(hero);

        // Reflection reaches the private per-hero stats list.
        var all = (List<PlayerStats>)typeof(GamePlayObserver).GetField("playerStatsList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(observer);
        var knight = all.Single(s => s.PlayableCharacter == PlayableCharacter.Knight);
        // 10.4 + 10.4 + 5 = 25.8 souls, unrounded per hero.
        Assert.Equal(25.8f, knight.CollectedSouls, 4);
        Assert.Equal(new[] { ("Ghoul", 2), ("Bat", 1) }, knight.VictimList.Select(v => (v.victimName, v.numberOfDeaths.Value)));
        // Weapons are grouped by type, and within each type by element, with a count per element.
        Assert.Equal(new[] { "Axe Fire 2", "Axe Ice 1", "Spear None 1" },
            knight.WeaponList.SelectMany(w => w.WeaponELementTypeList.Select(e => $"{w.weaponType} {e.element} {e.NumberOfCollected}")));
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 1 }, new[] { knight.DeathCount, knight.KilledByMagicCount, knight.PeacePotCount, knight.ResurrectedCount, knight.SpecialPowerUsageCount, knight.EnemyKillCount, knight.SavedLightStoneCount });
        // The other heroes' stats stay untouched: no lists and no kills.
        Assert.All(all.Where(s => s != knight), s => Assert.True(s.VictimList == null && s.WeaponList == null && s.EnemyKillCount == 0));

        // The totals and the level's tally: souls are rounded, kills counted by both ways.
        Assert.Equal(25, observer.CurrentLevelRankInfo.CurrentLevelTotalSoul);
        Assert.Equal(25, observer.TotalSoulCount);
        Assert.Equal(new[] { ("Ghoul", 2), ("Bat", 1) }, observer.CurrentLevelRankInfo.VictimList.Select(v => (v.victimName, v.numberOfDeaths)));
        // Four kills: the three recorded deaths plus the one IncreaseEnemyKillCount call.
        Assert.Equal(4, observer.TotalKilledEnemyCount);
        Assert.Equal(2, observer.TotalEnemyKilledUsingSpecialPowerCount);
        Assert.Equal(new[] { 1, 1, 1, 1, 1 }, new[] { observer.TotalPlayerDeathCount, observer.TotalCollectedPeacePotCount, observer.TotalPlayerResurrectedCount, observer.TotalSpecialPowerUsageCount, observer.TotalSavedLightStoneCount });
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ThornsAndThunderHurtTheHeroAndTheGiantDemonEndsTheRun()
    {
        var hero = Play.ToLevel(PlayableCharacter.Knight, world: 2);
        float max = hero.CharacterProperties.HealthMax;
        // The stone is about to be lost to its own corruption, which starts after 20 s.
        Stone.Health = 1f;
        // Creates the world's cloud from the background prefab when the scene has none.
        if (!CloudController.Instance)
            Object.Instantiate(LevelManager.Instance.CurrentWorld.backgroundManagerPrefab.GetComponent<BackgroundManagerControllerW3>().cloudPrefab, new Vector3(15f, 13f), Quaternion.identity);

        var spawn = hero.transform.position;
        // Standing on a single thorn costs 30 health within 0.1 s.
        hero.transform.position = GameObject.FindWithTag(GameManager.THORN_SINGLE_TAG).transform.position;
        Play.Do("wait 0.1");
        Assert.Equal(max - 30f, hero.CharacterProperties.Health);
        hero.transform.position = spawn;

        var bolt = ThunderBoltEffectController.Instance;
        Play.Until(() => bolt.GetComponent<SpriteRenderer>().enabled, 18f);
        // The bolt strikes at the hero's x, at height 2, and takes a quarter of the maximum
        // health.
        Assert.Equal(new Vector3(hero.transform.position.x, 2f), bolt.transform.position);
        Play.Do("wait 0.1");
        Assert.Equal(max - 30f - max / 4f, hero.CharacterProperties.Health);

        // The stone is lost: the demon's closest hand comes for the hero and takes it; the run ends.
        var demon = GiantDemonController.Instance;
        // Waits up to 21 s for the stone to be lost; the hero's input is then off and every enemy
        // plays dead.
        Play.Until(() => demon.IsFollowing, 21f);
        Assert.False(hero.GetComponent<PlayerInputController>().enabled);
        Assert.All(Enemies.Cast<Transform>(), e => Assert.True(e.GetComponent<EnemyControllerBase>().enemyAnimator.IsDead));
        Play.Until(() => !hero.gameObject.activeSelf, 10f);
        // Exactly one hand shows the closed sprite, and it holds 1.1 units above the hero.
        var hand = new[] { demon.leftHand, demon.rightHand }.Single(h => h.GetComponent<SpriteRenderer>().sprite == demon.handClosedSprite);
        Assert.Equal(hero.transform.position + 1.1f * Vector3.up, hand.transform.position);
        Assert.Equal(1f, demon.head.GetComponent<SpriteRenderer>().color.a);
        // After the game over screen a touch must lead back to the main menu within 5 s.
        Play.Until(() => Program.Screen().Contains("GAME OVER"), 3f);
        Play.Do("touch");
        Play.Until(() => Engine.ActiveSceneName == Level.MainMenu.ToString(), 5f);
        Assert.Empty(Engine.Exceptions);
    }
}
