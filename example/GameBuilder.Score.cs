using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameBuilder
{
    static GameObject ScorePanel(Transform parent) { return Panel<ScorePanelController>("ScorePanel", parent); }

    static void EndGamePanel(Transform canvas) { Panel<EndGameController>("EndGame", canvas).SetActive(true); }
}
