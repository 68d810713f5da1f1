using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameBuilder
{
    /// <summary>
    /// The tutorial over the screen, hidden until its first message: the message box, the OK and
    /// Skip buttons, the pointing hand and its copy, the arrow it puts over targets, the reaper
    /// counter it points at, and the disablers laid over the touch regions. It points at the touch
    /// panel's buttons, and at a jump region beside them.
    /// </summary>
    static void TutorialPanel(Transform canvas)
    {
        var panel = Obj("Tutorial", canvas);
        var touch = canvas.GetComponentInChildren<TouchItemStateController>(true);
        Filled<TutorialController>(panel, t =>
        {
            var box = Obj("MessageBox", panel.transform, false);
            t.tutorialText = Add<TextMeshProUGUI>("TutorialText", box.transform);
            t.okButton = Button("OkButton", panel.transform, null, "OK");
            t.skipButton = Button("SkipButton", panel.transform, null, "SKIP");
            t.continueButton = Button("ContinueButton", panel.transform);
            foreach (var b in new[] { t.okButton, t.skipButton, t.continueButton }) b.gameObject.SetActive(false);
            t.arrow = Prefab("Arrow");
            t.arrow.AddComponent<SpriteRenderer>().sprite = blankSprite;
            t.clickHand = Obj("ClickHand", panel.transform, false);
            t.clickHandClone = Obj("ClickHandClone", panel.transform, false);
            t.panelFrame = Obj("PanelFrame", panel.transform, false);
            t.reaperCounter = Obj("ReaperCounter", panel.transform, false);
            t.moveButtonsDisablerPanel = Obj("MoveButtonsDisabler", panel.transform, false);
            t.jumpTouchRegionDisabler = Obj("JumpDisabler", panel.transform, false);
            t.attackTouchRegionDisabler = Obj("AttackDisabler", panel.transform, false);
            t.throwTouchRegionDisabler = Obj("ThrowDisabler", panel.transform, false);
            t.healLightStoneTouchRegionDisabler = Obj("HealLightStoneDisabler", panel.transform, false);
            t.specialPowerTouchRegionDisabler = Obj("SpecialPowerDisabler", panel.transform, false);
            t.weaponSlotTouchRegionDisabler = Obj("WeaponSlotDisabler", panel.transform, false);
            t.genericSlotTouchRegionDisabler = Obj("GenericSlotDisabler", panel.transform, false);
            t.pauseTouchRegionDisabler = Obj("PauseDisabler", panel.transform, false);
            t.jumpButton = Button("Jump", touch.transform);
            t.attackButton = touch.attackButton;
            t.throwButton = touch.throwButton;
            t.specialPowerButton = touch.specialPowerButton;
            t.healLightStoneButton = touch.healLightStoneButton;
        });
    }
}
