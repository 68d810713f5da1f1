using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    static TutorialController Tutorial => TutorialController.Instance;
    static PlayerController Hero => GameManager.Instance.PlayerInfo.PlayerController;
    static GameObject[] Shown => Tutorial.transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf).ToArray();

    /// <summary>Runs the commands, then checks the message that the tutorial shows (null: none).</summary>
    static void Shows(string message, params string[] commands)
    {
        Play.Do(commands);
        Assert.Equal(message, Tutorial.tutorialText.transform.parent.gameObject.activeSelf ? Tutorial.tutorialText.text : null);
    }

    /// <summary>From the main menu: Start, the first world, the Knight; the first level starts.</summary>
    static void NewGame()
    {
        Play.Do("press UiOk", "tap World1", "wait 0.2", "press UiOk");
        Play.Until(() => GameManager.Instance.PlayerInfo?.PlayerController, 5f);
    }

    /// <summary>The first steps, from the start with a fresh save, up to the message about the free items.</summary>
    static void ToFreeItems()
    {
        Play.ToMainMenu();
        NewGame();
        Shows("Tap Jump Button.", "wait 2");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(new[] { InventoryItemType.Weapon, InventoryItemType.Weapon, InventoryItemType.Generic }, Hero.GaugeController.gaugeSlotItemControllers.Select(s => s.InventorySlot.InventoryItem.mainItemType));
        Assert.False(Hero.GaugeController.gaugeSlotItemControllers[2].GetComponent<Rewired.ComponentControls.TouchButton>().interactable);
        Assert.DoesNotContain(new[] { Tutorial.attackButton, Tutorial.throwButton, Tutorial.specialPowerButton, Tutorial.healLightStoneButton }, b => b.gameObject.activeSelf);
        Assert.Contains(Tutorial.pauseTouchRegionDisabler, Shown);
        Assert.Contains(Tutorial.moveButtonsDisablerPanel, Shown);

        // A second press in the air starts no second wait for the attack.
        Shows(null, "press Jump", "press Jump");
        Assert.Equal(1f, Time.timeScale);
        Shows("Tap Attack Button.", "wait 1");
        Assert.True(Tutorial.attackButton.gameObject.activeSelf);
        Shows("We have given some free items to you for Tutorial only.\n\nThose items will be removed after Tutorial ends.", "press Attack", "wait 1.2");
    }

    /// <summary>
    /// Kills enemies until the message shows: each that comes is brought before the hero, who turns to it
    /// and strikes. A level-up on the way hides the tutorial until an attribute is picked. Gives the most
    /// red arrows seen over the souls.
    /// </summary>
    static int KillUntil(string message)
    {
        int arrows = 0;
        Play.Until(() =>
        {
            var enemy = Object.FindObjectsOfType<EnemyControllerBase>().FirstOrDefault(e => !e.enemyAnimator.IsDead);
            if (Hero.GaugeController.statsPanelController.gameObject.activeSelf) PickAnAttribute();
            else if (enemy && Time.timeScale > 0)
            {
                enemy.transform.position = Hero.transform.position - 1.2f * Vector3.right;
                Play.Do("axis -1", "axis 0", "press Attack", "wait 0.6");
            }
            arrows = System.Math.Max(arrows, Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.name == "Arrow(Clone)" && r.color.Equals(Color.red)));
            return Tutorial.tutorialText.text == message && Tutorial.tutorialText.transform.parent.gameObject.activeSelf;
        }, 60f);
        return arrows;
    }

    static void PickAnAttribute()
    {
        Assert.False(Tutorial.pauseTouchRegionDisabler.activeSelf);
        Play.Do("tap Health", "wait 1.3");
        Assert.True(Tutorial.pauseTouchRegionDisabler.activeSelf);
    }

    [Fact]
    public void ANewGameWalksThroughTheStepsToTheEnd()
    {
        ToFreeItems();
        // Cheats keep the crystal from being reported corrupted while the enemies are hunted.
        Play.Do("tap Cheats");
        Shows("Tap Weapon Slot.", "tap OkButton", "wait 0.3");
        Assert.False(Tutorial.weaponSlotTouchRegionDisabler.activeSelf);
        // Each prompt closes on the action it asks for, and the next one shows.
        Shows(null, "tap QuickSlot1");
        Assert.Equal(WeaponItemType.Sword, Hero.currentThrowableWeapon.weaponType);
        Shows("Tap Throw Button.", "wait 0.2");
        Shows(null, "press Throw");
        Shows("Tap Item Slot.\n(Shield Orb)", "wait 1.2");
        Shows("Kill Enemies and Collect Souls.", "tap QuickSlot3", "wait 1.2");
        Assert.True(Hero.invulnerabilityController.IsInvulnerabilityActive);

        Play.Do("tap OkButton");
        Assert.True(KillUntil("Tap Special Power Button.") > 0);
        // A second press or release while a step's next prompt is pending does not run its chain again.
        Shows("Tap Primary Special Attack Button.", "press SpecialPower", "press SpecialPower", "wait 0.6");
        Shows("Tap Secondary Special Attack Button.", "press Attack", "wait 2.1");
        Shows("Kill Enemies and Collect Souls.", "press Throw", "wait 2.1");
        Play.Do("tap OkButton");
        Assert.Equal(0, KillUntil("Now.. Feed the Crystal."));

        Play.Do("hold HealLightStone", "wait 0.1", "release HealLightStone", "wait 1.2");
        // The level-up of the last kill comes after the message when its soul came first.
        if (Hero.IsLevelingUp) { PickAnAttribute(); Play.Do("press HealLightStone"); }
        Assert.Equal(2, Hero.PlayerExpInfo.Level);
        Shows("If you have no souls left, you can tap again to feed the Crytal with your health.", "hold HealLightStone", "release HealLightStone");
        Shows("When timer reachs zero, Reaper gets spawned! You must fill the Crystal before time runs out.", "tap OkButton", "wait 0.2");
        Shows("If one of the Crystals in the level gets totally corrupted, game will be over.", "tap OkButton", "wait 0.2");
        Shows("Congratulations... Now.. You are ready to fight! \n\nYou can turn on Tutorial again via Options menu.", "tap OkButton", "wait 0.2");
        Shows(null, "tap OkButton");
        Assert.Empty(Shown);
        Assert.True(GamePlayObserver.Instance.IsTutorialPlayed);
        Assert.All(Hero.GaugeController.gaugeSlotItemControllers, s => Assert.Null(s.InventorySlot.InventoryItem));
        Assert.Empty(Engine.Exceptions);

        Play.ToMainMenu(Play.SaveFolder);
        Assert.True(GamePlayObserver.Instance.IsTutorialPlayed);
    }

    [Fact]
    public void SkipEndsTheTutorialAsPlayed()
    {
        ToFreeItems();
        Play.Do("tap SkipButton", "wait 1");
        Assert.Empty(Shown);
        Assert.Equal(1f, Time.timeScale);
        Assert.All(Hero.GaugeController.gaugeSlotItemControllers, s => Assert.Null(s.InventorySlot.InventoryItem));

        Play.ToMainMenu(Play.SaveFolder);
        NewGame();
        Shows(null, "wait 2");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GameOverInTheMiddleClearsTheTutorialAndItStaysUnplayed()
    {
        ToFreeItems();
        Hero.ApplyDamage(new DamageInfo { amount = 1000f });
        Assert.Empty(Shown);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(GamePlayObserver.Instance.IsTutorialPlayed);
        Assert.All(Hero.GaugeController.gaugeSlotItemControllers, s => Assert.Null(s.InventorySlot.InventoryItem));
        Assert.True(Tutorial.attackButton.gameObject.activeSelf && Tutorial.healLightStoneButton.gameObject.activeSelf);

        Play.Do("wait 3.5", "touch");
        Play.Until(() => ScreenGaugesController.Instance.GaugesStatus == GaugesStatus.MainMenu && Engine.ActiveSceneName == "MainMenu", 5f);
        Play.Do("wait 1.5");
        NewGame();
        Shows("Tap Jump Button.", "wait 2");
        Assert.Empty(Engine.Exceptions);
    }
}
