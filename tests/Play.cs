using System;
using System.IO;
using Rewired;
using UnityEngine;

/// <summary>
/// Test helper: boots the game through the start's own code into a fresh save folder, and drives
/// it as the start does.
/// </summary>
public static class Play
{
    public static string SaveFolder { get; private set; }

    /// <summary>Boots and runs until the main menu shows.</summary>
    public static void ToMainMenu(string saveFolder = null)
    {
        Boot(saveFolder);
        Engine.Run(2f, Program.FrameTime);
        Program.Execute("touch");
        Until(() => ScreenGaugesController.Instance.GaugesStatus == GaugesStatus.MainMenu && Engine.ActiveSceneName == "MainMenu", 10f);
        Engine.Run(1.5f, Program.FrameTime);
    }

    public static void Boot(string saveFolder = null, string firstScene = GameBuilder.FirstScene)
    {
        SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        GameBuilder.Boot(SaveFolder, firstScene);
        UnityEngine.Random.InitState(1);
    }

    /// <summary>Boots to the main menu, then starts a new game in the world with the hero.</summary>
    public static PlayerController ToLevel(PlayableCharacter hero, int world = 0, bool tutorial = false)
    {
        ToMainMenu();
        return NewGame(hero, world, tutorial);
    }

    /// <summary>
    /// From the main menu, starts a new game in the world with the hero as the hero chooser does, and
    /// runs until the hero stands in the level. The tutorial is taken as played unless asked for.
    /// </summary>
    public static PlayerController NewGame(PlayableCharacter hero, int world = 0, bool tutorial = false)
    {
        GamePlayObserver.Instance.IsTutorialPlayed = !tutorial;
        LevelManager.Instance.SelectedWorldIndex = world;
        GameManager.Instance.PlayerInfo = new PlayerInfo { PlayableCharacter = hero };
        ScreenGaugesController.Instance.ResetPlayerGauge();
        ScreenGaugesController.Instance.GaugesStatus = GaugesStatus.InGame;
        GameManager.Instance.NewGame();
        Until(() => GameManager.Instance.PlayerInfo.PlayerController && GameManager.Instance.PlayerInfo.PlayerController.PlatformBehaviour.IsGrounded, 5f);
        return GameManager.Instance.PlayerInfo.PlayerController;
    }

    public static void Do(params string[] commands)
    {
        foreach (var c in commands) Program.Execute(c);
    }

    /// <summary>Runs frames until the condition holds; fails after the given seconds of real time.</summary>
    public static void Until(Func<bool> condition, float seconds)
    {
        for (float t = 0; !condition(); t += Program.FrameTime)
        {
            if (t > seconds) throw new TimeoutException("condition not met in " + seconds + " s");
            Engine.Frame(Program.FrameTime);
        }
    }

    public static Rewired.Player Input { get { return ReInput.players.GetPlayer(GameManager.PLAYER_TAG); } }
}
