/*
 * Keeps a single persistent instance that switches the game's UI screens. Setting GaugesStatus
 * deactivates the eight screen objects, switches player input and soundtrack focus, activates the
 * objects for the new status and records the previous one. Update turns the menu and cancel
 * buttons into ToggleMenu and Back calls, depending on the current screen. Back follows a fixed
 * parent table, where a MainMenu parent becomes InGameMenu while a player exists, and falls back
 * to the previously set status for screens without a parent. It also maps playable characters to
 * portrait sprites for the gauges and the score panel.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

/// <summary>
/// Controls the Screen UI of the game
/// </summary>
public class ScreenGaugesController : CustomMonoBehaviour
{
    [Space]
    public GameObject mainMenu;
    public GameObject worldMap;
    public GameObject heroChooserMenu;
    public GameObject inGameMenu;
    public GameObject options;
    public GameObject playerGauges;
    public GameObject scorePanel;
    public GameObject market;
    public GameObject touchController;
    public GameObject pauseButton;
    [Space]
    public PlayerPortrait[] playerPortraits;

    private GaugesStatus currentGaugesStatus;
    /// <summary>
    /// Target of Back for statuses that have no entry in the parent table.
    /// </summary>
    private GaugesStatus previousGaugesStatus;
    private PlayerGaugesController playerGaugesController;
    /// <summary>
    /// Child-to-parent map used by Back and IsMainMenu; a status missing from it yields the enum's
    /// default value, which both compare against None.
    /// </summary>
    private Dictionary<GaugesStatus, GaugesStatus> parentStatusDict = new Dictionary<GaugesStatus, GaugesStatus>();

    private static ScreenGaugesController instance;

    public GaugesStatus GaugesStatus
    {
        get
        {
            return currentGaugesStatus;
        }

        set
        {
            // Every screen is hidden first, so only the screen for the new status is turned on
            // below.
            mainMenu.SetActive(false);
            worldMap.SetActive(false);
            inGameMenu.SetActive(false);
            heroChooserMenu.SetActive(false);
            playerGauges.SetActive(false);
            options.SetActive(false);
            scorePanel.SetActive(false);
            market.SetActive(false);

            // InGame re-enables input with the Menu reason; any other status disables it only
            // while a player exists, and moves the soundtrack to the background.
            if (value == GaugesStatus.InGame)
            {
                SoundTrackManager.Instance.SendToForeground();

                if (GameManager.Instance.PlayerInfo.PlayerController)
                {
                    GameManager.Instance.PlayerInfo.PlayerController.IsInputEnabled.SetState(true, CallReason.Menu);
                }
            }
            else
            {
                if (IsInGame && GameManager.Instance.PlayerInfo.PlayerController)
                {
                    GameManager.Instance.PlayerInfo.PlayerController.IsInputEnabled.SetState(false, CallReason.Menu);
                }

                SoundTrackManager.Instance.SendToBackground();
            }

            // Cases that leave touchController or pauseButton alone keep their earlier state; for
            // example, Options keeps whatever the previous screen set.
            switch (value)
            {
                case GaugesStatus.MainMenu:
                    pauseButton.SetActive(false);
                    mainMenu.SetActive(true);
                    playerGaugesController.statsPanelController.CancelRequest();
                    if (TouchItemStateController.Instance)
                    {
                        TouchItemStateController.Instance.ResetToDefaults();
                        TouchItemStateController.Instance.gameObject.SetActive(false);
                    }
                    break;
                case GaugesStatus.WorldMap:
                    touchController.SetActive(false);
                    pauseButton.SetActive(false);
                    worldMap.SetActive(true);
                    break;
                case GaugesStatus.HeroChooserMenu:
                    pauseButton.SetActive(false);
                    heroChooserMenu.SetActive(true);
                    break;
                case GaugesStatus.InGameMenu:
                    touchController.SetActive(false);
                    pauseButton.SetActive(false);
                    inGameMenu.SetActive(true);
                    break;
                case GaugesStatus.InGame:
                    touchController.SetActive(true);
                    pauseButton.SetActive(true);
                    playerGauges.SetActive(true);
                    break;
                case GaugesStatus.Options:
                    options.SetActive(true);
                    break;
                case GaugesStatus.ScorePanel:
                    touchController.SetActive(false);
                    pauseButton.SetActive(false);
                    scorePanel.SetActive(true);
                    break;
                case GaugesStatus.Market:
                    touchController.SetActive(false);
                    market.SetActive(true);
                    break;
            }


            // Recorded even when value equals the current status, so setting the same status twice
            // makes previous equal current.
            previousGaugesStatus = currentGaugesStatus;
            currentGaugesStatus = value;
        }
    }

    public bool IsInGame
    {
        get
        {
            // Unity object truthiness: the controller must exist and not be destroyed.
            return GameManager.Instance.PlayerInfo != null && GameManager.Instance.PlayerInfo.PlayerController;
        }
    }

    public ScorePanelController ScorePanelController { get; private set; }

    public bool IsMainMenu
    {
        get
        {
            var parentStatus = GetParentGaugesStatus();

            // Also true whenever the parent lookup for the current status returns None, not only
            // on the main menu itself.
            return currentGaugesStatus == GaugesStatus.MainMenu || parentStatus == GaugesStatus.None;
        }
    }

    public bool InGameMenuLocked { get; set; }

    public static ScreenGaugesController Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        // The first instance survives scene loads and later duplicates destroy themselves, so the
        // references found here belong to that first instance.
        if (!instance)
        {
            instance = this;
            // Inactive children are included, so the score panel is found even while disabled.
            ScorePanelController = scorePanel.GetComponentInChildren<ScorePanelController>(true);

            playerGaugesController = GetComponentInChildren<PlayerGaugesController>(true);

            InitParentStatusDictionary();

            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void InitParentStatusDictionary()
    {
        // WorldMap and Options lead back to MainMenu, and HeroChooserMenu leads back to WorldMap.
        parentStatusDict.Add(GaugesStatus.WorldMap, GaugesStatus.MainMenu);
        parentStatusDict.Add(GaugesStatus.HeroChooserMenu, GaugesStatus.WorldMap);
        parentStatusDict.Add(GaugesStatus.Options, GaugesStatus.MainMenu);
    }

    public void ResetPlayerGauge()
    {
        playerGaugesController.gameObject.SetActive(GameManager.Instance.PlayerInfo != null);
    }

    void Update()
    {
        // In game, the menu button opens the in-game menu; in the in-game menu, cancel or menu
        // closes it; other screens use cancel for Back.
        if (GaugesStatus == GaugesStatus.InGame)
        {
            if (GameManager.Instance.PlayerInput.GetButtonDown("UiMenu"))
            {
                ToggleMenu();
            }
        }
        else if (GaugesStatus == GaugesStatus.InGameMenu)
        {
            var playerInput = GameManager.Instance.PlayerInput;

            if (playerInput.GetButtonDown("UiCancel") || playerInput.GetButtonDown("UiMenu"))
            {
                ToggleMenu();
            }
        }
        else
        {
            // The score panel ignores cancel, so it can only be left through its own buttons; the
            // main menu has no screen to go back to (its own cancel quits).
            if (GameManager.Instance.PlayerInput.GetButtonDown("UiCancel")
              && GaugesStatus != GaugesStatus.ScorePanel && GaugesStatus != GaugesStatus.MainMenu)
            {
                Back();
            }
        }
    }

    public void Back()
    {
        var parentStatus = GetParentGaugesStatus();

        if (parentStatus == GaugesStatus.None)
        {
            // Screens without a parent return to the status set before them; for example, Market
            // opened from ScorePanel goes back to ScorePanel.
            parentStatus = previousGaugesStatus;
        }

        GaugesStatus = parentStatus;
    }

    private GaugesStatus GetParentGaugesStatus()
    {
        GaugesStatus parentStatus;
        parentStatusDict.TryGetValue(currentGaugesStatus, out parentStatus);

        // While a player exists, screens whose parent is the main menu go back to the in-game menu
        // instead.
        if (parentStatus == GaugesStatus.MainMenu && IsInGame)
        {
            return GaugesStatus.InGameMenu;
        }
        else
        {
            return parentStatus;
        }
    }

    public void ToggleMenu()
    {
        if (!InGameMenuLocked)
        {
            // The direction depends on whether the in-game menu object is active; nothing happens
            // while InGameMenuLocked is set.
            if (inGameMenu.activeSelf)
            {
                GaugesStatus = GaugesStatus.InGame;
            }
            else
            {
                GaugesStatus = GaugesStatus.InGameMenu;
            }
        }
    }

    public PlayerGaugesController GetPlayerGaugesController()
    {
        // Assigns the current player info and its portrait before returning the shared controller;
        // FirstOrDefault gives a null sprite if no entry matches.
        playerGaugesController.PlayerInfo = GameManager.Instance.PlayerInfo;

        playerGaugesController.PlayerInfo.PlayerPortrait = playerPortraits.Where(x => x.playableCharacter
        == playerGaugesController.PlayerInfo.PlayableCharacter).Select(x => x.portraitImage).FirstOrDefault();

        playerGaugesController.portraitImage.sprite = playerGaugesController.PlayerInfo.PlayerPortrait;
        playerGaugesController.portraitImage.SetNativeSize();

        return playerGaugesController;
    }
}

[Serializable]
public class PlayerPortrait
{
    public PlayableCharacter playableCharacter;
    public Sprite portraitImage;
}
