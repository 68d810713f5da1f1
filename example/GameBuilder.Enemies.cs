using System.Linq;
using UnityEngine;

public static partial class GameBuilder
{
    /// <summary>Each world's walking kind (level 1 has it) and flying kind (level 2 adds it).</summary>
    static readonly string[,] worldEnemies =
    {
        { "Skeleton", "Bat" }, { "Ghoul", "Wisp" }, { "Zombie", "Gargoyle" }, { "Imp", "FireBat" }, { "Demon", "Wraith" },
    };

    /// <summary>The enemy lists of each world, the wall enemies that fly at the hero, the barrel and the surprise box.</summary>
    static void SetUpSpawning(EnemySpawnManager spawner)
    {
        var soul = SoulTransferEffectPrefab();
        spawner.worldInfos = worldNames.Select((name, i) => new WorldInfo
        {
            worldName = name,
            enemyInfos = new[] { Enemy(GroundedEnemyPrefab(worldEnemies[i, 0], soul), 0.6f, i), Enemy(FlyingEnemyPrefab(worldEnemies[i, 1], soul), 0.4f, i) },
        }).ToArray();
        spawner.wallEnemyInfo = new[] { Enemy(FlyingEnemyPrefab("WallBat", soul), 1f, 0) };
        spawner.barrelPrefab = BarrelPrefab();
        spawner.surpriseBoxPrefab = Prefab("SurpriseBox");
        spawner.surpriseBoxPrefab.tag = GameManager.SURPRISE_BOX_TAG;
        spawner.surpriseBoxPrefab.AddComponent<SpriteRenderer>().sprite = blankSprite;
    }

    static EnemyInfo Enemy(GameObject prefab, float probability, int strength)
    {
        return new EnemyInfo { enemy = prefab, spawnProbability = probability, locked = true, health = 100 + 50 * strength, soul = 10 + 5 * strength, damage = 10 + 5 * strength, coin = 3 + strength, probabilityCoefficient = 1f };
    }

    /// <summary>A walker: its body (a circle and a box) stands on the ground at its pivot and its platform part walks it.</summary>
    static GameObject GroundedEnemyPrefab(string name, GameObject soul)
    {
        var p = Prefab(name);
        p.AddComponent<Rigidbody2D>();
        var sprite = EnemyParts<GroundedEnemyController>(p, soul);
        p.AddComponent<CircleCollider2D>().offset = new Vector2(0f, 0.5f);
        p.AddComponent<BoxCollider2D>().offset = new Vector2(0f, 0.5f);
        var platform = p.AddComponent<EnemyPlatformController>();
        platform.groundMask = new LayerMask { value = 1 << GroundLayer };
        platform.visuals = sprite.gameObject;
        return p;
    }

    /// <summary>A flyer: a body that gravity leaves alone, moved by its script.</summary>
    static GameObject FlyingEnemyPrefab(string name, GameObject soul)
    {
        var p = Prefab(name);
        p.AddComponent<Rigidbody2D>().isKinematic = true;
        EnemyParts<FlyingEnemyController>(p, soul);
        p.AddComponent<BoxCollider2D>().offset = new Vector2(0f, 0.5f);
        return p;
    }

    /// <summary>
    /// What every enemy holds: the animator, the sprite (child 0), the hitbox that hurts the hero and
    /// takes its hits (child 1) and the effects. The controller comes before the other scripts: hits
    /// find it through GetComponent&lt;CustomMonoBehaviour&gt;.
    /// </summary>
    static SpriteRenderer EnemyParts<T>(GameObject p, GameObject soul) where T : EnemyControllerBase
    {
        p.AddComponent<Animator>();
        var sprite = Add<SpriteRenderer>("Sprite", p.transform);
        sprite.sprite = blankSprite;
        var hitBox = Add<BoxCollider2D>("HitBox", p.transform);
        hitBox.tag = GameManager.ENEMY_TAG;
        hitBox.isTrigger = true;
        hitBox.offset = new Vector2(0f, 0.5f);
        hitBox.gameObject.AddComponent<EnemyDamageController>();
        var enemy = p.AddComponent<T>();
        enemy.damageCollider = hitBox;
        enemy.obstacleMask = new LayerMask { value = 1 << GroundLayer };
        enemy.soulTransferEffectPrefab = soul;
        enemy.fireEffect = OneShotEffect("FireEffect", p.transform);
        enemy.iceEffect = OneShotEffect("IceEffect", p.transform);
        enemy.deathEffect = OneShotEffect("DeathEffect", p.transform);
        return sprite;
    }

    static ParticleSystem OneShotEffect(string name, Transform parent, float duration = 0.5f)
    {
        var effect = Add<ParticleSystem>(name, parent);
        var main = effect.main;
        main.playOnAwake = false;
        main.loop = false;
        main.duration = duration;
        main.startLifetime = duration;
        return effect;
    }

