/*
 * Boots the game through the Play and Engine test hosts and checks start-up: the intro waits for a
 * touch, the main menu then shows the version text, and settings and save data written before a
 * reboot are read back. A GameManager added later leaves the first one as the instance.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void IntroWaitsForATouchThenTheMainMenuShowsTheVersion()
    {
        Play.Boot();
        Engine.Run(5f, Program.FrameTime);
        Assert.Equal("Intro", Engine.ActiveSceneName);
        Play.Do("touch");
        Play.Until(() => Engine.ActiveSceneName == "MainMenu", 5f);
        Engine.Run(1.5f, Program.FrameTime);
        Assert.True(ScreenGaugesController.Instance.mainMenu.activeInHierarchy);
        Assert.Equal("v1.0", MenuController.Instance.versionText.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GameManagerStartsOnceAndLoadsTheSettingsAndTheSave()
    {
        Play.ToMainMenu();
        GameManager.Instance.MasterVolume = 10f;
        CurrencyManager.Instance.AddCoin(42);
        SaveManager.SaveSettings();
        SaveManager.Save();

        Play.Boot(Play.SaveFolder);
        Engine.Run(0.2f, Program.FrameTime);
        var first = GameManager.Instance;
        Assert.Equal(10f, first.MasterVolume, 2);
        Assert.Equal(42, CurrencyManager.Instance.Coins);

        var second = new GameObject("SecondGameManager").AddComponent<GameManager>();
        Engine.Frame(Program.FrameTime);
        Assert.Same(first, GameManager.Instance);
        // A destroyed Unity object converts to false, so this shows that the duplicate GameManager
        // was destroyed within one frame.
        Assert.False(second);
    }
}
