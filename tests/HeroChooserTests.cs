/*
 * Walks from the main menu through the world map to the hero chooser, then checks the carousel,
 * the info panel, the demo projectiles, and the exits to the market or back to the map. Input goes
 * through Play.Do's scripted steps. The Screen, Switcher and Info properties look the controllers
 * up again on every use, so no earlier lookup is kept. ToChooser is the common start, and its
 * optional callback runs at the main menu before Start is pressed; tests use it to write a hero
 * save that the chooser must then show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class HeroChooserTests
{
    static ScreenGaugesController Screen { get { return ScreenGaugesController.Instance; } }
    /// <summary>
    /// The switcher is reached through the chooser menu's HeroChooserMenuController, and the info
    /// panel hangs off the switcher.
    /// </summary>
    static HeroSwitcherSystemController Switcher { get { return Screen.heroChooserMenu.GetComponent<HeroChooserMenuController>().switcherSystem; } }
    static HeroInfoPanelController Info { get { return Switcher.heroInfoPanel; } }

    /// <summary>Main menu, Start, the first world: the chooser shows.</summary>
    static void ToChooser(Action beforeStart = null)
    {
        Play.ToMainMenu();
        beforeStart?.Invoke();
        // UiOk at the main menu opens the world map and tapping World1 opens the chooser. The
        // chooser then gets 0.2 s before the caller's first step.
        Play.Do("press UiOk", "tap World1", "wait 0.2");
    }

    static string[] Stats()
    {
        // The order is Level, Damage, Health, Magic, Speed. For example, a Ranger save with Level
        // 4, Damage 7, Health 6, Magic 2 and Speed 8 reads back as Level 4, 7, 6, 2, 8.
        return new[] { Info.selectedHeroLevelText.text, Info.damage.text, Info.health.text, Info.magic.text, Info.speed.text };
    }

    [Fact]
    public void StartOpensTheWorldMapAWorldOpensTheChooserAndCancelGoesBack()
    {
        Play.ToMainMenu();
        Play.Do("press UiOk");
        Assert.Equal(GaugesStatus.WorldMap, Screen.GaugesStatus);
        // Cancel on the world map returns to the main menu and does not request a quit.
        Play.Do("press UiCancel");
        Assert.Equal(GaugesStatus.MainMenu, Screen.GaugesStatus);
        Assert.False(Engine.QuitRequested);

        Play.Do("press UiOk", "tap World3");
        // World3 has the zero-based index 2.
        Assert.Equal(2, LevelManager.Instance.SelectedWorldIndex);
        Assert.Equal(GaugesStatus.HeroChooserMenu, Screen.GaugesStatus);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CarouselTurnsInRealTimeRefusesALockedHeroAndStartsTheReadyOne()
    {
        ToChooser();
        // Five heroes sit in a fixed order. Only the Knight's padlock is hidden, so it is the only
        // hero unlocked on a fresh start.
        Assert.Equal(new[] { PlayableCharacter.Knight, PlayableCharacter.Ranger, PlayableCharacter.Wizard, PlayableCharacter.Necromancer, PlayableCharacter.Warrior }, Switcher.heroes.Select(h => h.playableCharacter));
        Assert.Equal("Knight", Switcher.selectedHeroNameText.text);
        Assert.Equal(new[] { false, true, true, true, true }, Switcher.heroes.Select(h => h.padlockRenderer.gameObject.activeSelf));

        // The carousel still turns while time is stopped, so its turn runs on real time.
        Time.timeScale = 0f;
        // Left from the Knight wraps to the last hero. Five heroes sit 72° apart, so one step left
        // ends at −72°, which (angle + 360) % 360 turns into 288°. At 0.2 s the angle is still
        // between 289° and 359°, and by 0.6 s it has settled at 288° to one decimal place.
        Play.Do("press UiLeft", "wait 0.2");
        Assert.Equal("Warrior", Switcher.selectedHeroNameText.text);
        Assert.InRange((Switcher.HeroSwitcherAngle + 360f) % 360f, 289f, 359f);
        Play.Do("wait 0.4");
        Assert.Equal(288f, (Switcher.HeroSwitcherAngle + 360f) % 360f, 1);
        // OK on the locked Warrior does not select it.
        Play.Do("press UiOk", "wait 0.1");
        Assert.False(Switcher.SelectedHeroInfo.Selected);

        Time.timeScale = 1f;
        // At normal speed, Right goes back to the Knight and OK selects it. A level-one Knight
        // with no save starts without a HeroSaveDataInfo.
        Play.Do("press UiRight", "wait 0.6", "press UiOk");
        Assert.True(Switcher.heroes[0].Selected);
        Assert.Equal(PlayableCharacter.Knight, GameManager.Instance.PlayerInfo.PlayableCharacter);
        Assert.Null(GameManager.Instance.PlayerInfo.HeroSaveDataInfo);
        Assert.Empty(Engine.Exceptions);
        // Behind the fade NewGame runs (its first step makes the run's randomizer); the level is not tested here.
        Play.Until(() => Screen.GaugesStatus == GaugesStatus.InGame, 1.5f);
        Assert.NotNull(LevelManager.Instance.Random);
    }

    [Fact]
    public void InfoPanelShowsTheSaveAndResetsAHeroAfterAsking()
    {
        ToChooser(() => SaveManager.SaveCharacter(new HeroSaveDataInfo(PlayableCharacter.Ranger) { IsLocked = false, Level = 4, Damage = 7, Health = 6, Magic = 2, Speed = 8 }));
        // The Knight has no save and shows the defaults Level 1, 5, 5, 1, 2, and the reset button
        // stays hidden at level one.
        Assert.Equal(new[] { "Level 1", "5", "5", "1", "2" }, Stats());
        Assert.False(Info.newCharacterButton.visible);
        Assert.False(Switcher.heroes[1].padlockRenderer.gameObject.activeSelf);

        Play.Do("press UiRight", "wait 0.6");
        Assert.Equal(new[] { "Level 4", "7", "6", "2", "8" }, Stats());
        Assert.True(Info.newCharacterButton.visible);
        // NewCharacterButton asks first and PositiveButton confirms. The Ranger then shows its
        // level-one values 3, 3, 1, 6 and is saved at level 1, still unlocked.
        Play.Do("tap NewCharacterButton", "tap PositiveButton");
        Assert.Equal(new[] { "Level 1", "3", "3", "1", "6" }, Stats());
        Assert.False(Info.newCharacterButton.visible);
        var saved = new List<HeroSaveDataInfo>();
        SaveManager.LoadCharacters(new[] { PlayableCharacter.Ranger }, saved);
        Assert.Equal((1, false), (saved[0].Level, saved[0].IsLocked));

        // One more step right lands on the locked Wizard, whose Start button is disabled, so no
        // run starts. Going back to the unlocked Ranger lets Start begin a run with it.
        Play.Do("press UiRight", "wait 0.6", "tap StartButton", "wait 0.1");
        Assert.False(Info.startButton.interactable);
        Assert.Null(GameManager.Instance.PlayerInfo);
        Play.Do("press UiLeft", "wait 0.6", "tap StartButton", "wait 0.1");
        Assert.Equal(PlayableCharacter.Ranger, GameManager.Instance.PlayerInfo.PlayableCharacter);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EachHerosPanelPlaysItsSpecialPowerDemo()
    {
        ToChooser();
        var projectiles = new[] { typeof(SwordWaveProjectileController), typeof(NinjaShurikenController), typeof(WizardElementalBallController), typeof(NecromancerBurningSkullController), typeof(WarriorMonsterProjectileController) };
        for (int i = 0; i < 5; i++)
        {
            var hero = Switcher.heroes[i].playableCharacter;
            Assert.Equal(new[] { hero }, Info.playableCharacterSpecialPowerInfoPanelItemList.Where(x => x.specialPowerInfoPanel.activeSelf).Select(x => x.playableCharacter));
            // The lambda reads i while Play.Until runs inside this loop iteration, so it checks
            // the current hero. The projectile must be of that hero's type, owned by an object
            // named after the hero plus Demo, and moving right.
            Play.Until(() => UnityEngine.Object.FindObjectsOfType<PlayerProjectileController>().Any(p => p.GetType() == projectiles[i] && p.Owner.name == hero + "Demo" && p.GetComponent<Rigidbody2D>().velocity.x > 0), 2f);
            Play.Do("press UiRight", "wait 0.6");
        }
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void MarketOpensFromTheChooserAndBackReturnsToIt()
    {
        ToChooser();
        Play.Do("tap MarketButton");
        Assert.Equal(GaugesStatus.Market, Screen.GaugesStatus);
        Assert.True(Screen.market.activeSelf);
        // The market's content (and its Back button) is the market's own; Back is what it calls.
        Screen.Back();
        Assert.Equal(GaugesStatus.HeroChooserMenu, Screen.GaugesStatus);
        Assert.True(Screen.heroChooserMenu.activeSelf);
    }

    [Fact]
    public void AHeroAboveLevelOneStartsWithItsSave()
    {
        // A level 3 Knight save is carried into the run as PlayerInfo's HeroSaveDataInfo; in the
        // carousel test the level-one Knight has none.
        ToChooser(() => SaveManager.SaveCharacter(new HeroSaveDataInfo(PlayableCharacter.Knight) { IsLocked = false, Level = 3, Damage = 6, Health = 5, Magic = 1, Speed = 2 }));
        Play.Do("press UiOk");
        Assert.Equal(3, GameManager.Instance.PlayerInfo.HeroSaveDataInfo.Level);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CancelOnAReadyHeroGoesBackWithoutStarting()
    {
        ToChooser();
        // Holding OK readies the hero without starting it. Cancel then backs out to the world map,
        // and 1.5 s later still no run has begun.
        Play.Do("hold UiOk");
        Assert.True(Switcher.PlayerReady);
        Play.Do("press UiCancel", "release UiOk", "wait 1.5");
        Assert.Equal(GaugesStatus.WorldMap, Screen.GaugesStatus);
        Assert.Null(GameManager.Instance.PlayerInfo);
        // Back in, the carousel again ignores its first frame's keys.
        Play.Do("tap World1", "press UiOk");
        Assert.False(Switcher.PlayerReady);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DemoProjectilesGoBackToThePoolsThatComeBackWithThePanel()
    {
        ToChooser();
        Func<SwordWaveProjectileController> wave = () => UnityEngine.Object.FindObjectsOfType<SwordWaveProjectileController>().FirstOrDefault();
        // The first sword wave goes inactive within 3 s rather than being destroyed.
        Play.Until(() => wave() != null, 2f);
        var first = wave().gameObject;
        Play.Until(() => !first.activeSelf, 3f);

        // Leaving the chooser destroys that wave, which a destroyed Unity object shows by testing
        // false. When the chooser opens again, the new wave's pool sits directly under the info
        // panel.
        Play.Do("press UiCancel", "tap World1");
        Assert.False(first);
        Play.Until(() => wave() != null, 2f);
        var pool = wave().transform.parent;
        Assert.True(pool && pool.parent == Info.transform);
        Assert.Empty(Engine.Exceptions);
    }
}
