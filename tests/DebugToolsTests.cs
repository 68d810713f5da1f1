/*
 * Exercises the support and debug tools of a booted game. It covers ad loading with its retry
 * after a failed load, the cheat toggle and what it protects, the level and world skips, the money
 * cheat, the FPS label and the Logger's per-type lists. Input goes through Play.Do commands such
 * as "tap Cheats", and time is advanced with Engine.Run, Engine.Frame or Play.Until. The tests
 * read state through the managers' Instance properties, and most of them end by checking that no
 * exception reached the engine.
 */
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class DebugToolsTests
{
    [Fact]
    public void AdsLoadAtStartAndEachShowRunsTheActionsAndLoadsTheNextAd()
    {
        Play.Boot();
        var ads = AdManager.Instance;
        Assert.True(ads.IsInterstitialAdLoaded && ads.IsRewardBasedVideoAdLoaded);
        int handled = 0, rewarded = 0, videoHandled = 0;
        ads.InterstitialAdHandledAction = () => handled++;
        ads.RewardBasedVideoAdRewardedAction = () => rewarded++;
        ads.RewardBasedVideoAdHandledAction = () => videoHandled++;
        // Each pass shows one ad of each kind, so each count reaching 2 proves that every show
        // runs its action and that a fresh ad was loaded for the next pass.
        for (int i = 0; i < 2; i++)
        {
            ads.ShowInterstitialAd();
            ads.ShowRewardBasedVideoAd();
            Engine.Frame(Program.FrameTime);
        }
        Assert.Equal((2, 2, 2), (handled, rewarded, videoHandled));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFailedLoadIsRetriedAfterTenSecondsAndTheWaitingShowsThenShowOnce()
    {
        Play.Boot();
        var ads = AdManager.Instance;
        int handled = 0, rewarded = 0;
        ads.InterstitialAdHandledAction = () => handled++;
        ads.RewardBasedVideoAdRewardedAction = () => rewarded++;
        // The first show of each kind uses the ad loaded at boot. Its reload then fails, so the
        // later calls wait, and the two waiting interstitial calls turn into a single show once
        // the retry succeeds.
        InterstitialAd.FailNextLoad = RewardBasedVideoAd.FailNextLoad = true;
        ads.ShowInterstitialAd();
        ads.ShowRewardBasedVideoAd();
        ads.ShowInterstitialAd();
        ads.ShowInterstitialAd();
        ads.ShowRewardBasedVideoAd();
        // 9.9 s stops just short of the ten-second retry, and the further 0.2 s passes it. After
        // the retry the waiting shows run, and new ads are loaded again.
        Engine.Run(9.9f, Program.FrameTime);
        Assert.Equal((1, 1, false, false), (handled, rewarded, ads.IsInterstitialAdLoaded, ads.IsRewardBasedVideoAdLoaded));
        Engine.Run(0.2f, Program.FrameTime);
        Assert.Equal((2, 2, true, true), (handled, rewarded, ads.IsInterstitialAdLoaded, ads.IsRewardBasedVideoAdLoaded));
    }

    [Fact]
    public void CheatsToggleOutsideTheMainMenuKeepsTheHeroAliveAndTheStoneUnreportedAtZero()
    {
        Play.ToMainMenu();
        // At the main menu the toggle does nothing, so cheats are still off when the game starts.
        GameManager.Instance.ToggleCheat();
        Assert.False(GameManager.Instance.IsCheatEnabled);
        var hero = Play.NewGame(PlayableCharacter.Knight);
        var message = OnScreenMessageController.Instance;
        Play.Do("tap Cheats");   // over the world's name: it flips without a word
        Assert.True(GameManager.Instance.IsCheatEnabled);
        Assert.StartsWith("<size=16>The Forgotten Keep", message.Message);
        // After the wait, a tap reports the new state as a message instead of flipping it
        // silently.
        Play.Do("wait 1.5", "tap Cheats");
        Assert.Equal((false, true, "Cheats are disabled"), (GameManager.Instance.IsCheatEnabled, message.IsVisible, message.Message));
        Play.Do("wait 1.1", "tap Cheats");
        Assert.Equal((true, "Cheats are enabled"), (GameManager.Instance.IsCheatEnabled, message.Message));

        // With cheats on, lethal damage leaves the hero at 0 health but alive, and a fully
        // corrupted stone keeps its collider. No message reports either.
        hero.ApplyDamage(new DamageInfo { amount = 10000 });
        var stone = LightStoneContainerController.Instance.lightStoneControllerList.Single();
        stone.Corrupt(10000);
        Play.Do("wait 1");
        Assert.Equal((0f, false, 0f, true), (hero.CharacterProperties.Health, hero.AnimatorBase.IsDead, stone.health, stone.Collider.enabled));
        Assert.False(message.IsVisible);

        // Turning cheats off again means 1 more damage kills a hero already at 0 health.
        Play.Do("tap Cheats");
        hero.ApplyDamage(new DamageInfo { amount = 1 });
        Assert.True(hero.AnimatorBase.IsDead);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SkipLevelHealsEveryStoneAndTheLevelEnds()
    {
        Play.ToLevel(PlayableCharacter.Knight);
        Play.Do("tap SkipLevel");
        var gauges = ScreenGaugesController.Instance;
        // Skipping the first level moves the indices to world 0, level 1 once the score panel
        // shows.
        Play.Until(() => gauges.GaugesStatus == GaugesStatus.ScorePanel, 6f);
        Assert.Equal((0, 1), (LevelManager.Instance.WorldIndex, LevelManager.Instance.LevelIndexInTheWorld));

        // FinishedAction is called directly to leave the score panel. The wait then also needs the
        // next level's stone container, which the implicit bool check of Instance supplies.
        gauges.ScorePanelController.FinishedAction();
        Play.Until(() => gauges.GaugesStatus == GaugesStatus.InGame && LightStoneContainerController.Instance, 5f);
        var stones = LightStoneContainerController.Instance.lightStoneControllerList;
        Assert.Equal(2, stones.Count);
        Play.Do("tap SkipLevel");
        // The skip restores every stone to healthMax at once. After world 0's level 1 ends, the
        // game moves to world 1, level 0 and flags the world change.
        Assert.All(stones, s => Assert.Equal((s.healthMax, true), (s.health, s.IsFullyHealed)));
        Play.Until(() => gauges.GaugesStatus == GaugesStatus.ScorePanel, 6f);
        Assert.Equal((1, 0, true), (LevelManager.Instance.WorldIndex, LevelManager.Instance.LevelIndexInTheWorld, LevelManager.Instance.IsWorldChanged));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SkipWorldGoesToTheWorldsLastLevelBeforeTheLevelEnds()
    {
        Play.ToLevel(PlayableCharacter.Knight);
        Play.Do("tap SkipWorld");
        // The skip only jumps to level index 1 at once. Ending that level is what moves the game
        // to world 1.
        Assert.Equal((0, 1), (LevelManager.Instance.WorldIndex, LevelManager.Instance.LevelIndexInTheWorld));
        Play.Until(() => ScreenGaugesController.Instance.GaugesStatus == GaugesStatus.ScorePanel, 6f);
        Assert.Equal((1, 0, true), (LevelManager.Instance.WorldIndex, LevelManager.Instance.LevelIndexInTheWorld, LevelManager.Instance.IsWorldChanged));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AddMoneyGives1000CoinsAndUpdatesTheHud()
    {
        var hero = Play.ToLevel(PlayableCharacter.Knight);
        CurrencyManager.Instance.AddCoin(7);
        Play.Do("tap AddMoney");
        // 7 coins plus the cheat's 1000 give 1007, and the HUD coin text shows the same number.
        Assert.Equal((1007, "1007"), (CurrencyManager.Instance.Coins, hero.GaugeController.coinText.text));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FpsShowsTheAverageOfRecentFramesOnUnscaledTimeWhileOn()
    {
        Play.Boot();
        Engine.Run(1f, Program.FrameTime);
        // At a 60 fps frame time the label reads 60.0.
        Assert.Equal(new[] { "60.0" }, GUILayout.Labels);
        // With scaled time stopped, 30 fps frames still give 30.0, so the label is measured on
        // unscaled time.
        Time.timeScale = 0f;
        Engine.Run(4f, 1f / 30f);
        Assert.Equal(new[] { "30.0" }, GUILayout.Labels);
        FpsDisplayController.Instance.ShowFPS = false;
        Engine.Frame(Program.FrameTime);
        Assert.Empty(GUILayout.Labels);
        FpsDisplayController.Instance.ShowFPS = true;
        // One 0.1 s frame after the label is switched back on reads 10.0, the rate of that frame
        // alone.
        Engine.Frame(0.1f);
        Assert.Equal(new[] { "10.0" }, GUILayout.Labels);
    }

    [Fact]
    public void LoggerHandsMessagesToTheEngineLogWhoseHandlerKeepsTheLatest25OfEachType()
    {
        Play.Boot();
        // The log lists are shared between tests, so the info and error lists are cleared first.
        // The warning list needs no clearing, because thirty new entries push any older ones past
        // the cap of 25.
        Logger.LogInfoList.Clear();
        Logger.LogErrorList.Clear();
        for (int i = 0; i < 30; i++) Logger.LogWarning("Test", i);
        Logger.LogError("Save", "failed");
        Logger.Log("Update", 7);
        // Warnings 0 to 29 were logged, and only the latest 25 are kept: Range(5, 25) gives 5 to
        // 29, each formatted as "tag: value".
        Assert.Equal(Enumerable.Range(5, 25).Select(i => "Test: " + i), Logger.LogWarningList);
        Assert.Equal(new[] { "Save: failed" }, Logger.LogErrorList);
        Assert.Equal(new[] { "Update: 7" }, Logger.LogInfoList);
    }
}
