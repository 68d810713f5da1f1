/*
 * Builds the world map and the hero chooser UI. A world button records the chosen world and then
 * opens the hero chooser menu. That menu's switcher holds a ring with one selectable entry per
 * hero and feeds the hero info panel. The info panel holds the projectile prefabs used by the
 * special power previews, the start and new-character buttons, and one looping animated demo per
 * hero, driven by clip events spaced half a second apart. Particles gives the projectile prefabs
 * their short-lived particles.
 */
using System.Collections.Generic;
using System.Linq;
using CreativeSpore.SuperTilemapEditor;
using Rewired;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameBuilder
{
    static GameObject WorldMapPanel(Transform parent)
    {
        var panel = Obj("WorldMap", parent, false);
        for (int i = 0; i < worldNames.Length; i++)
        {
            // Copies the loop variable, because a for variable is one variable shared by every
            // iteration. A lambda capturing i would read its final value: with n worlds, every
            // button would select index n, one past the last world.
            int index = i;
            Button("World" + (i + 1), panel.transform, () =>
            {
                // The world index is stored before the menu changes, so the hero chooser opens
                // with the world already chosen.
                LevelManager.Instance.SelectedWorldIndex = index;
                MenuController.Instance.GotoHeroSingleplayerChooserMenu();
            }, worldNames[i]);
        }
        return panel;
    }

    /// <summary>The chooser: the hero name, the carousel (platform child 0, turning ring, five heroes), the hero info panel and the market button.</summary>
    static GameObject HeroChooserPanel(Transform parent)
    {
        var panel = Obj("HeroChooserMenu", parent, false);
        var menu = panel.AddComponent<HeroChooserMenuController>();
        var heroName = Add<TextMeshProUGUI>("HeroName", panel.transform);
        var switcher = Add<HeroSwitcherSystemController>("HeroSwitcher", panel.transform);
        // Builds HeroSwitcher > Platform > Heroes, the ring that holds every hero entry as a
        // child.
        var ring = Obj("Heroes", Obj("Platform", switcher.transform).transform);
        switcher.selectedHeroNameText = heroName;
        // One entry per hero in the order of the heroes array, Knight first and Warrior last.
        switcher.heroes = heroes.Select(h => SelectableHero(h, ring.transform)).ToArray();
        switcher.changes = new ShowedHeroChanges { useScale = true, scaleChangeAmout = 1f, useDark = true, darkChangeAmount = 0.5f, lockedCharacterColor = new Color(0.3f, 0.3f, 0.3f) };
        switcher.heroInfoPanel = HeroInfoPanel(panel.transform, switcher);
        Fill(switcher, switcher.gameObject);
        menu.switcherSystem = switcher;
        Button("MarketButton", panel.transform, menu.OnMarketTapped, "MARKET");
        return panel;
    }

    static SelectableHeroController SelectableHero(PlayableCharacter hero, Transform ring)
    {
        // The object and its heroName both take the enum member's name, for example Knight.
        var go = Obj(hero.ToString(), ring);
        go.AddComponent<SpriteRenderer>();
        var padlock = Add<SpriteRenderer>("Padlock", go.transform);
        return Filled<SelectableHeroController>(go, s =>
        {
            s.heroName = hero.ToString();
            s.playableCharacter = hero;
            s.padlockRenderer = padlock;
            s.originalPadlockColor = Color.white;
        });
    }

    /// <summary>
    /// Stats, level, the start and reset buttons, and a special power demo per hero. The pools'
    /// controller comes first on the object, so its pools exist before a demo takes one.
    /// </summary>
    static HeroInfoPanelController HeroInfoPanel(Transform parent, HeroSwitcherSystemController switcher)
    {
        var go = Obj("HeroInfoPanel", parent, false);
        Filled<SpecialPowerInfoPanelController>(go, p =>
        {
            // ProjectilePrefab puts particles on the named children when names are given, and on
            // the root otherwise. SwordWave takes its effect from child Effect, and ElementalBall
            // takes its fire and ice particles from children Fire and Ice, in that order.
            p.swordWavePrefab = ProjectilePrefab<SwordWaveProjectileController, BoxCollider2D>("SwordWave", "Effect");
            p.shurikenPrefab = ProjectilePrefab<NinjaShurikenController, CircleCollider2D>("Shuriken");
            p.burningSkullPrefab = ProjectilePrefab<NecromancerBurningSkullController, BoxCollider2D>("BurningSkull");
            p.elementalBallPrefab = ProjectilePrefab<WizardElementalBallController, BoxCollider2D>("ElementalBall", "Fire", "Ice");
            p.monsterProjectilePrefab = ProjectilePrefab<WarriorMonsterProjectileController, BoxCollider2D>("MonsterProjectile");
        });
        return Filled<HeroInfoPanelController>(go, h =>
        {
            h.heroSwitcherSystemController = switcher;
            h.newCharacterButton = Button("NewCharacterButton", go.transform, h.OnResetCharacterButtonDown, "NEW CHARACTER");
            // A Rewired touch button mapped to the UiOk action: a tap is a press of UiOk.
            var input = ReInput.players.GetPlayer(GameManager.PLAYER_TAG);
            // The player is looked up once, when this lambda runs, and each tap sends a press
            // followed at once by a release.
            h.startButton = Button("StartButton", go.transform, () => { input.Press("UiOk"); input.Release("UiOk"); }, "START");
            // Each item pairs a hero with its demo panel; Wizard passes Fire then Ice, so its demo
            // sends OnAttack twice per loop.
            h.playableCharacterSpecialPowerInfoPanelItemList = new List<PlayableCharacterSpecialPowerInfoPanelItem>
            {
                PowerDemo<KnightSpecialInfoPanelController>(go.transform, PlayableCharacter.Knight, "OnSecondaryAttack"),
                PowerDemo<RangerSpecialInfoPanelController>(go.transform, PlayableCharacter.Ranger, "OnSecondaryAttack"),
                PowerDemo<WizardSpecialInfoPanelController>(go.transform, PlayableCharacter.Wizard, "OnAttack", Element.Fire, Element.Ice),
                PowerDemo<NecromancerSpecialInfoPanelController>(go.transform, PlayableCharacter.Necromancer, "OnSecondaryAttack"),
                PowerDemo<WarriorSpecialInfoPanelController>(go.transform, PlayableCharacter.Warrior, "OnSecondaryAttack"),
            };
        });
    }

    /// <summary>A hero's demo panel: its animator loops a clip whose events fire the special power.</summary>
    static PlayableCharacterSpecialPowerInfoPanelItem PowerDemo<T>(Transform parent, PlayableCharacter hero, string message, params object[] arguments) where T : Component
    {
        var panel = Obj(hero + "Power", parent, false);
        var demo = Obj(hero + "Demo", panel.transform);
        var animator = demo.AddComponent<Animator>();
        // With no arguments there is still one event, carrying null; without this the loop below
        // would add no event and the demo would only retrigger.
        if (arguments.Length == 0) arguments = new object[] { null };
        // Events fall every half second: Wizard's Fire event at 0.5 s and its Ice event at 1.0 s,
        // and each other hero's single event at 0.5 s.
        for (int i = 0; i < arguments.Length; i++) animator.AddClip("Demo", 0.5f * (i + 1), message, arguments[i]);
        // At 1.5 s the clip sets its own trigger again, so it repeats; the call below starts the
        // first run.
        animator.AddClip("Demo", 1.5f, "SetTrigger", "Demo");
        animator.SetTrigger("Demo");
        // The demo controller goes on the animated object, the same object whose clip sends the
        // events.
        Filled<T>(demo);
        return new PlayableCharacterSpecialPowerInfoPanelItem { playableCharacter = hero, specialPowerInfoPanel = panel };
    }

    /// <summary>
    /// Gives the particles a 0.2 s lifetime; ProjectilePrefab calls this once for each particle
    /// holder.
    /// </summary>
    static ParticleSystem Particles(GameObject go)
    {
        var system = go.AddComponent<ParticleSystem>();
        var main = system.main;
        main.startLifetime = 0.2f;
        go.AddComponent<ParticleSystemRenderer>();
        return system;
    }
}
