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
        foreach (var p in new[] { "MasterVolume", "SoundTrackVolume", "SfxVolume" }) mixer.Expose(p, 0f);
        Filled<GameManager>(root, gm =>
        {
            gm.audioMixer = mixer;
            gm.playableCharacterPrefabInfo = HeroPrefabs();
            gm.throwableWeaponInfo = WeaponPrefabs();
            gm.coinSmallPrefab = CoinPrefab("CoinSmall", CoinController.COIN_SMALL_VALUE);
            gm.coinMediumPrefab = CoinPrefab("CoinMedium", CoinController.COIN_MEDIUM_VALUE);
            gm.coinLargePrefab = CoinPrefab("CoinLarge", CoinController.COIN_LARGE_VALUE);
            gm.healthPotPrefab = PickupPrefab("HealthPot", GameManager.HEALTH_POT_TAG);
        });
        Add<ProCamera2D>("MainCamera", root.transform).tag = GameManager.MAIN_CAMERA_TAG;

        var managers = root.transform;
        Filled<LevelManager>(Obj("LevelManager", managers), SetUpLevelManager);
        Filled<CurrencyManager>(Obj("CurrencyManager", managers));
        Filled<InventoryManager>(Obj("InventoryManager", managers), im => { im.weaponList = WeaponPriceTable(); im.itemList = ItemPriceTable(); });
        Filled<GamePlayObserver>(Obj("GamePlayObserver", managers));
        var fx = Obj("SoundFxManager", managers);
        Filled<SoundFxManager>(fx, s => s.audioSource = fx.AddComponent<AudioSource>());
        var music = Obj("SoundTrackSources", managers);
        music.AddComponent<AudioSource>().loop = true;
        music.AddComponent<AudioSource>().loop = true;
        Filled<SoundTrackManager>(Obj("SoundTrackManager", managers), s => s.audioSourceContainer = music);
        Filled<SceneEffectManager>(Obj("SceneEffectManager", managers));
        Filled<EnemySpawnManager>(Obj("EnemySpawnManager", managers), SetUpSpawning);
        Filled<AdManager>(Obj("AdManager", managers));
        Filled<CoroutineManager>(Obj("CoroutineManager", managers));

        BuildCanvas(root.transform);
    }

    /// <summary>The screen: the gauges controller with every panel it switches, and the overlays.</summary>
    static void BuildCanvas(Transform root)
    {
        var canvas = Obj("Canvas", root).transform;
        var gauges = Obj("ScreenGauges", canvas);
        var screen = gauges.AddComponent<ScreenGaugesController>();
        screen.mainMenu = MainMenuPanel(gauges.transform);
        screen.worldMap = WorldMapPanel(gauges.transform);
        screen.heroChooserMenu = HeroChooserPanel(gauges.transform);
        screen.inGameMenu = InGameMenuPanel(gauges.transform);
        screen.options = OptionsPanel(gauges.transform);
        screen.playerGauges = PlayerGaugesPanel(gauges.transform);
        screen.scorePanel = ScorePanel(gauges.transform);
        screen.market = MarketPanel(gauges.transform);
        screen.touchController = TouchControllerPanel(gauges.transform);
        screen.pauseButton = Obj("PauseButton", gauges.transform, false);
        screen.playerPortraits = HeroPortraits();
        Fill(screen, gauges);

        PromptDialog(canvas);
        var alert = Obj("OnScreenAlert", canvas);
        alert.AddComponent<Image>();
        Add<Text>("AlertText", alert.transform);
        Filled<OnScreenAlertController>(alert);
        var message = Obj("OnScreenMessage", canvas);
        message.AddComponent<TextMeshProUGUI>();
        Filled<OnScreenMessageController>(message);
        var fade = Obj("FadeScreen", canvas);
        Add<Image>("FadeImage", fade.transform, false);
        Filled<FadeScreenEffectController>(fade);
        var background = Obj("FadeBackground", canvas);
        background.AddComponent<Image>().enabled = false;
        Filled<FadeBackgroundEffectController>(background);
        var save = Obj("SaveIndicator", canvas);
        save.AddComponent<Image>();
        Filled<SaveIndicatorController>(save);
        var gameOver = Obj("GameOverText", canvas);
        var gameOverText = Add<TextMeshProUGUI>("GameOver", gameOver.transform);
        gameOverText.text = "GAME OVER";
        Filled<GameOverTextController>(gameOver, g => g.content = gameOverText.gameObject);
        EndGamePanel(canvas);
        TutorialPanel(canvas);
        var thunder = Obj("ThunderEffect", canvas);
        thunder.AddComponent<RawImage>();
        Filled<ThunderEffectController>(thunder);
        var thrower = Obj("TextThrower", canvas);
        Filled<TextThrower>(thrower, t => t.throwableText = TextPrefab("ThrowableText"));
        Filled<FpsDisplayController>(Obj("FpsDisplay", canvas));
    }

    static GameObject TextPrefab(string name)
    {
        var p = Prefab(name);
        p.AddComponent<TextMeshProUGUI>();
        return p;
    }

    static TouchButton Button(string name, Transform parent, System.Action onDown = null, string label = null)
    {
        var go = Obj(name, parent);
        var image = go.AddComponent<Image>();
        var button = go.AddComponent<TouchButton>();
        button.targetGraphic = image;
        if (onDown != null) button.ButtonDownEvent += onDown;
        if (label != null) Add<TextMeshProUGUI>(name + "Text", go.transform).text = label;
        return button;
    }

}