    /// <summary>The souls a dead enemy leaves: particles with the transfer script on child 0.</summary>
    static GameObject SoulTransferEffectPrefab()
    {
        var p = Prefab("SoulTransferEffect");
        Add<ParticleSystem>("Particles", p.transform).gameObject.AddComponent<TransferDeadParticleEffectController>();
        return p;
    }

    /// <summary>A barrel: the rolling part (child 0) falls, rolls and hits the hero through its body.</summary>
    static GameObject BarrelPrefab()
    {
        var p = Prefab("Barrel");
        var rolling = Obj("Rolling", p.transform);
        rolling.AddComponent<Rigidbody2D>();
        rolling.AddComponent<CircleCollider2D>().offset = new Vector2(0f, 0.5f);
        rolling.AddComponent<SpriteRenderer>().sprite = blankSprite;
        rolling.AddComponent<BarrelRollingController>();
        return p;
    }

    /// <summary>
    /// The reaper: a flying body, its sprite (child 0), the reach that starts an attack when the
    /// hero is in it (and takes the hero's hits), the scythe that its attack clip switches on for
    /// the swing, the shadow it comes out of and its effects. Its clips end the attack and the death.
    /// </summary>
    static GameObject ReaperPrefab()
    {
        var p = Prefab("Reaper");
        p.AddComponent<Rigidbody2D>().isKinematic = true;
        var body = p.AddComponent<BoxCollider2D>();
        body.size = new Vector2(1.5f, 2.5f);
        body.offset = new Vector2(0f, 1.25f);
        var animator = p.AddComponent<Animator>();
        p.AddComponent<ClipCurves>();
        Add<SpriteRenderer>("Sprite", p.transform).sprite = blankSprite;
        var reach = Add<BoxCollider2D>("Reach", p.transform);
        reach.tag = GameManager.ENEMY_TAG;
        reach.isTrigger = true;
        reach.size = new Vector2(4f, 2.5f);
        reach.offset = body.offset;
        reach.gameObject.AddComponent<BigReaperDamageCollider>();
        var scythe = Add<BoxCollider2D>("Scythe", p.transform);
        scythe.isTrigger = true;
        scythe.enabled = false;
        scythe.size = new Vector2(2.5f, 2.5f);
        scythe.offset = new Vector2(1.25f, 1.25f);
        scythe.gameObject.AddComponent<BigReaperDamageController>();
        animator.AddClip("Attack", 0.4f, "EnablePart", scythe);
        animator.AddClip("Attack", 0.6f, "DisablePart", scythe);
        animator.AddClip("Attack", 1f, "SchythAttackFinished");
        animator.AddClip("IsDead", 1f, "OnDeathAnimationFinish");
        var reaper = p.AddComponent<BigReaperController>();
        reaper.damageCollider = reach;
        reaper.scytheCollider = scythe.gameObject;
        reaper.followUpOffset = new Vector2(1.5f, 0f);
        reaper.shadowEffect = OneShotEffect("Shadow", p.transform, 2f);
        reaper.fireEffect = OneShotEffect("FireEffect", p.transform);
        reaper.iceEffect = OneShotEffect("IceEffect", p.transform);
        reaper.deathEffect = OneShotEffect("DeathEffect", p.transform);
        reaper.soulTransferEffectPrefab = SoulTransferEffectPrefab();
        return p;
    }

    /// <summary>What waits in every level: the giant demon (head and two hands, hidden) and the thunder bolt.</summary>
    static void BuildLevelHazards()
    {
        var demon = Obj("GiantDemon");
        Filled<GiantDemonController>(demon, d =>
        {
            d.head = DemonPart("Head", demon.transform, new Vector2(15f, 13f));
            d.leftHand = DemonPart("LeftHand", demon.transform, new Vector2(4f, 9f));
            d.rightHand = DemonPart("RightHand", demon.transform, new Vector2(26f, 9f));
            d.handOpenedSprite = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));
            d.handClosedSprite = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));
        });

        var bolt = Obj("ThunderBolt");
        bolt.AddComponent<SpriteRenderer>();
        var smoke = bolt.AddComponent<ParticleSystem>().main;
        smoke.playOnAwake = false;
        smoke.loop = false;
        var strike = bolt.AddComponent<CircleCollider2D>();
        strike.isTrigger = true;
        Filled<ThunderBoltEffectController>(bolt, t =>
        {
            t.thunderBoltSprites = new[] { blankSprite, blankSprite };
            t.groundLayer = new LayerMask { value = 1 << GroundLayer };
            t.glowInner = Add<SpriteRenderer>("GlowInner", bolt.transform);
            t.glowOuter = Add<SpriteRenderer>("GlowOuter", bolt.transform);
        });
    }

    static GameObject DemonPart(string name, Transform parent, Vector2 position)
    {
        var part = Add<SpriteRenderer>(name, parent);
        part.sprite = blankSprite;
        part.enabled = false;
        part.transform.position = position;
        return part.gameObject;
    }
}
