/*
 * Runs the game as a console loop. It boots with a save folder and lets the first scene run for
 * half a second. It then reads one command per line, turns it into Rewired player input, touch
 * state or engine frames, and prints a text snapshot of the screen. A command that throws
 * ArgumentException prints its message instead of a snapshot. The loop ends at the end of input or
 * once a quit has been requested.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Rewired;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: boots the game, then reads typed commands, one to a line, and after each prints
/// what the screen shows.
/// </summary>
public static class Program
{
    public const float FrameTime = 1f / 60f;

    public static void Main(string[] args)
    {
        // With no argument, saves go to a SaveData folder beside the program.
        var saveFolder = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "SaveData");
        GameBuilder.Boot(saveFolder);
        Engine.Run(0.5f, FrameTime);
        Console.WriteLine(Screen());
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Blank lines are skipped without a snapshot, and Execute relies on this because it
            // reads parts[0].
            if (line.Trim().Length == 0) continue;
            try { Execute(line); }
            catch (ArgumentException e) { Console.WriteLine(e.Message); continue; }
            Console.WriteLine(Screen());
        }
    }

    /// <summary>
    /// press|hold|release ACTION, axis VALUE, touch, tap BUTTON, wait SECONDS, quit.
    /// </summary>
    public static void Execute(string command)
    {
        // The line splits into at most two parts, so everything after the first word stays one
        // argument; "tap Jump" gives "tap" and "Jump".
        var parts = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var arg = parts.Length > 1 ? parts[1].Trim() : "";
        var player = ReInput.players.GetPlayer(GameManager.PLAYER_TAG);
        switch (parts[0].ToLowerInvariant())
        {
            // The press and the release fall in separate frames, so the game sees the action go
            // down and then come up.
            case "press": player.Press(arg); Engine.Frame(FrameTime); player.Release(arg); Engine.Frame(FrameTime); break;
            case "hold": player.Press(arg); Engine.Frame(FrameTime); break;
            case "release": player.Release(arg); Engine.Frame(FrameTime); break;
            // The horizontal axis keeps its value until the next axis command. Invariant culture
            // makes "0.5" parse the same under any locale.
            case "axis": player.SetAxis(ControllerActions.MOVE_HORIZONTAL, float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); Engine.Frame(FrameTime); break;
            case "touch": Touch(true); Engine.Frame(FrameTime); Touch(false); Engine.Frame(FrameTime); break;
            case "tap": Tap(arg); Engine.Frame(FrameTime); break;
            case "wait": Engine.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture), FrameTime); break;
            case "quit": Application.Quit(); Engine.Frame(FrameTime); break;
            default: throw new ArgumentException("Commands: press|hold|release ACTION, axis VALUE, touch, tap BUTTON, wait SECONDS, quit");
        }
    }

    static void Touch(bool down)
    {
        // The touch count, mouse button 0 and Rewired's touch count are set together, so every
        // input path sees the same touch.
        Input.SetTouchCount(down ? 1 : 0);
        Input.SetMouseButton(0, down);
        ReInput.touch.touchCount = down ? 1 : 0;
    }

    /// <summary>Taps the active on-screen button of that name.</summary>
    public static void Tap(string name)
    {
        // FindObjectsOfType skips inactive objects, so only a button on the screen can match, and
        // the first match by name wins.
        var button = UnityEngine.Object.FindObjectsOfType<TouchButton>().FirstOrDefault(b => b.name == name);
        if (button == null) throw new ArgumentException("No button '" + name + "' on the screen");
        button.Tap();
    }

    /// <summary>What the screen shows: the active panels, the visible texts, gauges and sliders, and the hero.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        // A paused game gives a header such as "--- MainMenu t=1.50s (paused)".
        sb.AppendLine($"--- {Engine.ActiveSceneName} t={Time.unscaledTime:0.00}s{(Time.timeScale == 0 ? " (paused)" : "")}");
        var gauges = ScreenGaugesController.Instance;
        if (gauges)
            sb.AppendLine("panels: " + string.Join(", ", gauges.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
        foreach (var text in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)))
            sb.AppendLine($"  {text.name}: {text.text.Replace("\n", " / ")}");
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)))
            sb.AppendLine($"  {text.name}: {text.text.Replace("\n", " / ")}");
        foreach (var slider in UnityEngine.Object.FindObjectsOfType<Slider>())
            sb.AppendLine($"  {slider.name}: {slider.value:0}");
        foreach (var image in UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.type == Image.Type.Filled))
            sb.AppendLine($"  {image.name}: {image.fillAmount:P0}");
        // The hero line appears only when a GameManager and a player controller exist.
        var hero = GameManager.Instance ? GameManager.Instance.PlayerInfo?.PlayerController : null;
        if (hero) sb.AppendLine($"hero: {hero.transform.position}");
        return sb.ToString().TrimEnd();
    }
}
