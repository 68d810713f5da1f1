/*
 * Drives the main menu, options, in-game menu and prompt dialog through key presses and named
 * taps, checking the screen status, time scale and input state after each step. Menu focus wraps
 * at both ends and is kept when a screen is left with Cancel. Decibels reads a mixer parameter so
 * the slider to volume mapping can be checked, and FloatEq compares floats within 0.01. Settings
 * and the save file are checked again after a reboot from the save folder.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
    static ScreenGaugesController Screen { get { return ScreenGaugesController.Instance; } }
    static PromptDialogController Prompt { get { return PromptDialogController.Instance; } }

    static float Decibels(string name)
    {
        float value;
        // The bool from GetFloat is ignored, so a parameter that is not found reads as 0.
        GameManager.Instance.audioMixer.GetFloat(name, out value);
        return value;
    }

    [Fact]
    public void MainMenuKeysMoveTheFocusAndLeadToEachScreenQuitAsksAndCancelQuits()
    {
        Play.ToMainMenu();
        var items = Screen.mainMenu.GetComponent<MenuController>().itemList;
        Play.Do("press UiUp");
        // Focus starts on the first of four entries, so UiUp wraps to the fourth, the only one
        // drawn red.
        Assert.Equal(new[] { Color.white, Color.white, Color.white, Color.red }, System.Array.ConvertAll(items, i => i.color));
        // Down from the fourth entry wraps to the first, which opens the world map.
        Play.Do("press UiDown", "press UiOk");
        Assert.Equal(GaugesStatus.WorldMap, Screen.GaugesStatus);
        // Cancel keeps focus on the first entry, so two steps down reach the third one, Options.
        Play.Do("press UiCancel", "press UiDown", "press UiDown", "press UiOk");
        Assert.Equal(GaugesStatus.Options, Screen.GaugesStatus);
        Play.Do("press UiCancel", "press UiDown", "press UiOk");
        Assert.Equal("You are leaving the game!\nAre you sure?", Prompt.message.text);

        // After NO the menu takes the keys again.
        Play.Do("tap NegativeButton", "press UiUp", "press UiOk");
        Assert.False(Prompt.contentContainer.activeSelf);
        Assert.Equal(GaugesStatus.Options, Screen.GaugesStatus);
        Assert.False(Engine.QuitRequested);
        Assert.Empty(Engine.Exceptions);
        // Cancel leaves Options, and Cancel on the main menu asks to quit at once without a
        // prompt.
        Play.Do("press UiCancel", "press UiCancel");
        Assert.Equal((true, GaugesStatus.MainMenu), (Engine.QuitRequested, Screen.GaugesStatus));

        // A fresh boot puts focus back on the first entry, so one step down reaches the market.
        Play.ToMainMenu();
        Play.Do("press UiDown", "press UiOk");
        Assert.Equal(GaugesStatus.Market, Screen.GaugesStatus);
    }

    [Fact]
    public void OptionsShowAndSetTheVolumesAndTheTutorialAndTheNextStartLoadsThem()
    {
        Play.ToMainMenu();
        Play.Do("press UiDown", "press UiDown", "press UiOk");
        var options = Screen.options.GetComponent<OptionsController>();
        // Options pause the game by setting the time scale to 0, and all volume sliders start at
        // 100.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(new[] { 100f, 100f, 100f }, new[] { options.masterVolumeSlider.value, options.soundFxVolumeSlider.value, options.musicVolumeSlider.value });

        options.masterVolumeSlider.value = 10;
        options.soundFxVolumeSlider.value = 0;
        options.musicVolumeSlider.value = 50;
        // The values follow 20·log10(value / 100) with 0 taken to −144: 10 gives −20 dB and 50
        // gives −6.02 dB.
        Assert.Equal(new[] { -20f, -144f, -6.02f }, new[] { Decibels("MasterVolume"), Decibels("SfxVolume"), Decibels("SoundTrackVolume") }, new FloatEq());
        options.tutorialSlider.value = 0;
        // The tutorial slider is inverted against IsTutorialPlayed: Off means the tutorial counts
        // as played.
        Assert.Equal(("Off", true), (options.tutorialSliderValueText.text, GamePlayObserver.Instance.IsTutorialPlayed));
        options.tutorialSlider.value = 1;
        Assert.Equal(("On", false), (options.tutorialSliderValueText.text, GamePlayObserver.Instance.IsTutorialPlayed));
        Assert.Equal("Tutorial can only be played at start of the first level of the first world.", Prompt.message.text);
        // Turning the tutorial on opens an information prompt, which is closed before the slider
        // is set back to Off.
        Play.Do("tap InformationButton");
        options.tutorialSlider.value = 0;
        Play.Do("tap BackButton");
        Assert.Equal(GaugesStatus.MainMenu, Screen.GaugesStatus);
        Assert.Equal(1, Time.timeScale);

        // A reboot from the save folder must restore the mixer level and every slider value.
        Play.ToMainMenu(Play.SaveFolder);
        Assert.Equal(-20f, Decibels("MasterVolume"), 2);
        Assert.True(GamePlayObserver.Instance.IsTutorialPlayed);
        Play.Do("press UiDown", "press UiDown", "press UiOk");
        options = Screen.options.GetComponent<OptionsController>();
        Assert.Equal(new[] { 10f, 0f, 50f, 0f }, new[] { options.masterVolumeSlider.value, options.soundFxVolumeSlider.value, options.musicVolumeSlider.value, options.tutorialSlider.value }, new FloatEq());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void InGameMenuOpensAndClosesFromTheKeysAndThePauseButtonAndLeadsToTheMainMenu()
    {
        var hero = (KnightController)Play.ToLevel(PlayableCharacter.Knight);
        // Right after the level starts, the key and the pause button leave the game in InGame; the
        // pairs below run only after two seconds of waiting.
        Play.Do("press UiMenu", "tap PauseButton");
        Assert.Equal(GaugesStatus.InGame, Screen.GaugesStatus);
        Play.Do("wait 2");
        foreach (var (open, close) in new[] { ("press UiMenu", "press UiCancel"), ("tap PauseButton", "press UiMenu"), ("press UiMenu", "press UiOk") })
        {
            Play.Do(open);
            // While the in-game menu is open, time stops and the hero's input is disabled; closing
            // it must restore both.
            Assert.Equal((GaugesStatus.InGameMenu, 0f, false), (Screen.GaugesStatus, Time.timeScale, hero.inputController.enabled));
            Play.Do(close);
            Assert.Equal((GaugesStatus.InGame, 1f, true), (Screen.GaugesStatus, Time.timeScale, hero.inputController.enabled));
        }

        Play.Do("press UiMenu", "press UiUp", "press UiOk");
        // After NO the focus is still on the same entry, so UiOk brings the end-session question
        // back.
        Play.Do("tap NegativeButton", "press UiOk");
        Assert.Equal(("This will end current session! Are you sure?", true), (Prompt.message.text, Prompt.contentContainer.activeSelf));
        // The save file is deleted first, so its presence afterwards shows that ending the session
        // wrote it again.
        File.Delete(Path.Combine(Play.SaveFolder, "SaveData.dat"));
        Play.Do("tap PositiveButton");
        Play.Until(() => Screen.GaugesStatus == GaugesStatus.MainMenu && Engine.ActiveSceneName == "MainMenu", 5f);
        Assert.True(File.Exists(Path.Combine(Play.SaveFolder, "SaveData.dat")));
        Assert.False(hero);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheMainMenuAfterTheHerosDeathShowsNoPauseButton()
    {
        // Damage of 1000 kills the Knight; after waiting and a touch the game returns to the main
        // menu.
        Play.ToLevel(PlayableCharacter.Knight).ApplyDamage(new DamageInfo { amount = 1000f });
        Play.Do("wait 3.5", "touch");
        Play.Until(() => Screen.GaugesStatus == GaugesStatus.MainMenu && Engine.ActiveSceneName == "MainMenu", 5f);
        Assert.False(Screen.pauseButton.activeSelf);
    }

    [Fact]
    public void PromptShowsItsButtonsRunsTheChoiceThenPostActionThenHidesAndInputIsOffMeanwhile()
    {
        Play.ToMainMenu();
        var log = new List<string>();
        Prompt.Show("Note", DialogType.Information, postAction: () => log.Add("ok"));
        // An information prompt shows only its information button.
        Assert.Equal((false, false, true), (Prompt.positiveButton.visible, Prompt.negativeButton.visible, Prompt.informationButton.visible));
        Play.Do("press UiOk", "tap PositiveButton", "tap InformationButton");
        // While the prompt is open, UiOk does not act on the menu and the hidden positive button
        // does nothing, so only the information button closes it.
        Assert.Equal(GaugesStatus.MainMenu, Screen.GaugesStatus);
        Prompt.Show("Sure?", DialogType.Question, "YES", "NO", "OK", () => log.Add("yes"), () => log.Add("no"), () => log.Add("post " + Prompt.contentContainer.activeSelf));
        Play.Do("tap NegativeButton");
        // The choice runs before postAction, and postAction still sees the dialog shown; only then
        // is it hidden.
        Assert.Equal(new[] { "ok", "no", "post True" }, log);
        Assert.False(Prompt.contentContainer.activeSelf);

        Play.Do("press UiUp", "press UiOk");
        // The quit question shows the positive and negative buttons and hides the information
        // button.
        Assert.Equal((true, true, false), (Prompt.positiveButton.visible, Prompt.negativeButton.visible, Prompt.informationButton.visible));
        Play.Do("tap PositiveButton");
        Assert.True(Engine.QuitRequested);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DuringPlayOptionsGoBackToTheInGameMenu()
    {
        Play.ToLevel(PlayableCharacter.Knight);
        Play.Do("wait 2", "press UiMenu", "press UiDown", "press UiOk");
        Assert.Equal((GaugesStatus.Options, 0f), (Screen.GaugesStatus, Time.timeScale));
        Play.Do("tap BackButton");
        Assert.Equal((GaugesStatus.InGameMenu, 0f), (Screen.GaugesStatus, Time.timeScale));
        // Focus stays on the Options entry, so UiOk reopens Options and Cancel returns to the
        // paused in-game menu.
        Play.Do("press UiOk", "press UiCancel");
        Assert.Equal((GaugesStatus.InGameMenu, 0f), (Screen.GaugesStatus, Time.timeScale));
        Play.Do("press UiCancel");
        Assert.Equal((GaugesStatus.InGame, 1f), (Screen.GaugesStatus, Time.timeScale));
        Assert.Empty(Engine.Exceptions);
    }

    class FloatEq : IEqualityComparer<float>
    {
        public bool Equals(float a, float b) { return System.Math.Abs(a - b) < 0.01f; }
        /// <summary>
        /// Every value hashes to 0, so two floats that this comparer counts as equal also share a
        /// hash code.
        /// </summary>
        public int GetHashCode(float f) { return 0; }
    }
}
