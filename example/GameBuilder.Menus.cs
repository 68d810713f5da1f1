/*
 * Builds the two menus, the prompt dialog and the options screen with its sliders. MenuItem turns
 * each entry into a Text whose EventTrigger runs the given action on Select. The main and in-game
 * menus pass their controllers' methods as those actions and hand the resulting Texts to a
 * MenuController in display order.
 */
using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameBuilder
{
    /// <summary>A menu entry: a text with the event trigger that the scene wires to its action.</summary>
    static Text MenuItem(Transform parent, string label, UnityEngine.Events.UnityAction action)
    {
        var text = Add<Text>(label, parent);
        text.text = label;
        var trigger = text.gameObject.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry { eventID = EventTriggerType.Select };
        // The action runs on the Select event, not on a click, and the event data is dropped.
        entry.callback.AddListener(_ => action());
        trigger.triggers.Add(entry);
        return text;
    }

    static GameObject MainMenuPanel(Transform parent)
    {
        var panel = Obj("MainMenu", parent, false);
        // The MainMenuController is added first because its methods are bound into the item list
        // below.
        var main = panel.AddComponent<MainMenuController>();
        var menu = panel.AddComponent<MenuController>();
        menu.normalItemColor = Color.white;
        menu.focusedItemColor = Color.red;
        // itemList keeps the order the entries are written: Start, Market, Options, Quit.
        menu.itemList = new[]
        {
            MenuItem(panel.transform, "Start", main.OnStartGameTapped),
            MenuItem(panel.transform, "Market", main.OnMarketTapped),
            MenuItem(panel.transform, "Options", main.OnOptionsTapped),
            MenuItem(panel.transform, "Quit", main.OnQuitTapped),
        };
        menu.versionText = Add<Text>("Version", panel.transform);
        return panel;
    }

    static GameObject InGameMenuPanel(Transform parent)
    {
        var panel = Obj("InGameMenu", parent, false);
        var menu = panel.AddComponent<MenuController>();
        var inGame = panel.AddComponent<InGameMenuController>();
        // Same colours as the main menu, but with three entries and no version text.
        menu.normalItemColor = Color.white;
        menu.focusedItemColor = Color.red;
        menu.itemList = new[]
        {
            MenuItem(panel.transform, "Continue", inGame.OnContinueButtonPressed),
            MenuItem(panel.transform, "Options", inGame.OnOptionsButtonPressed),
            MenuItem(panel.transform, "Main Menu", inGame.OnMainMenuButtonPressed),
        };
        return panel;
    }

    static void PromptDialog(Transform canvas)
    {
        var go = Obj("PromptDialog", canvas);
        var prompt = go.AddComponent<PromptDialogController>();
        prompt.contentContainer = Obj("Content", go.transform);
        var content = prompt.contentContainer.transform;
        prompt.message = Add<TextMeshProUGUI>("Message", content);
        // The buttons get no label argument, so their texts are added afterwards as children and
        // stored on the prompt.
        prompt.positiveButton = Button("PositiveButton", content, prompt.OnPositiveButtonDown);
        prompt.negativeButton = Button("NegativeButton", content, prompt.OnNegativeButtonDown);
        prompt.informationButton = Button("InformationButton", content, prompt.OnInformationButtonDown);
        prompt.positiveButtonText = Add<TextMeshProUGUI>("PositiveText", prompt.positiveButton.transform);
        prompt.negativeButtonText = Add<TextMeshProUGUI>("NegativeText", prompt.negativeButton.transform);
        prompt.informationButtonText = Add<TextMeshProUGUI>("InformationText", prompt.informationButton.transform);
    }

    /// <summary>The volume sliders in percent, the tutorial switch (0 Off, 1 On) and the Back button.</summary>
    static GameObject OptionsPanel(Transform parent)
    {
        var panel = Obj("Options", parent, false);
        var options = Filled<OptionsController>(panel, o =>
        {
            o.masterVolumeSlider = VolumeSlider("MasterVolume", panel.transform, o.OnMasterVolumeChanged);
            o.soundFxVolumeSlider = VolumeSlider("SfxVolume", panel.transform, o.OnSoundFxVolumeChanged);
            o.musicVolumeSlider = VolumeSlider("MusicVolume", panel.transform, o.OnMusicVolumeChanged);
            o.tutorialSlider = Add<Slider>("Tutorial", panel.transform);
            o.tutorialSlider.wholeNumbers = true;
            // No range is set, so the tutorial slider keeps Slider's default of 0 to 1 in whole
            // steps, starting at 1 with its text reading On.
            o.tutorialSlider.value = 1;
            o.tutorialSlider.onValueChanged.AddListener(_ => o.OnTutorialSliderValueChanged());
            // The fill object and the value text are both children of the slider.
            o.tutorialSliderFillRect = Obj("TutorialFill", o.tutorialSlider.transform);
            o.tutorialSliderValueText = Add<TextMeshProUGUI>("TutorialValue", o.tutorialSlider.transform);
            o.tutorialSliderValueText.text = "On";
        });
        Button("BackButton", panel.transform, options.OnBackButtonPressed, "Back");
        return panel;
    }

    static Slider VolumeSlider(string name, Transform parent, UnityEngine.Events.UnityAction changed)
    {
        var slider = Add<Slider>(name, parent);
        // Only the maximum is set, to 100, for a percent scale. The listener ignores the new
        // value, so the callback gets no argument.
        slider.maxValue = 100;
        slider.onValueChanged.AddListener(_ => changed());
        return slider;
    }
}
