using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameBuilder
{
    static GameObject WorldMapPanel(Transform parent)
    {
        var panel = Obj("WorldMap", parent, false);
        for (int i = 0; i < worldNames.Length; i++)
        {
            int index = i;
            Button("World" + (i + 1), panel.transform, () =>
            {
                LevelManager.Instance.SelectedWorldIndex = index;
                MenuController.Instance.GotoHeroSingleplayerChooserMenu();
            }, worldNames[i]);
        }
        return panel;
    }


    static GameObject HeroChooserPanel(Transform parent) { return Panel<HeroChooserMenuController>("HeroChooserMenu", parent); }
}
