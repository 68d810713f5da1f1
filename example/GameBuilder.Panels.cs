using UnityEngine;
using UnityEngine.UI;

public static partial class GameBuilder
{
    static GameObject Panel<T>(string name, Transform parent) where T : Component
    {
        var panel = Obj(name, parent, false);
        Filled<T>(panel);
        return panel;
    }

    static GameObject HeroChooserPanel(Transform parent) { return Panel<HeroChooserMenuController>("HeroChooserMenu", parent); }

    static GameObject OptionsPanel(Transform parent) { return Panel<OptionsController>("Options", parent); }

    static GameObject PlayerGaugesPanel(Transform parent) { return Panel<PlayerGaugesController>("PlayerGauges", parent); }

    static GameObject ScorePanel(Transform parent) { return Panel<ScorePanelController>("ScorePanel", parent); }

    static GameObject MarketPanel(Transform parent) { return Panel<MarketController>("Market", parent); }

    static GameObject TouchControllerPanel(Transform parent) { return Panel<TouchItemStateController>("TouchController", parent); }

    static void EndGamePanel(Transform canvas) { Panel<EndGameController>("EndGame", canvas).SetActive(true); }

    static void TutorialPanel(Transform canvas) { Panel<TutorialController>("Tutorial", canvas).SetActive(true); }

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
}
