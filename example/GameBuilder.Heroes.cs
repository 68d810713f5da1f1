using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameBuilder
{


    static PlayableCharacterPrefabInfo HeroPrefabs() { return new PlayableCharacterPrefabInfo(); }

    static ThrowableWeaponInfo WeaponPrefabs() { return new ThrowableWeaponInfo(); }

    static GameObject CoinPrefab(string name, int value)
    {
        var p = Prefab(name);
        p.tag = GameManager.COIN_TAG;
        p.AddComponent<CoinController>().value = value;
        return p;
    }

    static GameObject PickupPrefab(string name, string tag)
    {
        var p = Prefab(name);
        p.tag = tag;
        p.AddComponent<ConsumableController>();
        return p;
    }

    static GameObject PlayerGaugesPanel(Transform parent) { return Panel<PlayerGaugesController>("PlayerGauges", parent); }

    static GameObject TouchControllerPanel(Transform parent) { return Panel<TouchItemStateController>("TouchController", parent); }
}
