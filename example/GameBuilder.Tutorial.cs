using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameBuilder
{
    static void TutorialPanel(Transform canvas) { Panel<TutorialController>("Tutorial", canvas).SetActive(true); }
}
