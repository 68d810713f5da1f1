/*
 * Drives the hero chooser panel. Each time the panel is enabled, it reloads every hero's save
 * record, copies the lock flags onto the switcher's heroes and goes back to the Knight.
 * SwitchToCharacter fills in the level text, the four stat texts, the button states and the
 * special-power panel for one hero. Per-hero display data sits in a dictionary that Start builds
 * from ScreenGaugesController's portraits. A hero can be shown only if it has a portrait, a
 * special-power panel item and a save record. The reset handler asks for confirmation, saves a
 * fresh unlocked level-1 record and shows the hero again.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Rewired.ComponentControls;
using UnityEngine;
using UnityEngine.UI;

public class HeroInfoPanelController : CustomMonoBehaviour
{
    [Header("References:")]
    public Text damage;
    public Text health;
    public Text magic;
    public Text speed;
    public TextMeshProUGUI selectedHeroLevelText;
    public HeroSwitcherSystemController heroSwitcherSystemController;
    public TouchButton newCharacterButton;
    public TouchButton startButton;

    [Space]
    public List<PlayableCharacterSpecialPowerInfoPanelItem> playableCharacterSpecialPowerInfoPanelItemList;

    /// <summary>
    /// Holds one record per switcher hero and is refilled by LoadCharacters. SwitchToCharacter and
    /// OnEnable look records up by character.
    /// </summary>
    private List<HeroSaveDataInfo> heroSaveDataInfoList = new List<HeroSaveDataInfo>();
    private PlayableCharacter currentPlayableCharacter;
    private PlayableCharacter previousPlayableCharacter;
    private static HeroInfoPanelController instance;
    /// <summary>
    /// Stays null until Start runs on the first registered panel. Entries persist between switches,
    /// so saved overrides stay until a reset replaces them.
    /// </summary>
    private Dictionary<PlayableCharacter, PlayerCharacterAttributesInfo> playerCharacterAttributesInfoDict;

    public PlayableCharacter CurrentPlayableCharacter { get { return currentPlayableCharacter; } }
    public List<HeroSaveDataInfo> HeroSaveDataInfoList { get { return heroSaveDataInfoList; } }

    private void Awake()
    {
        // Only the first panel to wake registers itself, and only that panel builds the dictionary
        // in Start.
        if (!instance)
        {
            instance = this;
        }
    }

    void OnEnable()
    {
        LoadCharacters();
        foreach (SelectableHeroController hero in heroSwitcherSystemController.heroes)
        {
            // Find returns null when a switcher hero has no loaded record, so every hero needs a
            // save record or this line throws.
            hero.isLocked = heroSaveDataInfoList.Find(x => x.PlayableCharacter == hero.playableCharacter).IsLocked;
        }
        Reset();
    }

    private void Start()
    {
        if (instance == this)
        {
            InitializePlayerAttributesInfoList();
        }
    }

    public void InitializePlayerAttributesInfoList()
    {
        // Add throws if two portraits share a character. Find returns null, and the call then
        // throws, when a character has no special-power panel item.
        playerCharacterAttributesInfoDict = new Dictionary<PlayableCharacter, PlayerCharacterAttributesInfo>();
        for (int i = 0; i < ScreenGaugesController.Instance.playerPortraits.Length; i++)
        {
            var playerPortrait = ScreenGaugesController.Instance.playerPortraits[i];
            playerCharacterAttributesInfoDict.Add(playerPortrait.playableCharacter,
                new PlayerCharacterAttributesInfo(
                    new PlayerCharacterAttributes(playerPortrait.playableCharacter),
                    playerPortrait.portraitImage,
                    playableCharacterSpecialPowerInfoPanelItemList.Find(x => x.playableCharacter == playerPortrait.playableCharacter).specialPowerInfoPanel)
            );
        }

        // On the first enable this switch shows the Knight, because Reset skipped it while the
        // dictionary was still null.
        SwitchToCharacter(PlayableCharacter.Knight);
    }

    public void LoadCharacters()
    {
        // Clearing first stops records from piling up across enables. SaveManager fills this list
        // for the switcher's characters.
        heroSaveDataInfoList.Clear();
        SaveManager.LoadCharacters(heroSwitcherSystemController.heroes.Select(x => x.playableCharacter).ToArray(), heroSaveDataInfoList);
    }

    private void Reset()
    {
        // Setting previous to the Knight and hiding every special-power panel means the next
        // switch has no stale panel to hide.
        previousPlayableCharacter = PlayableCharacter.Knight;
        playableCharacterSpecialPowerInfoPanelItemList.ForEach(x => x.specialPowerInfoPanel.SetActive(false));

        // On the first enable, OnEnable runs before Start, so the dictionary is still null here
        // and Start does the switch instead.
        if (playerCharacterAttributesInfoDict != null)
        {
            SwitchToCharacter(PlayableCharacter.Knight);
        }
    }

    public void SwitchToCharacter(PlayableCharacter playableCharacter)
    {
        currentPlayableCharacter = playableCharacter;
        // The save record gives the lock state and the saved stats. The cached entry gives what is
        // shown.
        var heroSaveDataInfo = heroSaveDataInfoList.Find(x => x.PlayableCharacter == playableCharacter);
        PlayerCharacterAttributesInfo heroInfo = playerCharacterAttributesInfoDict[playableCharacter];

        startButton.interactable = !heroSaveDataInfo.IsLocked;
        // Saved values override the cached ones only for an unlocked hero above level 1. For
        // example, a level-3 record copies its level and its four stats into the cache. A locked
        // or level-1 hero keeps the cached values and hides the new-character button.
        if (!heroSaveDataInfo.IsLocked && heroSaveDataInfo.Level > 1)
        {
            newCharacterButton.interactable = true;
            newCharacterButton.visible = true;

            heroInfo.CharacterLevel = heroSaveDataInfo.Level;
            heroInfo.PlayerCharacterAttributes.OverrideAttributes(
                heroSaveDataInfo.Damage,
                heroSaveDataInfo.Health,
                heroSaveDataInfo.Magic,
                heroSaveDataInfo.Speed);
        }
        else
        {
            newCharacterButton.interactable = false;
            newCharacterButton.visible = false;
        }

        // Texts are read from the cached entry after any override, so they match what was just
        // copied.
        selectedHeroLevelText.text = "Level " + heroInfo.CharacterLevel.ToString();
        damage.text = heroInfo.PlayerCharacterAttributes.Damage.ToString();
        health.text = heroInfo.PlayerCharacterAttributes.Health.ToString();
        magic.text = heroInfo.PlayerCharacterAttributes.Magic.ToString();
        speed.text = heroInfo.PlayerCharacterAttributes.Speed.ToString();
        heroInfo.SpecialPowerInfoPanel.SetActive(true);

        // The new panel is shown first. Picking the same hero again hides nothing, so its panel
        // stays visible.
        if (playableCharacter != previousPlayableCharacter)
        {
            PlayerCharacterAttributesInfo previousHeroInfo = playerCharacterAttributesInfoDict[previousPlayableCharacter];
            previousHeroInfo.SpecialPowerInfoPanel.SetActive(false);
        }
        previousPlayableCharacter = playableCharacter;
    }

    public void OnResetCharacterButtonDown()
    {
        // Only the YES action is given. It replaces the save with a default record marked
        // unlocked, reloads all records and then clears the cached overrides so the display drops
        // them.
        PromptDialogController.Instance.Show("This character will be reset! You can't take this action back!\n\nAre you sure?", DialogType.Question, "YES", "NO", "OK",
            () =>
            {
                HeroSaveDataInfo heroSaveDataInfo = new HeroSaveDataInfo(currentPlayableCharacter) { IsLocked = false };
                SaveManager.SaveCharacter(heroSaveDataInfo);
                LoadCharacters();

                PlayerCharacterAttributesInfo characterAttributesInfo = playerCharacterAttributesInfoDict[currentPlayableCharacter];
                // Level must go back to 1 by hand, because SwitchToCharacter only overrides the
                // cache for heroes above level 1.
                characterAttributesInfo.CharacterLevel = 1;
                // The cache takes the new record's attributes object, which holds that character's
                // defaults from its constructor.
                characterAttributesInfo.PlayerCharacterAttributes = heroSaveDataInfo.PlayerCharacterAttributes;
                SwitchToCharacter(currentPlayableCharacter);
            });
    }

    /// <summary>
    /// Display cache for one hero: its attributes object, portrait, special-power panel and shown
    /// level, which starts at 1.
    /// </summary>
    private class PlayerCharacterAttributesInfo
    {

        public PlayerCharacterAttributesInfo(PlayerCharacterAttributes playerCharacterAttributes, Sprite portrait, GameObject specialPowerInfoPanel)
        {
            PlayerCharacterAttributes = playerCharacterAttributes;
            Portrait = portrait;
            SpecialPowerInfoPanel = specialPowerInfoPanel;
            CharacterLevel = 1;
        }

        public PlayerCharacterAttributes PlayerCharacterAttributes { get; set; }
        public Sprite Portrait { get; private set; }
        public GameObject SpecialPowerInfoPanel { get; private set; }
        public int CharacterLevel { get; set; }
    }
}

[System.Serializable]
public class PlayableCharacterSpecialPowerInfoPanelItem
{
    public PlayableCharacter playableCharacter;
    public GameObject specialPowerInfoPanel;
}

/// <summary>
/// Save record for one hero. The constructor sets defaults: only the Knight starts unlocked, the
/// level is 1, and the four stats are copied from a new PlayerCharacterAttributes for that
/// character.
/// </summary>
public class HeroSaveDataInfo
{
    public HeroSaveDataInfo(PlayableCharacter playableCharacter)
    {
        PlayableCharacter = playableCharacter;
        IsLocked = !(playableCharacter == PlayableCharacter.Knight);
        PlayerCharacterAttributes = new PlayerCharacterAttributes(playableCharacter);
        Level = 1;
        Damage = PlayerCharacterAttributes.Damage;
        Health = PlayerCharacterAttributes.Health;
        Magic = PlayerCharacterAttributes.Magic;
        Speed = PlayerCharacterAttributes.Speed;
    }

    public PlayableCharacter PlayableCharacter { get; private set; }
    public PlayerCharacterAttributes PlayerCharacterAttributes { get; private set; }
    public bool IsLocked { get; set; }
    public int Level { get; set; }
    public int Damage { get; set; }
    public int Health { get; set; }
    public int Magic { get; set; }
    public int Speed { get; set; }
}
