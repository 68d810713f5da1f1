using System;
using System.Collections.Generic;
using System.Linq;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameBuilder
{
    /// <summary>The project's layers: the tile floor, the hero's body, its hurt box, its attacks, and the pickups.</summary>
    const int GroundLayer = 8, PlayerLayer = 9, HurtBoxLayer = 10, AttackLayer = 11, PickupLayer = 12;

    const string Power = "IsSpecialPowerActive";

    static readonly PlayableCharacter[] heroes = { PlayableCharacter.Knight, PlayableCharacter.Ranger, PlayableCharacter.Wizard, PlayableCharacter.Necromancer, PlayableCharacter.Warrior };

    /// <summary>The project's 2D layer matrix: pickups meet the hero's body only, not its hurt box or
    /// its attacks, so that each is picked up once.</summary>
    static void PhysicsSettings()
    {
        Physics2D.IgnoreLayerCollision(HurtBoxLayer, PickupLayer);
        Physics2D.IgnoreLayerCollision(AttackLayer, PickupLayer);
    }

    static PlayableCharacterPrefabInfo HeroPrefabs()
    {
        return new PlayableCharacterPrefabInfo
        {
            knightPrefab = Hero<KnightController, KnightPlatformController, KnightInputController>(PlayableCharacter.Knight, (c, p, i, hit, a) =>
            {
                c.inputController = i; c.platformController = p; p.mainController = c;
                c.swordWaveProjectilePrefab = ProjectilePrefab<SwordWaveProjectileController, BoxCollider2D>("SwordWave", "Effect");
                c.swordWaveProjectileOffset = new Vector2(1f, 0.75f);
                a.AddClip("Attack", 0.2f, "OnSwordAttack");
            }),
            rangerPrefab = Hero<RangerController, RangerPlatformController, RangerInputController>(PlayableCharacter.Ranger, (c, p, i, hit, a) =>
            {
                c.inputController = i; c.platformController = p; p.mainController = c;
                c.swordDamageCollider = hit;
                c.shurikenPrefab = ProjectilePrefab<NinjaShurikenController, CircleCollider2D>("Shuriken");
                c.shurikenOffset = new Vector2(0.5f, 0.75f);
                PowerClips(a, "OnSwordAttack", "OnNinjaDashAttack", "OnThrowShuriken");
            }),
            wizardPrefab = Hero<WizardController, WizardPlatformController, WizardInputController>(PlayableCharacter.Wizard, (c, p, i, hit, a) =>
            {
                c.inputController = i; c.platformController = p; p.mainController = c;
                c.staffDamageController = hit;
                c.elementalBallProjectilePrefab = ProjectilePrefab<WizardElementalBallController, BoxCollider2D>("ElementalBall", "Fire", "Ice");
                c.elementalBallOffset = new Vector2(0.5f, 0.75f);
                a.AddClip("Attack", 0.2f, "OnStaffAttack");
            }),
            necromancerPrefab = Hero<NecromancerController, NecromancerPlatformController, NecromancerInputController>(PlayableCharacter.Necromancer, (c, p, i, hit, a) =>
            {
                c.inputController = i; c.platformController = p; p.mainController = c;
                c.staffDamageController = hit;
                c.burningSkullPrefab = ProjectilePrefab<NecromancerBurningSkullController, BoxCollider2D>("BurningSkull");
                c.burningSkullOffset = new Vector2(0.5f, 0.75f);
                PowerClips(a, "OnStaffAttack", "OnUndeadAttack", "OnThrowBurningSkull");
            }),
            warriorPrefab = Hero<WarriorController, WarriorPlatformController, WarriorInputController>(PlayableCharacter.Warrior, (c, p, i, hit, a) =>
            {
                c.inputController = i; c.platformController = p; p.mainController = c;
                c.axeDamageController = hit;
                c.monsterProjectilePrefab = ProjectilePrefab<WarriorMonsterProjectileController, BoxCollider2D>("MonsterProjectile");
                c.monsterProjectileOffset = new Vector2(1.5f, 0.75f);
                PowerClips(a, "OnAxeAttack", "OnMonsterAttack", "OnMonsterSpit");
            }),
        };
    }

    /// <summary>The clips of a hero whose special power changes its attack and its throw.</summary>
    static void PowerClips(Animator animator, string attack, string powerAttack, string powerThrow)
    {
        animator.AddClip("Attack", 0.2f, attack, null, "!" + Power);
        animator.AddClip("Attack", 0.2f, powerAttack, null, Power);
        animator.AddClip("Throw", 0.2f, powerThrow, null, Power);
    }

    /// <summary>
    /// A hero: the root that persists, and under it the hero itself (its body standing on the
    /// ground at its pivot, controller, platform and input parts, and the animator whose clips send
    /// the events the scripts wait for), with its hurt box, melee hitbox, sprite, throw point,
    /// light shaft and effects. The setup wires what each hero holds of its own.
    /// </summary>
    static GameObject Hero<TController, TPlatform, TInput>(PlayableCharacter character, Action<TController, TPlatform, TInput, GenericDamageScript, Animator> setup)
        where TController : PlayerController where TPlatform : PlatformBehaviour where TInput : PlayerInputController
    {
        var root = Prefab(character.ToString());
        root.tag = GameManager.PLAYER_ROOT_TAG;
        var hero = Obj("Hero", root.transform);
        hero.tag = GameManager.PLAYER_TAG;
        hero.layer = PlayerLayer;
        // The gravity the hero jumps against: a jump rises about five tiles.
        hero.AddComponent<Rigidbody2D>().gravityScale = 6f;
        var body = hero.AddComponent<BoxCollider2D>();
        body.size = new Vector2(0.8f, 1.5f);
        body.offset = new Vector2(0f, 0.75f);
        var animator = hero.AddComponent<Animator>();
        // The controller comes first: hits find the hero through GetComponent<CustomMonoBehaviour>.
        var controller = hero.AddComponent<TController>();
        var platform = hero.AddComponent<TPlatform>();
        var input = hero.AddComponent<TInput>();
        hero.AddComponent<ClipCurves>();

        var hurtBox = Add<BoxCollider2D>("HurtBox", hero.transform);
        hurtBox.tag = GameManager.PLAYER_TAG;
        hurtBox.gameObject.layer = HurtBoxLayer;
        hurtBox.isTrigger = true;
        hurtBox.size = body.size;
        hurtBox.offset = body.offset;
        // The hitbox and the throw point turn with the sprite, which the platform part flips to face.
        var visuals = Add<SpriteRenderer>("Visuals", hero.transform);
        visuals.sprite = blankSprite;
        var hit = Add<GenericDamageScript>("MeleeWeapon", visuals.transform);
        hit.targetTag = GameManager.ENEMY_TAG;
        hit.gameObject.layer = AttackLayer;
        var hitBox = hit.gameObject.AddComponent<BoxCollider2D>();
        hitBox.isTrigger = true;
        hitBox.enabled = false;
        hitBox.size = new Vector2(1.5f, 1.5f);
        hitBox.offset = new Vector2(0.75f, 0.75f);

        animator.AddClip("Attack", 0.1f, "EnablePart", hitBox);
        animator.AddClip("Attack", 0.35f, "DisablePart", hitBox);
        animator.AddClip("CancelAttack", 0f, "DisablePart", hitBox);
        animator.AddClip("IsDead", 0f, "OnDeathAnimStarted");
        animator.AddClip("IsDead", 1f, "OnDeathAnimFinished");
        animator.AddClip("Salute", 1f, "OnSaluteAnimationFinished");
        setup(controller, platform, input, hit, animator);

        controller.playableCharacter = character;
        controller.specialPowerProperties = new SpecialPowerProperties { cost = 50f, duration = 10f, coolDown = 5f };
        controller.damageObject = hurtBox.gameObject;
        controller.meleeWeapon = hit.gameObject;
        controller.spriteRenderer = visuals;
        controller.throwableSpawnPoint = Obj("ThrowableSpawnPoint", visuals.transform).transform;
        controller.throwableSpawnPoint.localPosition = new Vector3(0.5f, 0.75f);
        controller.healthParticleEffectPrefab = TransferEffectPrefab("HealthTransferEffect");
        controller.soulParticleEffectPrefab = TransferEffectPrefab("SoulTransferEffect");
        controller.lightShaftController = LightShaft(hero.transform);
        Fill(controller, hero);
        platform.groundMask = new LayerMask { value = 1 << GroundLayer };
        platform.visuals = visuals.gameObject;
        return root;
    }

    /// <summary>The beam that rises on a level-up: its clips turn it on (then tell the script) and off.</summary>
    static LightShaftController LightShaft(Transform hero)
    {
        var shaft = Obj("LightShaft", hero);
        shaft.layer = AttackLayer;
        var beam = shaft.AddComponent<BoxCollider2D>();
        beam.isTrigger = true;
        beam.enabled = false;
        beam.size = new Vector2(3f, 16f);
        beam.offset = new Vector2(0f, 8f);
        var animator = shaft.AddComponent<Animator>();
        animator.AddClip("Start", 1f, "EnablePart", beam);
        animator.AddClip("Start", 1f, "OnTurnedOn");
        animator.AddClip("Stop", 0f, "DisablePart", beam);
        shaft.AddComponent<ClipCurves>();
        var controller = shaft.AddComponent<LightShaftController>();
        controller.damageInfo = new DamageInfo { amount = 5f };
        return controller;
    }

    /// <summary>The particles that flow from the hero into a light stone; the controller on child 0.</summary>
    static GameObject TransferEffectPrefab(string name)
    {
        var p = Prefab(name);
        Add<ParticleSystem>("Particles", p.transform).gameObject.AddComponent<TransferParticleEffectController>();
        return p;
    }

    /// <summary>A thrown thing: a kinematic body with a trigger, on the attack layer.</summary>
    static GameObject ThrownPrefab<TCollider>(string name) where TCollider : Collider2D
    {
        var p = Prefab(name);
        p.layer = AttackLayer;
        p.AddComponent<Rigidbody2D>().isKinematic = true;
        p.AddComponent<TCollider>().isTrigger = true;
        p.AddComponent<SpriteRenderer>().sprite = blankSprite;
        return p;
    }

    /// <summary>A pooled projectile: a thrown thing with its particles on the root or on the named children.</summary>
    static GameObject ProjectilePrefab<T, TCollider>(string name, params string[] particleChildren) where T : PlayerProjectileController where TCollider : Collider2D
    {
        var p = ThrownPrefab<TCollider>(name);
        var particles = particleChildren.Length == 0 ? new[] { Particles(p) } : particleChildren.Select(c => Particles(Obj(c, p.transform))).ToArray();
        var controller = p.AddComponent<T>();
        if (controller is SwordWaveProjectileController wave) wave.effect = particles[0];
        if (controller is WizardElementalBallController ball) { ball.fireParticles = particles[0]; ball.iceParticles = particles[1]; }
        Fill(controller, p);
        return p;
    }

    static ThrowableWeaponInfo WeaponPrefabs()
    {
        return new ThrowableWeaponInfo
        {
            swordPrefab = WeaponPrefab("Sword"),
            axePreafab = WeaponPrefab("Axe"),
            lancePrefab = WeaponPrefab("Lance"),
            sicklePrefab = WeaponPrefab("Sickle"),
            sirukenPrefab = WeaponPrefab("Shuriken"),
            sledgehammerPrefab = WeaponPrefab("Sledgehammer"),
            fireBombPrefab = WeaponPrefab("FireBomb"),
        };
    }

    static GameObject WeaponPrefab(string name)
    {
        var p = ThrownPrefab<BoxCollider2D>(name);
        p.AddComponent<ThrowableController>();
        return p;
    }

    static GameObject CoinPrefab(string name, int value)
    {
        var p = PickupPrefab(name, GameManager.COIN_TAG);
        p.AddComponent<CoinController>().value = value;
        return p;
    }

    /// <summary>A pickup that falls to the ground; the hero's body picks it up through its trigger.</summary>
    static GameObject PickupPrefab(string name, string tag)
    {
        var p = Prefab(name);
        p.tag = tag;
        p.layer = PickupLayer;
        p.AddComponent<Rigidbody2D>();
        p.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        var trigger = Add<BoxCollider2D>("PickUp", p.transform);
        trigger.tag = tag;
        trigger.gameObject.layer = PickupLayer;
        trigger.isTrigger = true;
        if (tag != GameManager.COIN_TAG) p.AddComponent<ConsumableController>();
        return p;
    }

    static PlayerPortrait[] HeroPortraits()
    {
        return heroes.Select(h => new PlayerPortrait { playableCharacter = h, portraitImage = blankSprite }).ToArray();
    }

    /// <summary>The hero's gauges (bars, level, coins, the three quick slots) and the level-up stats panel.</summary>
    static GameObject PlayerGaugesPanel(Transform parent)
    {
        var panel = Obj("PlayerGauges", parent, false);
        var gauges = panel.AddComponent<PlayerGaugesController>();
        var gauge = Obj("Gauge", panel.transform);
        gauges.healthImage = Bar("Health", gauge.transform);
        gauges.soulImage = Bar("Soul", gauge.transform);
        gauges.expImage = Bar("Exp", gauge.transform);
        gauges.portraitImage = Add<Image>("Portrait", gauge.transform);
        gauges.levelText = Add<TextMeshProUGUI>("Level", gauge.transform);
        gauges.coinText = Add<TextMeshProUGUI>("Coins", gauge.transform);
        gauges.gaugeSlotItemControllers = new List<GaugeInventorySlotItemController>();
        for (int i = 1; i <= 3; i++)
        {
            var button = Button("QuickSlot" + i, gauge.transform);
            var slot = Filled<GaugeInventorySlotItemController>(button.gameObject, s => s.playerGaugesContoller = gauges);
            button.ButtonDownEvent += slot.OnTouched;
            gauges.gaugeSlotItemControllers.Add(slot);
        }

        var stats = Obj("StatsPanel", panel.transform, false);
        gauges.statsPanelController = Filled<StatsPanelController>(stats, s =>
        {
            s.gauge = gauge;
            s.attributeControllerList = new List<PlayerAttributeButtonController>();
            foreach (PlayerCharacterAttributes.PlayerAttributeType type in Enum.GetValues(typeof(PlayerCharacterAttributes.PlayerAttributeType)))
            {
                var button = Button(type.ToString(), stats.transform);
                var attribute = Filled<PlayerAttributeButtonController>(button.gameObject, a => { a.attributeButton = button; a.attributeType = type; });
                button.ButtonDownEvent += attribute.OnAttributeSelected;
                s.attributeControllerList.Add(attribute);
            }
        });
        return panel;
    }

    static Image Bar(string name, Transform parent)
    {
        var bar = Add<Image>(name, parent);
        bar.type = Image.Type.Filled;
        return bar;
    }

    /// <summary>The on-screen action buttons, with each hero's icons.</summary>
    static GameObject TouchControllerPanel(Transform parent)
    {
        var panel = Obj("TouchController", parent, false);
        Filled<TouchItemStateController>(panel, t =>
        {
            t.specialPowerButton = Button("SpecialPower", panel.transform);
            t.attackButton = Button("Attack", panel.transform);
            t.throwButton = Button("Throw", panel.transform);
            t.healLightStoneButton = Button("HealLightStone", panel.transform);
            t.touchControllerImageList = heroes.Select(h => new TouchControllerImages { playableCharacter = h, specialPowerAttackSprite = Icon(h + "PowerAttack"), specialPowerThrowSprite = Icon(h + "PowerThrow") }).ToList();
            t.touchControllerImageList.ForEach(images => Fill(images, panel));
        });
        return panel;
    }
}

/// <summary>
/// The part of the heroes' clips that switches a collider on and off (a hitbox, the light shaft's
/// beam), sent by the Animator stand-in as events.
/// </summary>
public class ClipCurves : MonoBehaviour
{
    void EnablePart(Behaviour part) { part.enabled = true; }

    void DisablePart(Behaviour part) { part.enabled = false; }
}
