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
        entry.callback.AddListener(_ => action());
        trigger.triggers.Add(entry);
        return text;
    }


    static GameObject MainMenuPanel(Transform parent)
    {
        var panel = Obj("MainMenu", parent, false);
        var main = panel.AddComponent<MainMenuController>();
        var menu = panel.AddComponent<MenuController>();
        menu.normalItemColor = Color.white;
        menu.focusedItemColor = Color.red;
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
        panel.tag = GameManager.IN_GAME_MENU_TAG;
        var menu = panel.AddComponent<MenuController>();
        panel.AddComponent<InGameMenuController>();
        menu.normalItemColor = Color.white;
        menu.focusedItemColor = Color.red;
        menu.itemList = new[]
        {
            MenuItem(panel.transform, "Continue", menu.ContinueGame),
            MenuItem(panel.transform, "Options", menu.GotoOptions),
            MenuItem(panel.transform, "Main Menu", panel.GetComponent<InGameMenuController>().OnMainMenuButtonPressed),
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
        prompt.positiveButton = Button("PositiveButton", content, prompt.OnPositiveButtonDown);
        prompt.negativeButton = Button("NegativeButton", content, prompt.OnNegativeButtonDown);
        prompt.informationButton = Button("InformationButton", content, prompt.OnInformationButtonDown);
        prompt.positiveButtonText = Add<TextMeshProUGUI>("PositiveText", prompt.positiveButton.transform);
        prompt.negativeButtonText = Add<TextMeshProUGUI>("NegativeText", prompt.negativeButton.transform);
        prompt.informationButtonText = Add<TextMeshProUGUI>("InformationText", prompt.informationButton.transform);
    }


    static GameObject OptionsPanel(Transform parent) { return Panel<OptionsController>("Options", parent); }
}
