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
        InterstitialAd.FailNextLoad = RewardBasedVideoAd.FailNextLoad = true;
        ads.ShowInterstitialAd();
        ads.ShowRewardBasedVideoAd();
        ads.ShowInterstitialAd();
        ads.ShowInterstitialAd();
        ads.ShowRewardBasedVideoAd();
        Engine.Run(9.9f, Program.FrameTime);
        Assert.Equal((1, 1, false, false), (handled, rewarded, ads.IsInterstitialAdLoaded, ads.IsRewardBasedVideoAdLoaded));
        Engine.Run(0.2f, Program.FrameTime);
        Assert.Equal((2, 2, true, true), (handled, rewarded, ads.IsInterstitialAdLoaded, ads.IsRewardBasedVideoAdLoaded));
    }

    [Fact]
    public void CheatsToggleShowsItsMessageOutsideTheMainMenuAndAddMoneyGives1000Coins()
    {
        Play.Boot();
        Engine.Run(2f, Program.FrameTime);
        var message = OnScreenMessageController.Instance;
        ScreenGaugesController.Instance.touchController.SetActive(true); // as in a level, once the
        message.Hide();                                                   // world's name has shown
        Play.Do("tap Cheats");
        Assert.Equal((true, true, "Cheats are enabled"), (GameManager.Instance.IsCheatEnabled, message.IsVisible, message.Message));
        Play.Do("wait 1", "tap Cheats");
        Assert.Equal((false, "Cheats are disabled"), (GameManager.Instance.IsCheatEnabled, message.Message));
        var coins = CurrencyManager.Instance.Coins;
        Play.Do("tap AddMoney");
        Assert.Equal(coins + 1000, CurrencyManager.Instance.Coins);

        Play.Do("touch");
        Play.Until(() => Engine.ActiveSceneName == "MainMenu", 10f);
        GameManager.Instance.ToggleCheat();
        Assert.False(GameManager.Instance.IsCheatEnabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FpsShowsTheAverageOfRecentFramesOnUnscaledTimeWhileOn()
    {
        Play.Boot();
        Engine.Run(1f, Program.FrameTime);
        Assert.Equal(new[] { "60.0" }, GUILayout.Labels);
        Time.timeScale = 0f;
        Engine.Run(4f, 1f / 30f);
        Assert.Equal(new[] { "30.0" }, GUILayout.Labels);
        FpsDisplayController.Instance.ShowFPS = false;
        Engine.Frame(Program.FrameTime);
        Assert.Empty(GUILayout.Labels);
        FpsDisplayController.Instance.ShowFPS = true;
        Engine.Frame(0.1f);
        Assert.Equal(new[] { "10.0" }, GUILayout.Labels);
    }

    [Fact]
    public void LoggerHandsMessagesToTheEngineLogWhoseHandlerKeepsTheLatest25OfEachType()
    {
        Play.Boot();
        Logger.LogInfoList.Clear();
        Logger.LogErrorList.Clear();
        for (int i = 0; i < 30; i++) Logger.LogWarning("Test", i);
        Logger.LogError("Save", "failed");
        Logger.Log("Update", 7);
        Assert.Equal(Enumerable.Range(5, 25).Select(i => "Test: " + i), Logger.LogWarningList);
        Assert.Equal(new[] { "Save: failed" }, Logger.LogErrorList);
        Assert.Equal(new[] { "Update: 7" }, Logger.LogInfoList);
    }
}
