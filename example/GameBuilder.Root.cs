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
    static readonly string[] worldNames = { "The Forgotten Keep", "Sunken Halls", "Ember Caves", "Fire Pits", "Skull Throne" };
    static readonly PlayableCharacter[] worldUnlocks = { PlayableCharacter.Ranger, PlayableCharacter.Wizard, PlayableCharacter.Necromancer, PlayableCharacter.Warrior, PlayableCharacter.None };

    /// <summary>The first scene: the persistent root, and the loading screen beside it.</summary>
    static void BuildLoading()
    {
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
        Filled<LevelManager>(Obj("LevelManager", managers), lm => lm.worldList = Worlds());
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
        Filled<EnemySpawnManager>(Obj("EnemySpawnManager", managers));
        Filled<AdManager>(Obj("AdManager", managers));
        Filled<CoroutineManager>(Obj("CoroutineManager", managers));

        BuildCanvas(root.transform);

        var loading = Obj("LoadingScreen");
        Filled<LoadingScreenController>(loading, l => l.enemyPrefabList = new List<GameObject> { Prefab("Skeleton"), Prefab("Ghoul"), Prefab("Bat") });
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
        screen.pauseButton = Obj("PauseButton", gauges.transform);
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

    static List<WorldInformation> Worlds()
    {
        var worlds = new List<WorldInformation>();
        for (int i = 0; i < worldNames.Length; i++)
        {
            var world = new WorldInformation
            {
                name = worldNames[i],
                platformTileSet = new Tileset(),
                middlePlatformTilesIndexes = new[] { 10 * i + 1, 10 * i + 2, 10 * i + 3 },
                leftSidePlatformIndex = 10 * i,
                rightSidePlatformIndex = 10 * i + 4,
                unlockableCharacter = worldUnlocks[i],
                soundTracks = new[] { new AudioClip("W" + (i + 1) + "Theme1", 60f), new AudioClip("W" + (i + 1) + "Theme2", 60f) },
                levelList = new List<LevelInfo>
                {
                    new LevelInfo { name = "Level 1", crystalCount = LevelCrystalCount.One, spawningFrequency = 5f, willRain = i % 2 == 1 },
                    new LevelInfo { name = "Level 2", crystalCount = LevelCrystalCount.Two, spawningFrequency = 4f, willRain = true, willRainOnStart = i % 2 == 0 },
                },
            };
            worlds.Add(world);
        }
        return worlds;
    }

    static List<WeaponInventoryItem> WeaponPriceTable()
    {
        return new List<WeaponInventoryItem>
        {
            new WeaponInventoryItem { name = "Sword", weaponType = WeaponItemType.Sword, price = 10, quantity = 1 },
            new WeaponInventoryItem { name = "Axe", weaponType = WeaponItemType.Axe, price = 15, quantity = 1 },
            new WeaponInventoryItem { name = "Spear", weaponType = WeaponItemType.Spear, price = 20, quantity = 1 },
            new WeaponInventoryItem { name = "Sickle", weaponType = WeaponItemType.Sickle, price = 25, quantity = 1 },
            new WeaponInventoryItem { name = "Shuriken", weaponType = WeaponItemType.Shuriken, price = 5, quantity = 1 },
            new WeaponInventoryItem { name = "Sledgehammer", weaponType = WeaponItemType.Sledgehammer, price = 30, quantity = 1 },
            new WeaponInventoryItem { name = "Fire Bomb", weaponType = WeaponItemType.FireBomb, weaponElement = Element.Fire, price = 40, quantity = 1 },
        };
    }

    static List<GenericInventoryItem> ItemPriceTable()
    {
        return new List<GenericInventoryItem>
        {
            new GenericInventoryItem { name = "Health Potion", itemType = GenericItemType.HealthPotion, price = 50, maxQuantity = 5, coolDown = 3, quantity = 1 },
            new GenericInventoryItem { name = "Invulnerability Orb", itemType = GenericItemType.InvulnerabilityOrb, price = 100, maxQuantity = 3, coolDown = 10, quantity = 1 },
            new GenericInventoryItem { name = "Speed Boost", itemType = GenericItemType.SpeedBoost, price = 75, maxQuantity = 3, coolDown = 10, quantity = 1 },
        };
    }
}
