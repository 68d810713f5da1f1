/*
 * Plays out the ends of levels and worlds: light stones that decay and get healed, and the clear
 * once every stone shines. It also covers the score panel, the unlock after a world, the ending
 * novel and credits, the hero's death, and leaving to the main menu. Some tests shorten stone
 * decay by setting selfCorruptDelay on the prefab before the run creates the stones. Others jump
 * to the clear with the SkipLevel or SkipWorld taps. Kill writes enemy deaths into
 * GamePlayObserver for the score panel to count, and two tests boot again from the save folder to
 * read back what was written.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelEndTests
{
    /// <summary>
    /// The first stone of the current level.
    /// </summary>
    static LightStoneController Stone => LightStoneContainerController.Instance.lightStoneControllerList[0];
    static ScorePanelController Score => ScreenGaugesController.Instance.ScorePanelController;
    static bool Faded => FadeScreenEffectController.Instance.GetComponentInChildren<Image>(true).gameObject.activeSelf;
    /// <summary>
    /// Both the loaded scene and the gauges must report the main menu.
    /// </summary>
    static bool AtMainMenu => Engine.ActiveSceneName == Level.MainMenu.ToString() && ScreenGaugesController.Instance.GaugesStatus == GaugesStatus.MainMenu;

    /// <summary>
    /// The score texts of the victim cells, in layout order.
    /// </summary>
    static string[] Cells() => Score.victimLayout.GetComponentsInChildren<VictimInfoCellController>().Select(c => c.scoreText.text).ToArray();

    static void Kill(params string[] enemies)
    {
        // Each name records one death worth 10 soul, credited to the Knight.
        foreach (var name in enemies)
            GamePlayObserver.Instance.WriteDeadEnemyInfo(PlayableCharacter.Knight, false, new EnemyProperties { Name = name, Soul = 10 });
    }

    static HeroSaveDataInfo Saved(PlayableCharacter hero)
    {
        var heroes = new List<HeroSaveDataInfo>();
        SaveManager.LoadCharacters(new[] { hero }, heroes);
        return heroes[0];
    }

    [Fact]
    public void AStoneDecaysAndTheHeroHealsItFromSoulThenFromHealthTillItShines()
    {
        Play.ToMainMenu();
        // Set on the prefab before NewGame so the run's stones use the shorter delay.
        LevelManager.Instance.lightStonePrefab.GetComponent<LightStoneController>().selfCorruptDelay = 2;
        var hero = Play.NewGame(PlayableCharacter.Knight);
        GameManager.Instance.StopAllSpawnings();
        var stone = Stone;
        // The stone starts at 250 and loses a little over 2 s. Once set low to 102, it smokes
        // within 2.5 s.
        Assert.Equal(250f, stone.health);
        Engine.Run(2f, Program.FrameTime);
        Assert.InRange(stone.health, 240f, 249f);
        Assert.False(stone.smokeEffect.isPlaying);
        stone.Health = 102;
        Engine.Run(2.5f, Program.FrameTime);
        Assert.True(stone.smokeEffect.isPlaying);

        hero.CharacterProperties.Soul = 100;
        var health = Mathf.RoundToInt(stone.health);
        // Healing draws soul first, at about 100 a second. After 0.5 s about 50 soul has moved
        // into the stone, and after 2 s all 100 has, while health stays at 350.
        Play.Do("hold HealLightStone", "wait 0.5");
        Assert.InRange(stone.health - health, 45f, 55f);
        Assert.InRange(hero.CharacterProperties.Soul, 45f, 55f);
        Play.Do("wait 1.5");
        Assert.Equal((health + 100, 0f, 350f), (Mathf.RoundToInt(stone.health), hero.CharacterProperties.Soul, hero.CharacterProperties.Health));
        // A fresh hold then draws on health one for one: 175 health becomes 175 more stone, 275
        // over the start, and some exp is earned.
        Play.Do("release HealLightStone", "hold HealLightStone", "wait 2");
        Assert.Equal((health + 275, 175f), (Mathf.RoundToInt(stone.health), hero.CharacterProperties.Health));
        Assert.False(stone.smokeEffect.isPlaying);
        Assert.InRange(hero.PlayerExpInfo.Exp, 27.5f, 28f);

        // With soul again, the stone reaches its 500 cap and shines, and after that it no longer
        // decays.
        hero.CharacterProperties.Soul = 150;
        Play.Do("wait 1.5");
        Assert.Equal(500f, stone.health);
        Assert.True(stone.IsFullyHealed);
        Assert.True(stone.lightEffect.isPlaying);
        Play.Do("wait 2.5");
        Assert.Equal(500f, stone.health);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheLevelClearsOnlyWhenEveryStoneIsHealedAndAHealedStoneNoLongerDecays()
    {
        Play.ToMainMenu();
        LevelManager.Instance.lightStonePrefab.GetComponent<LightStoneController>().selfCorruptDelay = 1;
        var hero = Play.NewGame(PlayableCharacter.Knight);
        // Moves on to level 2, whose scene has two stones.
        LevelManager.Instance.GotoNextLevel();
        GameManager.Instance.LoadScene(Level.LevelTemplate);
        Engine.Run(0.1f, Program.FrameTime);
        GameManager.Instance.StopAllSpawnings();
        var stones = LightStoneContainerController.Instance.lightStoneControllerList;
        Assert.Equal(2, stones.Count);
        var health = stones[1].health;
        // A healed stone stays full while the other keeps decaying. No stone counts as saved until
        // the last one is healed; then both count at once and the hero loses input.
        stones[0].Heal(stones[0].healthMax);
        Play.Do("wait 2");
        Assert.Equal((stones[0].healthMax, true), (stones[0].health, stones[1].health < health));
        Assert.Equal((0, true), (GamePlayObserver.Instance.TotalSavedLightStoneCount, hero.GetComponent<PlayerInputController>().enabled));
        stones[1].Heal(stones[1].healthMax);
        Assert.Equal((2, false), (GamePlayObserver.Instance.TotalSavedLightStoneCount, hero.GetComponent<PlayerInputController>().enabled));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HealingEveryStoneClearsTheLevelWhichGoesOnAfterTheSaluteAndTheLevelUp()
    {
        var hero = Play.ToLevel(PlayableCharacter.Knight);
        var enemies = GameObject.Find("EnemyContainer").transform;
        // SkipLevel clears the level: input is turned off and one stone counts as saved.
        Play.Do("tap SkipLevel");
        Assert.False(hero.GetComponent<PlayerInputController>().enabled);
        hero.ApplyDamage(new DamageInfo { amount = 50 });
        Assert.Equal(350f, hero.CharacterProperties.Health);
        Assert.Equal(1, GamePlayObserver.Instance.TotalSavedLightStoneCount);

        // A level-up that the salute's 3 s run into holds the level till an attribute is picked.
        Play.Do("wait 2.5");
        hero.PlayerExpInfo.AddExp(hero.PlayerExpInfo.RequiredExp);
        Play.Do("wait 2");
        // Until Health is picked the level is not finished, although every enemy is dead. The pick
        // finishes it, fades the screen and brings up the score panel; the world is not yet
        // complete.
        Assert.False(hero.IsLevelFinished);
        Assert.All(enemies.GetComponentsInChildren<Animator>(), enemy => Assert.True(enemy.GetBool("IsDead")));
        Play.Do("tap Health", "wait 1.5");
        Assert.True(hero.IsLevelFinished);
        Assert.True(Faded);
        Play.Until(() => ScreenGaugesController.Instance.scorePanel.activeSelf, 2f);
        Assert.False(GamePlayObserver.Instance.IsWorld1Complete);
        Assert.Empty(Engine.Exceptions);

        // Booting again from the save folder shows that the saved stone count was written.
        Play.Boot(Play.SaveFolder);
        Engine.Run(0.2f, Program.FrameTime);
        Assert.Equal(1, GamePlayObserver.Instance.TotalSavedLightStoneCount);
    }

    [Fact]
    public void TheScorePanelCountsTheLevelOffersCoinsAndTheMarketAndContinuesToTheNextLevel()
    {
        var hero = Play.ToLevel(PlayableCharacter.Knight);
        // Skeleton, Ghoul, Skeleton gives two names counted 2 and 1, with 30 soul in all.
        Kill("Skeleton", "Ghoul", "Skeleton");
        CurrencyManager.Instance.AddCoin(12);
        Play.Do("tap SkipLevel");
        // The panel counts up in turn: the cells, then souls from 0 to 30, then coins from 0 to
        // 12. Only after that is Continue enabled.
        Play.Until(() => Cells().Length == 1 && Cells()[0] == "1", 10f);
        Play.Until(() => Score.collectedSoulsText.enabled, 5f);
        Assert.Equal(new[] { "2", "1" }, Cells());
        Assert.Equal(("0", false), (Score.collectedSoulsText.text, Score.collectedCoinsText.enabled));
        Play.Until(() => Score.collectedCoinsText.enabled, 3f);
        Assert.Equal(("30", "0"), (Score.collectedSoulsText.text, Score.collectedCoinsText.text));
        Play.Until(() => Score.continueButton.interactable, 5f);
        Assert.Equal(("LEVEL 1 COMPLETED!", "12"), (Score.ribbonTitleText.text, Score.collectedCoinsText.text));
        Assert.False(Score.characterUnlockedTextContainer.activeSelf);

        // EarnCoins awards the level's 12 coins once more. After the prompt closes, the coins go
        // from 12 to 24 in the panel, the gauge and the total, and the button is disabled.
        Play.Do("tap EarnCoins");
        Assert.Equal("Congratulations!\nYou have earned 12 coins!", PromptDialogController.Instance.message.text);
        Play.Do("tap InformationButton");
        Assert.Equal(("24", "24", 24), (Score.collectedCoinsText.text, hero.GaugeController.coinText.text, CurrencyManager.Instance.Coins));
        Assert.False(Score.earnCoinsButton.interactable);

        // The market opens from the panel, and Back returns to the panel unchanged.
        Play.Do("tap ScoreMarket");
        Assert.True(MarketController.Instance.gameObject.activeInHierarchy);
        Play.Do("tap Back");
        Assert.True(Score.gameObject.activeSelf && Score.continueButton.interactable);
        Assert.Equal(new[] { "2", "1" }, Cells());

        // Continue loads the world's second level, index 1, with the level's coin count reset.
        Play.Do("tap Continue");
        Play.Until(() => ScreenGaugesController.Instance.GaugesStatus == GaugesStatus.InGame && LightStoneContainerController.Instance.lightStoneControllerList.Count == 2, 5f);
        Assert.Equal((1, 0), (LevelManager.Instance.LevelIndexInTheWorld, CurrencyManager.Instance.CoinsCollectedInLevel));
        Assert.Contains("Level 2", Program.Screen());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AClearedWorldIsNamedUnlocksTheNextWorldsHeroAndContinueOpensTheWorldMapForANewRun()
    {
        var hero = Play.ToLevel(PlayableCharacter.Knight);
        Kill("Skeleton");
        CurrencyManager.Instance.AddCoin(5);
        // SkipWorld clears the whole world, and after a touch and 0.1 s the counts are final. The
        // panel names the world and unlocks the next world's hero, the Ranger, in its save.
        Play.Do("tap SkipWorld");
        Play.Until(() => Cells().Length == 1 && Cells()[0] != null, 10f);
        Play.Do("touch", "wait 0.1");
        Assert.Equal(new[] { "1" }, Cells());
        Assert.Equal(("10", "5"), (Score.collectedSoulsText.text, Score.collectedCoinsText.text));
        Assert.Equal(("WORLD 1 COMPLETED!", "Ranger"), (Score.ribbonTitleText.text, Score.unlockedCharacterNameText.text));
        Assert.True(Score.characterUnlockedTextContainer.activeSelf);
        Assert.True(GamePlayObserver.Instance.IsWorld1Complete);
        Assert.False(Saved(PlayableCharacter.Ranger).IsLocked);

        Play.Until(() => Score.continueButton.interactable, 3f);
        // Continue after a world goes to the world map without the fade, with the old hero
        // destroyed. World2 then starts a new run with exactly one hero, in world index 1.
        Play.Do("tap Continue", "wait 1.1");
        Assert.True(ScreenGaugesController.Instance.worldMap.activeSelf);
        Assert.False(Faded);
        Assert.False(hero);
        Play.Do("tap World2", "wait 0.2", "press UiOk", "wait 0.5", "press UiOk", "wait 3");
        Assert.Equal((1, 1), (UnityEngine.Object.FindObjectsOfType<PlayerController>().Length, LevelManager.Instance.WorldIndex));
        Assert.True(GameManager.Instance.PlayerInfo.PlayerController);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AfterTheLastWorldTheHeroIsSavedAndTheNovelAndCreditsPlayPausedTillSkippedToTheMenu()
    {
        // Clearing this world sets IsWorld5Complete, and the damage upgrade shows in the save as
        // 6. The novel pauses the game, so the waits below pass in real time.
        var hero = Play.ToLevel(PlayableCharacter.Knight, world: 4);
        hero.CharacterAttributes.UpgradeAttribute(PlayerCharacterAttributes.PlayerAttributeType.Damage);
        var end = EndGameController.Instance;
        var frames = end.transform.GetChild(0).GetComponentsInChildren<Image>(true);
        var credits = end.creditsText.transform;
        Assert.All(frames, f => Assert.False(f.gameObject.activeSelf));
        Play.Do("tap SkipWorld");
        Play.Until(() => end.skipButton.gameObject.activeSelf, 6f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(6, Saved(PlayableCharacter.Knight).Damage);
        Assert.True(GamePlayObserver.Instance.FirstCompleteSingleMode && GamePlayObserver.Instance.IsWorld5Complete);

        // Frame 0 fades in first and is about half visible at 0.5 s. By 4.5 s frame 1 has joined
        // it, and by 5.5 s frame 0 is gone and frame 1 is fully shown.
        Play.Do("wait 0.5");
        Assert.Equal((true, false), (frames[0].gameObject.activeSelf, frames[1].gameObject.activeSelf));
        Assert.InRange(frames[0].color.a, 0.4f, 0.6f);
        Play.Do("wait 4");
        Assert.Equal((true, true), (frames[0].gameObject.activeSelf, frames[1].gameObject.activeSelf));
        Play.Do("wait 1");
        Assert.Equal((false, true, 1f), (frames[0].gameObject.activeSelf, frames[1].gameObject.activeSelf, frames[1].color.a));

        // Skip takes effect once the frame on show has had its time.
        Play.Do("tap Skip");
        Play.Until(() => credits.gameObject.activeInHierarchy, 3f);
        Assert.All(frames, f => Assert.False(f.gameObject.activeSelf));
        // The credits rise while the game stays paused. Skip ends them and returns to the main
        // menu at normal speed, with the credits back at their start height.
        var start = credits.position.y;
        Play.Do("wait 3");
        Assert.True(credits.position.y > start);
        Assert.Equal(0f, Time.timeScale);
        Play.Do("tap Skip");
        Play.Until(() => AtMainMenu, 3f);
        Assert.Equal((1f, false, start), (Time.timeScale, credits.gameObject.activeInHierarchy, credits.position.y));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheHerosDeathEndsTheGameWithTheTextThenATouchShowsTheAdAndGoesToTheMenu()
    {
        var hero = Play.ToLevel(PlayableCharacter.Knight);
        bool gameOverAction = false, adShown = false;
        // The two hooks record that game over and the ad were reached. The 1000-damage hit then
        // kills the Knight.
        GameManager.Instance.GameOverAction = () => gameOverAction = true;
        AdManager.Instance.InterstitialAdHandledAction = () => adShown = true;
        CurrencyManager.Instance.AddCoin(7);
        hero.CharacterProperties.Soul = 40;
        var enemies = GameObject.Find("EnemyContainer").transform;
        hero.ApplyDamage(new DamageInfo { amount = 1000 });
        Play.Do("wait 0.1");
        // Right after the death every enemy is dead, health and soul and their gauges are empty,
        // and the stone takes no damage. The camera has no targets, the menu is locked, and the
        // game-over text has not shown yet.
        Assert.All(enemies.GetComponentsInChildren<Animator>(), enemy => Assert.True(enemy.GetBool("IsDead")));
        Assert.Equal((0f, 0f, 0f, 0f), (hero.CharacterProperties.Health, hero.CharacterProperties.Soul, hero.GaugeController.healthImage.fillAmount, hero.GaugeController.soulImage.fillAmount));
        Assert.False(Stone.IsDamageEnabled);
        Assert.Empty(GameManager.Instance.cameraScript.CameraTargets);
        Assert.True(ScreenGaugesController.Instance.InGameMenuLocked && gameOverAction);
        Assert.False(GameOverTextController.Instance.content.activeSelf);

        // The text appears after 3 s with the game-over theme and stays until a touch. The touch
        // shows the ad and leads to the main menu, where the level's coin count is back to 0 but
        // the 7 coins remain in the total.
        Play.Do("wait 3");
        Assert.True(GameOverTextController.Instance.content.activeSelf);
        Assert.Equal("GameOverTheme", SoundTrackManager.Instance.FadeInAudioSource.clip.name);
        Play.Do("wait 2");
        Assert.True(GameOverTextController.Instance.content.activeSelf);
        Play.Do("touch");
        Assert.True(adShown);
        Play.Until(() => AtMainMenu, 3f);
        Assert.Equal((0, 7), (CurrencyManager.Instance.CoinsCollectedInLevel, CurrencyManager.Instance.Coins));
        Assert.False(GameOverTextController.Instance.content.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LeavingALevelForTheMainMenuSavesResetsTheCameraStopsTheEffectsAndDropsTheHero()
    {
        // Rain plays in this world. Menu, Up, OK and the confirmation leave the level: 0.6 s later
        // the camera is back at (15, 8.4375), the rain has stopped and the hero is gone. At the
        // main menu time runs normally and the menu is unlocked.
        var hero = Play.ToLevel(PlayableCharacter.Knight, world: 1);
        var camera = GameManager.Instance.cameraScript.transform;
        CurrencyManager.Instance.AddCoin(9);
        Play.Do("axis 1", "wait 0.5", "axis 0", "wait 1");
        Assert.True(SceneEffectManager.Instance.rainEffect.isPlaying);
        Assert.NotEqual(new Vector2(15f, 8.4375f), (Vector2)camera.position);
        Play.Do("press UiMenu", "press UiUp", "press UiOk", "tap PositiveButton", "wait 0.6");
        Assert.Equal(new Vector2(15f, 8.4375f), (Vector2)camera.position);
        Assert.False(SceneEffectManager.Instance.rainEffect.isPlaying);
        Assert.Null(GameManager.Instance.PlayerInfo);
        Assert.False(hero);
        Play.Until(() => AtMainMenu, 3f);
        Assert.Equal((0, 1f, false), (CurrencyManager.Instance.CoinsCollectedInLevel, Time.timeScale, ScreenGaugesController.Instance.InGameMenuLocked));
        Assert.Empty(Engine.Exceptions);

        // A fresh boot from the save folder finds the 9 coins saved.
        Play.Boot(Play.SaveFolder);
        Engine.Run(0.2f, Program.FrameTime);
        Assert.Equal(9, CurrencyManager.Instance.Coins);
    }
}
