/*
 * Runs the game's scene flow from one manager object that survives scene loads. Awake keeps only
 * the first instance and subscribes it to scene-load and log events. It also builds the object
 * pools for throwables, explosions, fire and coins, and binds the Rewired input player.
 * OnSceneLoaded reads the flags isFirstTime and isNewGame to decide whether a level scene spawns a
 * fresh player, reuses the existing one, or redirects to the main menu. NewGame, GotoNextLevel,
 * GotoMainMenu and HandleGameOverCoroutine move the game between those scenes behind screen fades,
 * saving through SaveManager along the way.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

using Rewired;
using UnityEngine;
using UnityEngine.UI;


using Com.LuisPedroFonseca.ProCamera2D;
using System;

/// <summary>
/// Inspector group holding one prefab per throwable weapon. InitializeObjectPoolManager builds a
/// pool of POOL_SIZE objects from each one, and the explosion and molotov pools reuse the same
/// size.
/// </summary>
[System.Serializable]
public class ThrowableWeaponInfo
{
    public GameObject swordPrefab;

    public GameObject axePreafab;

    public GameObject lancePrefab;

    public GameObject sicklePrefab;

    public GameObject sirukenPrefab;

    public GameObject sledgehammerPrefab;

    public GameObject fireBombPrefab;

    public const int POOL_SIZE = 100;
}

/// <summary>
/// Inspector group of effect prefabs with their own pool size constant.
/// </summary>
[System.Serializable]
public class SpawnableEffectInfo
{
    public GameObject iceEffectPrefab;

    public GameObject fireEffectPreafab;

    public GameObject skullEffectPrefab;

    public const int POOL_SIZE = 100;
}

/// <summary>
/// Inspector group of character prefabs; GetPlayerCharacterPrefab picks one of these by
/// PlayableCharacter.
/// </summary>
[System.Serializable]
public class PlayableCharacterPrefabInfo
{
    public GameObject knightPrefab;

    public GameObject rangerPrefab;

    public GameObject wizardPrefab;

    public GameObject necromancerPrefab;

    public GameObject warriorPrefab;

}





/// <summary>
/// Current player's runtime data. SpawnPlayer fills PlayerController, and DestroyPlayer discards
/// the whole object, so code that dereferences it needs a new PlayerInfo assigned first.
/// </summary>
public class PlayerInfo
{
    public PlayerController PlayerController { get; set; }

    public PlayableCharacter PlayableCharacter { get; set; }

    public Sprite PlayerPortrait { get; set; }

    public HeroSaveDataInfo HeroSaveDataInfo { get; set; }
}

public class GameManager : CustomMonoBehaviour
{

    #region Constants
    /// <summary>
    /// These strings are compared against Unity tags, so each must match a tag name defined in the
    /// project exactly.
    /// </summary>
    public const string GAME_CONTROLLER_TAG = "GameController";
    public const string PLAYER_TAG = "Player";
    public const string PLAYER_ROOT_TAG = "PlayerRoot";
    public const string ENEMY_TAG = "Enemy";
    public const string LIGHT_STONE_TAG = "LightStone";
    public const string LIGHT_STONE_CONTAINER_TAG = "LightStoneContainer";


    public const string ENEMY_SPAWN_POINTS_CONTAINER_TAG = "EnemySpawnPointsContainer";
    public const string COLLECTIBLE_SPAWN_POINTS_CONTAINER_TAG = "CollectibleWeaponSpawnPointsContainer";
    public const string COLLECTIBLE_WEAPON_TAG = "CollectibleWeapon";
    public const string FINAL_RENDER_CAMERA_TAG = "FinalRenderCamera";
    public const string MAIN_CAMERA_TAG = "MainCamera";
    public const string PARTICLE_EFFECT_CONTAINER_TAG = "ParticleEffectContainer";
    public const string BREAKABLE_CONTAINER_TAG = "BreakableContainer";
    public const string RENDER_TEXTURE_RAW_IMAGE_TAG = "RenderTextureRawImage";

    public const string COIN_TAG = "Coin";
    public const string SOUL_TAG = "Soul";
    public const string HEALTH_POT_TAG = "HealthPot";
    public const string POISON_POT_TAG = "PoisonPot";
    public const string RESURRECTION_POT_TAG = "ResurrectionPot";
    public const string EXPERIENCE_POT_TAG = "ExperiencePot";
    public const string PEACE_POT_TAG = "PeacePot";
    public const string SPEED_BOOST_TAG = "SpeedBoost";
    public const string INVULNERABILITY_ORB_TAG = "InvulnerabilityOrb";

    public const string CLOUD_TAG = "Cloud";
    public const string TIMER_TAG = "Timer";
    public const string DEMOLOTION_POINT_CONTAINER_TAG = "DemolitionPointContainer";
    public const string TILE_MAP_PLATFORM_TAG = "TileMapPlatform";
    public const string TILE_MAP_BACKGROUND_DETAILS_TAG = "TileMapBackgroundDetails";
    public const string SURPRISE_BOX_TAG = "SurpriseBox";

    public const string IN_GAME_MENU_TAG = "InGameMenu";
    public const string TRAP_CONTAINER_TAG = "TrapContainer";
    public const string THORN_SINGLE_TAG = "ThornSingle";
    public const string THORN_DOUBLE_TAG = "ThornDouble";
    public const string THORN_TRIPLE_TAG = "ThornTriple";

    /// <summary>
    /// Reference resolution in pixels. GotoMainMenu divides these by 32 to place the camera.
    /// </summary>
    public const int SCREEN_WIDTH = 480;
    public const int SCREEN_HEIGHT = 270;
    public const int CELL_SIZE = 16;

    public const float GENERIC_EXP_FACTOR = 1.1f;

    #endregion

    #region 
    [Space]
    public AudioMixer audioMixer;

    [Space]
    public PlayableCharacterPrefabInfo playableCharacterPrefabInfo;

    [Space]
    public ThrowableWeaponInfo throwableWeaponInfo;

    [Space]
    public GameObject explosionEffectPrefab,
        molotovFirePrefab,
        healthPotPrefab,
        coinSmallPrefab,
        coinMediumPrefab,
        coinLargePrefab;

    [Space]
    public RawImage renderTargetImage;

    #endregion


    #region
    /// <summary>
    /// Filled by PrepareInputs from the Rewired player whose name equals PLAYER_TAG.
    /// </summary>
    private Rewired.Player playerInput;
    PlayerInfo playerInfo;

    /// <summary>
    /// Set by the first Awake only; later copies see it non-null and destroy themselves.
    /// </summary>
    private static GameManager instance = null;

    private bool isTimeSlowedDown = false;

    /// <summary>
    /// Starts true, so the first LevelTemplate load is redirected to the main menu. The first load
    /// of either the menu or a level clears it.
    /// </summary>
    private bool isFirstTime = true;

    [HideInInspector]
    [System.NonSerialized]
    public ProCamera2D cameraScript;

    /// <summary>
    /// Set by NewGame right before loading LevelTemplate, then cleared in OnSceneLoaded after the
    /// player is spawned.
    /// </summary>
    private bool isNewGame = false;

    /// <summary>
    /// Records the level scene that was open when the game started. NewGame then passes it by ref
    /// to LevelManager.NewGame.
    /// </summary>
    private string sceneNameToBeForced = null;


    #region Vector3
    /// <summary>
    /// Used both to instantiate a new player and to reposition the existing player at the start of
    /// each following level.
    /// </summary>
    private Vector3 playerSpawnPosition = new Vector3(15, 2.0f, 0);


    #endregion


    #region Integers


    #endregion

    #endregion

    #region Properties
    public static GameManager Instance
    {
        get { return instance; }
    }

    public Rewired.Player PlayerInput
    {
        get { return playerInput; }
    }

    public PlayerInfo PlayerInfo
    {
        get { return playerInfo; }
        set { playerInfo = value; }
    }

    /// <summary>
    /// One pooler per WeaponItemType, registered in InitializeObjectPoolManager.
    /// </summary>
    public ObjectPoolManager<WeaponItemType> ThrowablePoolManager { get; private set; }

    public ObjectPooler ExplosionPool { get; private set; }

    public ObjectPooler MolotovFirePool { get; private set; }
    public ObjectPooler CoinPoolSmall { get; private set; }

    public ObjectPooler CoinPoolMedium { get; private set; }

    public ObjectPooler CoinPoolLarge { get; private set; }

    public bool IsCheatEnabled { get; set; }

    /// <summary>
    /// Invoked by HandleGameOverCoroutine before its delay, so listeners react as soon as game over
    /// begins.
    /// </summary>
    public Action GameOverAction { set; get; }

    /// <summary>
    /// Read from the executing assembly's name metadata on every access.
    /// </summary>
    public Version Version
    {
        get { return Assembly.GetExecutingAssembly().GetName().Version; }
    }

    /// <summary>
    /// Exposed as 0–100 percent while the mixer stores decibels; GetVolume and SetVolume convert
    /// between the two. The name must be an exposed parameter of audioMixer.
    /// </summary>
    public float MasterVolume
    {
        get { return GetVolume("MasterVolume"); }
        set { SetVolume("MasterVolume", value); }
    }



    public float SoundTrackVolume
    {
        get { return GetVolume("SoundTrackVolume"); }
        set { SetVolume("SoundTrackVolume", value); }
    }

    public float SfxVolume
    {
        get { return GetVolume("SfxVolume"); }
        set { SetVolume("SfxVolume", value); }
    }

    #endregion

    /// <summary>
    /// Singleton setup: only the first instance survives loads and registers callbacks, and any
    /// later copy destroys its own GameObject. This keeps the sceneLoaded and log handlers from
    /// being subscribed twice.
    /// </summary>
    private void Awake()
    {
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            SceneManager.sceneLoaded += OnSceneLoaded;
            Application.logMessageReceived += LogMessageReceived;

            // Pools are built here, before any scene object can ask for a throwable or coin.
            InitializeObjectPoolManager();


            PrepareInputs();

            // The ProCamera2D sits on a child of this object, so the camera survives scene loads
            // along with it.
            cameraScript = GetComponentInChildren<ProCamera2D>();
            

        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {

        // Settings load before game data.
        SaveManager.LoadSettings();
        SaveManager.Load();

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Does nothing in the main menu. Elsewhere the flag flips even when another on-screen message
    /// is already visible; in that case the notice is just skipped.
    /// </summary>
    public void ToggleCheat()
    {
        if (SceneManager.GetActiveScene().name == Level.MainMenu.ToString())
        {
            return;
        }

        // XOR with true inverts the flag.
        IsCheatEnabled ^= true;

        if (OnScreenMessageController.Instance.IsVisible) return;

        OnScreenMessageController.Instance.Show($"Cheats are {(IsCheatEnabled ? "enabled" : "disabled")}", 0.0f, false);

        // Hides the notice after one second.
        StartCoroutine(
            RunDelayedCoroutine(
                1.0f,
                () => OnScreenMessageController.Instance.Hide(),
                true));
    }

    /// <summary>
    /// Persists progress on exit and releases ad resources.
    /// </summary>
    public void OnApplicationQuit()
    {
        SaveManager.Save();
        AdManager.Instance.FreeUpResources();
    }

    #region Setups
    /// <summary>
    /// Registers one pool per throwable type. Note the prefab-to-key pairs: lancePrefab goes to
    /// Spear and sirukenPrefab to Shuriken.
    /// </summary>
    void InitializeObjectPoolManager()
    {
        ThrowablePoolManager = new ObjectPoolManager<WeaponItemType>();

        ThrowablePoolManager.AddObjectPool(
            WeaponItemType.Sword,
            new ObjectPooler(this.throwableWeaponInfo.swordPrefab, ThrowableWeaponInfo.POOL_SIZE));

        ThrowablePoolManager.AddObjectPool(
            WeaponItemType.Axe,
            new ObjectPooler(this.throwableWeaponInfo.axePreafab, ThrowableWeaponInfo.POOL_SIZE));

        ThrowablePoolManager.AddObjectPool(
            WeaponItemType.Spear,
            new ObjectPooler(this.throwableWeaponInfo.lancePrefab, ThrowableWeaponInfo.POOL_SIZE));

        ThrowablePoolManager.AddObjectPool(
            WeaponItemType.Sickle,
            new ObjectPooler(this.throwableWeaponInfo.sicklePrefab, ThrowableWeaponInfo.POOL_SIZE));

        ThrowablePoolManager.AddObjectPool(
            WeaponItemType.Shuriken,
            new ObjectPooler(this.throwableWeaponInfo.sirukenPrefab, ThrowableWeaponInfo.POOL_SIZE));

        ThrowablePoolManager.AddObjectPool(
            WeaponItemType.Sledgehammer,
            new ObjectPooler(this.throwableWeaponInfo.sledgehammerPrefab, ThrowableWeaponInfo.POOL_SIZE));

        ThrowablePoolManager.AddObjectPool(
            WeaponItemType.FireBomb,
            new ObjectPooler(this.throwableWeaponInfo.fireBombPrefab, ThrowableWeaponInfo.POOL_SIZE));

        // Explosion and molotov fire pools are sized with the throwable pool constant; coin pools
        // use the sizes defined in CoinController.
        ExplosionPool = new ObjectPooler(
            this.explosionEffectPrefab,
            ThrowableWeaponInfo.POOL_SIZE);

        MolotovFirePool = new ObjectPooler(
            this.molotovFirePrefab,
            ThrowableWeaponInfo.POOL_SIZE);

        CoinPoolSmall = new ObjectPooler(this.coinSmallPrefab, CoinController.COIN_POOL_SMALL_SIZE);

        CoinPoolMedium = new ObjectPooler(this.coinMediumPrefab, CoinController.COIN_POOL_MEDIUM_SIZE);

        CoinPoolLarge = new ObjectPooler(this.coinLargePrefab, CoinController.COIN_POOL_LARGE_SIZE);

    }

    void PrepareInputs()
    {
        playerInput = ReInput.players.GetPlayer(PLAYER_TAG);

    }
    #endregion

    /// <summary>
    /// Ends the current level. It saves, marks the level finished, stops player effects and buffs,
    /// and checks world completion, all before fading out. After the fade,
    /// LevelManager.GotoNextLevel decides between the next level and the end-game sequence.
    /// </summary>
    public void GotoNextLevel()
    {
        // The cloud object is removed before leaving the level; HandleGameOverCoroutine does the
        // same.
        if (CloudController.Instance)
        {
            Destroy(CloudController.Instance.gameObject);
        }

        // Save the current state of the game
        SaveManager.Save();

        // Stop all particle effects
        playerInfo.PlayerController.IsLevelFinished = true;
        playerInfo.PlayerController.healthTransferEffectController.ParticleSystem.Stop();
        playerInfo.PlayerController.soulTransferEffectController.ParticleSystem.Stop();
        playerInfo.PlayerController.deathEffect.Stop();

        playerInfo.PlayerController.StopInvulnerability();
        playerInfo.PlayerController.StopSpeedBoost();

        // Check world completion
        GamePlayObserver.Instance.CheckWorldCompletionStatus();

        FadeScreenEffectController.Instance.FadeOutScreen(
            () =>
            {
                // When true, the score panel is shown, and its FinishedAction, assigned first,
                // runs another fade into either the next level or the world map. When false, the
                // current character is saved and the end-game sequence plays.
                if (LevelManager.Instance.GotoNextLevel())
                {
                    // Show score screen
                    ScreenGaugesController.Instance.ScorePanelController.FinishedAction = () =>
                    {
                        FadeScreenEffectController.Instance.StartFadeOutFadeInSequence(
                            () =>
                            {
                                SceneEffectManager.Instance.Stop(false);

                                if (LevelManager.Instance.IsWorldChanged == false)
                                {
                                    // Show top gauges and load the next or bonus stage
                                    ScreenGaugesController.Instance.GaugesStatus = GaugesStatus.InGame;

                                    // The player is kept here, so OnSceneLoaded takes the
                                    // continuing branch. That branch reuses
                                    // playerInfo.PlayerController, so the player object must still
                                    // exist after this load.
                                    LoadScene(Level.LevelTemplate);
                                }
                                else
                                {
                                    // Load the map screen
                                    DestroyPlayer();
                                    // On a world change the player is destroyed and the gauges
                                    // switch to the world map view instead of loading a scene.
                                    ScreenGaugesController.Instance.GaugesStatus = GaugesStatus.WorldMap;
                                }
                            }, 1.0f);
                    };

                    // Set after FinishedAction is assigned, so the panel has its callback ready
                    // when it appears.
                    ScreenGaugesController.Instance.GaugesStatus = GaugesStatus.ScorePanel;
                }
                else
                {

                    SaveManager.SaveCurrentCharacter();

                    GamePlayObserver.Instance.FirstCompleteSingleMode = true;

                    EndGameController.Instance.PlayEndGameSequence();
                }


            }, 1.0f);
    }

    /// <summary>
    /// The enum member's name must equal the scene name in the build settings.
    /// </summary>
    public void LoadScene(Level level)
    {
        SceneManager.LoadScene(level.ToString());
    }

    /// <summary>
    /// Spawning stops before the reload. Enum.Parse throws if the active scene's name is not a
    /// Level member.
    /// </summary>
    public void RestartScene()
    {
        // Stop all spawning
        StopAllSpawnings();

        LoadScene((Level)Enum.Parse(typeof(Level), SceneManager.GetActiveScene().name));

    }

    /// <summary>
    /// Mirrors Unity log output into Logger. Error, Warning and Log keep only the message, and
    /// Exception also gets the stack trace after " --&gt; ". Assert has no case, so it is not
    /// recorded.
    /// </summary>
    void LogMessageReceived(string condition, string stackTrace, LogType logType)
    {
        switch (logType)
        {
            case LogType.Error:
            case LogType.Warning:
            case LogType.Log:

                Logger.AddLogToInnerList(logType, condition);

                break;
            case LogType.Exception:

                // Format each exception properly to see it with stack trace
                Logger.AddLogToInnerList(logType, condition + " --> " + stackTrace);

                break;
        }

    }
    /// <summary>
    /// Central reaction to every scene load. The main menu fades in with its theme; other scenes
    /// except LevelTemplate are ignored; LevelTemplate either starts play or, on the very first
    /// load, redirects to the main menu.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        // Guards against a duplicate manager whose subscription might still run.
        if (instance != this)
        {
            return;
        }

        if (scene.name == Level.MainMenu.ToString())
        {
            isFirstTime = false;


            // The fade-out delay is 0, so the menu gauges, theme and fade-in follow at once.
            FadeScreenEffectController.Instance.FadeOutScreen(
                () =>
                {
                    ScreenGaugesController.Instance.InGameMenuLocked = false;

                    ScreenGaugesController.Instance.GaugesStatus = GaugesStatus.MainMenu;

                    SoundTrackManager.Instance.PlayMenuTheme();

                    FadeScreenEffectController.Instance.FadeInScreen();
                }, 0.0f);

            return;
        }

        if (scene.name != Level.LevelTemplate.ToString())
        {
            return;
        }

        if (!isFirstTime)
        {
            // The level is prepared before the player is spawned or moved, so the spawn happens in
            // a ready level.
            LevelManager.Instance.PrepareLevel();


            if (isNewGame)
            {
                isNewGame = false;

                // Spawn the player
                SpawnPlayer();
                // A newly spawned player must be registered with the camera; a continuing player
                // stays a target.
                cameraScript.AddCameraTarget(playerInfo.PlayerController.transform, 1f, 1f, 0f, default(Vector2));
            }
            else
            {
                // Set player's position
                playerInfo.PlayerController.transform.position = playerSpawnPosition;

                // Determine if the player is in the light stone
                playerInfo.PlayerController.HandleExitLightStone();

                // Update the gauges
                playerInfo.PlayerController.GaugeController.UpdateCoins();

                // Enable the input processing
                playerInfo.PlayerController.IsInputEnabled.SetState(true);

            }

            // Show level number
            ShowWorldInfoMessage();

            // Start music
            SoundTrackManager.Instance.PlaySceneMainTheme();

            // Set the efect state
            SceneEffectManager.Instance.Play();
            
            // Start all spawnings
            StartAllSpawnings();

            // Clears the flag GotoNextLevel set, only after music, effects and spawning have
            // restarted.
            playerInfo.PlayerController.IsLevelFinished = false;

        }
        else
        {
            // Runs when the game starts directly in LevelTemplate: the scene name is remembered
            // and the game goes to the main menu instead of playing.
            isFirstTime = false;

            // Force the scene
            sceneNameToBeForced = SceneManager.GetActiveScene().name;

            
            // Load the main menu scene
            GotoMainMenu();
        }

    }

    private void SetIsLevelFinished()
    {
        playerInfo.PlayerController.IsLevelFinished = false;
    }

    /// <summary>
    /// Shows the world name and a 1-based level number, so LevelIndexInTheWorld 0 reads "Level 1".
    /// The in-game menu stays locked while the message is up. After 1.5 s it unlocks, unless this
    /// is level index 0 and the tutorial has not been played.
    /// </summary>
    void ShowWorldInfoMessage()
    {

        ScreenGaugesController.Instance.InGameMenuLocked = true;

        OnScreenMessageController.Instance.Show(
            $"<size=16>{LevelManager.Instance.CurrentWorld.name}</size>\n\n<size=14><color=#E5CB9C>Level {LevelManager.Instance.LevelIndexInTheWorld + 1}</color></size>", 0.0f, false);

        StartCoroutine(RunDelayedCoroutine(
            1.5f,
            () =>
            {
                OnScreenMessageController.Instance.Hide();

                ScreenGaugesController.Instance.InGameMenuLocked = LevelManager.Instance.LevelIndex == 0 && !GamePlayObserver.Instance.IsTutorialPlayed;

            },
            false));

    }

    /// <summary>
    /// Seeds the level randomizer with a value in [0, int.MaxValue), since the integer Random.Range
    /// excludes its upper bound. isNewGame is set before the scene loads so that OnSceneLoaded
    /// spawns a player.
    /// </summary>
    public void NewGame()
    {
        // Create a new randomizer for the game
        LevelManager.Instance.CreateRandomizer(UnityEngine.Random.Range(0, int.MaxValue));

        isNewGame = true;

        LevelManager.Instance.NewGame(ref sceneNameToBeForced);

        LoadScene(Level.LevelTemplate);

    }

    public void StartAllSpawnings()
    {
        EnemySpawnManager.Instance.StartSpawning();

    }

    public void StopAllSpawnings()
    {
        EnemySpawnManager.Instance.StopSpawning();
    }

    /// <summary>
    /// Starts game over with a 3-second delay before the game over text.
    /// </summary>
    public void OnAnyPlayerDied()
    {
        StartCoroutine(
            HandleGameOverCoroutine(null, 3f, true));
    }

    /// <summary>
    /// Needs playerInfo with PlayableCharacter already set. The PlayerController is looked up in
    /// the spawned hierarchy and stored back into playerInfo.
    /// </summary>
    private GameObject SpawnPlayer()
    {
        var playerCharacterPrefab =
            GetPlayerCharacterPrefab(playerInfo.PlayableCharacter);

        var player = Instantiate(playerCharacterPrefab, playerSpawnPosition,
            Quaternion.identity);

        var playerController = player.GetComponentInChildren<PlayerController>();

        playerInfo.PlayerController = playerController;

        return player;
    }

    /// <summary>
    /// Any value without its own case, including None, falls to the knight. The result is null if
    /// the chosen inspector slot is empty.
    /// </summary>
    private GameObject GetPlayerCharacterPrefab(PlayableCharacter playableCharacter)
    {
        GameObject playerCharacterPrefab = null;

        switch (playableCharacter)
        {
            case PlayableCharacter.Knight:
            default:
                playerCharacterPrefab = this.playableCharacterPrefabInfo.knightPrefab;
                break;

            case PlayableCharacter.Ranger:
                playerCharacterPrefab = this.playableCharacterPrefabInfo.rangerPrefab;
                break;

            case PlayableCharacter.Wizard:
                playerCharacterPrefab = this.playableCharacterPrefabInfo.wizardPrefab;
                break;

            case PlayableCharacter.Necromancer:
                playerCharacterPrefab = this.playableCharacterPrefabInfo.necromancerPrefab;
                break;

            case PlayableCharacter.Warrior:
                playerCharacterPrefab = this.playableCharacterPrefabInfo.warriorPrefab;
                break;

        }

        return playerCharacterPrefab;
    }

    /// <summary>
    /// Destroys the parent of the controller's transform, so the controller must sit on a child of
    /// the player root. playerInfo is cleared even when nothing was destroyed.
    /// </summary>
    public void DestroyPlayer()
    {
        if (playerInfo != null)
        {
            if (playerInfo.PlayerController)
            {
                Destroy(playerInfo.PlayerController.transform.parent.gameObject);
            }
        }

        playerInfo = null;

    }

    /// <summary>
    /// Saves, resets coins collected in the level, and snaps the camera home before the fade
    /// sequence. The actual scene switch happens inside the fade callback.
    /// </summary>
    public void GotoMainMenu()
    {
        SaveManager.Save();

        // Reset in level collected coins
        CurrencyManager.Instance.ResetInLevelCollectedCoins();

        // Go back to the initial position
        var cw = 32;

        float map_width = SCREEN_WIDTH;
        float map_height = SCREEN_HEIGHT;

        // With cw 32 this is (480/32, 270/32) = (15, 8.4375).
        cameraScript.MoveCameraInstantlyToPosition(new Vector2(map_width / cw, map_height / cw));

        FadeScreenEffectController.Instance.StartFadeOutFadeInSequence(
            () =>
            {
                OnScreenMessageController.Instance.Hide();

                GameOverTextController.Instance.Hide();

                SceneEffectManager.Instance.Stop(false);

                ScreenGaugesController.Instance.GaugesStatus = GaugesStatus.MainMenu;

                StopAllSpawnings();

                DestroyPlayer();

                FadeBackgroundEffectController.Instance.Hide();

                ScreenGaugesController.Instance.InGameMenuLocked = false;

                // Loading MainMenu triggers the menu branch of OnSceneLoaded, which fades the
                // screen back in.
                LoadScene(Level.MainMenu);
            }, 1.0f, LevelManager.Instance.IsThisLastLevel, false);


    }

    /// <summary>
    /// Returns false for None or an already unlocked character, and true after saving an unlocked
    /// record. list[0] relies on LoadCharacters adding one entry for the single requested
    /// character.
    /// </summary>
    public bool UnlockCharacter(PlayableCharacter unlockableCharacter)
    {
        if (unlockableCharacter == PlayableCharacter.None) return false;

        var list = new List<HeroSaveDataInfo>();

        SaveManager.LoadCharacters(new PlayableCharacter[] { unlockableCharacter },
            list);

        if (!list[0].IsLocked) return false;

        SaveManager.SaveCharacter(new HeroSaveDataInfo(unlockableCharacter) { IsLocked = false });

        return true;
    }

    /// <summary>
    /// Converts mixer decibels to percent with 10^(dB/20)·100. For example, 0 dB gives 100, and -6
    /// dB gives about 0.501, which is 50.1.
    /// </summary>
    private float GetVolume(string name)
    {
        float value;
        audioMixer.GetFloat(name, out value);

        var linearValue = Mathf.Pow(10, value / 20.0f);

        return linearValue * 100f;
    }

    /// <summary>
    /// Converts a 0–100 percent to decibels with 20·log10(v/100). For example, 50 gives about -6.02
    /// dB and 100 gives 0 dB. Zero maps to -144 dB because log10(0) is negative infinity.
    /// </summary>
    private void SetVolume(string name, float value)
    {
        float scaledValue = 0.0f;

        if (value != 0)
        {
            // Good enough!
            scaledValue = 20.0f * Mathf.Log10(value / 100f);
        }
        else
        {
            scaledValue = -144f;
        }

        audioMixer.SetFloat(name, scaledValue);

    }

    /// <summary>
    /// Game over sequence: it zeroes the player's gauges, disables light stone damage, spawning and
    /// camera targets, and locks the menu. Then it notifies listeners, waits, shows the text and
    /// theme, waits for a tap or click, and returns to the main menu. playerInfo must be set when
    /// it starts.
    /// </summary>
    public IEnumerator HandleGameOverCoroutine(Action operationCompleted = null, float delay = 0f, bool darkenBackground = false)
    {
        TouchItemStateController.Instance.ResetToDefaults();
        TouchItemStateController.Instance.gameObject.SetActive(false);

        if (CloudController.Instance)
        {
            Destroy(CloudController.Instance.gameObject);
        }

        // Set the player's health and soul values to 0
        var playerController = playerInfo.PlayerController;
        // Health and soul are forced to 0, and UpdateAll refreshes the on-screen gauges to match.
        playerController.CharacterProperties.Health = 0;
        playerController.CharacterProperties.Soul = 0;
        playerController.GaugeController.UpdateAll();

        // Stop all light stones
        LightStoneContainerController.Instance.lightStoneControllerList.ForEach(x => x.IsDamageEnabled = false);

        // Stop all spawnings
        StopAllSpawnings();

        // Remove all camera targets
        cameraScript.RemoveAllCameraTargets(0f);

        // Disable the in game menu button
        ScreenGaugesController.Instance.InGameMenuLocked = true;

        GameOverAction?.Invoke();

        if (delay > 0.0f)
        {
            // Skipped when delay is 0, so the text appears in the same frame.
            yield return WaitForSecondsCoroutine(delay);
        }

        // Show game over text
        GameOverTextController.Instance.Show();
        SoundTrackManager.Instance.PlayGameOverTheme();

        // Polls each frame until a touch is present or the left mouse button is held.
        yield return new WaitUntil(() => ReInput.touch.touchCount > 0 || Input.GetMouseButton(0));

        // An interstitial ad is shown only if one has already loaded; otherwise the flow continues
        // without it.
        if (AdManager.Instance.IsInterstitialAdLoaded)
        {
            AdManager.Instance.ShowInterstitialAd();
        }

        SoundTrackManager.Instance.FadeInAudioSource.loop = true;

        // The caller's callback runs before the return to the main menu, which saves and reloads
        // the menu scene.
        operationCompleted?.Invoke();

        GotoMainMenu();

    }


}
