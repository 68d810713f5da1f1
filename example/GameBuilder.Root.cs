/*
 * Builds the persistent game controller and everything under it: the GameManager with its shared
 * prefabs, the camera, one child per manager, and the canvas. BuildRoot applies the physics
 * settings first, then fills the GameManager and the managers in a fixed order, and builds the
 * canvas last. BuildCanvas makes ScreenGaugesController's panels as children of its own object,
 * then the overlays as later siblings. Button is the touch button factory the other files call.
 */
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using CreativeSpore.SuperTilemapEditor;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameBuilder
{
    /// <summary>The first scene: the persistent root, and the loading screen beside it.</summary>
    static void BuildLoading()
    {
        BuildRoot();
        var loading = Obj("LoadingScreen");
        Filled<LoadingScreenController>(loading, l => l.enemyPrefabList = new List<GameObject> { Prefab("Skeleton"), Prefab("Ghoul"), Prefab("Bat") });
    }

    static void BuildRoot()
    {
        PhysicsSettings();
        var root = Obj("GameController");
        root.tag = GameManager.GAME_CONTROLLER_TAG;
        var mixer = new AudioMixer();
        // The mixer exposes three volume parameters, all starting at 0.
        foreach (var p in new[] { "MasterVolume", "SoundTrackVolume", "SfxVolume" }) mixer.Expose(p, 0f);
        Filled<GameManager>(root, gm =>
        {
            gm.audioMixer = mixer;
            gm.playableCharacterPrefabInfo = HeroPrefabs();
            gm.throwableWeaponInfo = WeaponPrefabs();
            // The three coin prefabs take their values from CoinController's constants.
            gm.coinSmallPrefab = CoinPrefab("CoinSmall", CoinController.COIN_SMALL_VALUE);
            gm.coinMediumPrefab = CoinPrefab("CoinMedium", CoinController.COIN_MEDIUM_VALUE);
            gm.coinLargePrefab = CoinPrefab("CoinLarge", CoinController.COIN_LARGE_VALUE);
            gm.healthPotPrefab = PickupPrefab("HealthPot", GameManager.HEALTH_POT_TAG);
        });
        Add<ProCamera2D>("MainCamera", root.transform).tag = GameManager.MAIN_CAMERA_TAG;

        // Every manager becomes a child of the root object itself.
        var managers = root.transform;
        // SetUpLevelManager, in the level file, fills the worlds and the hazard prefabs.
        Filled<LevelManager>(Obj("LevelManager", managers), SetUpLevelManager);
        Filled<CurrencyManager>(Obj("CurrencyManager", managers));
        Filled<InventoryManager>(Obj("InventoryManager", managers), im => { im.weaponList = WeaponPriceTable(); im.itemList = ItemPriceTable(); });
        Filled<GamePlayObserver>(Obj("GamePlayObserver", managers));
        SoundManagers(managers);
        SceneEffects(managers);
        Filled<EnemySpawnManager>(Obj("EnemySpawnManager", managers), SetUpSpawning);
        Filled<AdManager>(Obj("AdManager", managers), a =>
        {
            // Test unit ids, with test mode on.
            a.androidUnitIdInterstitial = "test-interstitial";
            a.androidUnitIdRewardVideo = "test-rewarded-video";
            a.testMode = true;
        });
        Filled<CoroutineManager>(Obj("CoroutineManager", managers));

        // The canvas is built last, as a child of the root.
        BuildCanvas(root.transform);
    }

    /// <summary>The screen: the gauges controller with every panel it switches, and the overlays.</summary>
    static void BuildCanvas(Transform root)
    {
        var canvas = Obj("Canvas", root).transform;
        // Built first so that its Update comes before ScreenGaugesController's: UiCancel on the main menu quits.
        var mainMenu = MainMenuPanel(canvas);
        var gauges = Obj("ScreenGauges", canvas);
        var screen = gauges.AddComponent<ScreenGaugesController>();
        // worldPositionStays is false, so the menu keeps its local layout under the gauges object.
        mainMenu.transform.SetParent(gauges.transform, false);
        screen.mainMenu = mainMenu;
        screen.worldMap = WorldMapPanel(gauges.transform);
        screen.heroChooserMenu = HeroChooserPanel(gauges.transform);
        screen.inGameMenu = InGameMenuPanel(gauges.transform);
        screen.options = OptionsPanel(gauges.transform);
        screen.playerGauges = PlayerGaugesPanel(gauges.transform);
        screen.scorePanel = ScorePanel(gauges.transform);
        screen.market = MarketPanel(gauges.transform);
        screen.touchController = TouchControllerPanel(gauges.transform);
        DebugButtons(screen.touchController);
        screen.pauseButton = Button("PauseButton", gauges.transform, screen.ToggleMenu).gameObject;
        // Hidden at first; ToggleMenu is its tap action.
        screen.pauseButton.SetActive(false);
        screen.playerPortraits = HeroPortraits();
        Fill(screen, gauges);

        // Built after ScreenGauges, so as later siblings these draw over its panels.
        PromptDialog(canvas);
        Overlays(canvas);
        EndGamePanel(canvas);
        TutorialPanel(canvas);
    }

    static TouchButton Button(string name, Transform parent, System.Action onDown = null, string label = null)
    {
        var go = Obj(name, parent);
        var image = go.AddComponent<Image>();
        var button = go.AddComponent<TouchButton>();
        button.targetGraphic = image;
        // The action runs on button down through ButtonDownEvent. The label, if any, is a child
        // text named after the button plus Text.
        if (onDown != null) button.ButtonDownEvent += onDown;
        if (label != null) Add<TextMeshProUGUI>(name + "Text", go.transform).text = label;
        return button;
    }

}
