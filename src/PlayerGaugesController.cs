/*
 * Drives the player HUD. Health, soul and experience are shown as image fill amounts clamped to
 * 0–1, alongside level and coin texts and a red portrait at zero health. The controller also wires
 * the inventory slot cells to InventoryManager slots and opens the stats panel for level-up
 * upgrades. PlayerInfo must be set before any update or upgrade method runs.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class PlayerGaugesController : MonoBehaviour
{
    [Header("References:")]
    public Image healthImage;
    public Image soulImage;
    public Image expImage;
    public Image portraitImage;
    public TextMeshProUGUI levelText;
    public TextMeshProUGUI coinText;

    [Space]
    public List<GaugeInventorySlotItemController> gaugeSlotItemControllers;

    [Space] public StatsPanelController statsPanelController;

    /// <summary>
    /// Ensures the slot cells are wired only once. Later calls to InventoryGaugeSlots setup do
    /// nothing, even if the inventory changes.
    /// </summary>
    private bool areInventorySlotControllersInitialized;

    public PlayerInfo PlayerInfo { get; set; }

    public string LevelText
    {
        get => levelText.text;
        set => levelText.text = value;
    }

    private float HealthRatio
    {
        get { return healthImage.fillAmount; }
        set { healthImage.fillAmount = value; }
    }

    private float SoulRatio
    {
        get { return soulImage.fillAmount; }
        set { soulImage.fillAmount = value; }
    }

    private float ExpRatio
    {
        get { return expImage.fillAmount; }
        set { expImage.fillAmount = value; }
    }

    private void Awake()
    {
        // The stats panel starts hidden and only RequestUpgrade shows it.
        statsPanelController.gameObject.SetActive(false);
    }

    public void UpdateHealth()
    {
        var currentHealth = PlayerInfo.PlayerController.CharacterProperties.Health;
        var maxHealth = PlayerInfo.PlayerController.CharacterProperties.HealthMax;

        // The portrait turns red at zero or negative health and is white otherwise.
        if (currentHealth <= 0)
        {
            portraitImage.color = Color.red;
        }
        else
        {
            portraitImage.color = Color.white;
        }

        var ratio = GetFillRatio(currentHealth, maxHealth);

        // Writes the fill only when it differs beyond float tolerance from the current value.
        if (!Mathf.Approximately(ratio, HealthRatio))
        {
            HealthRatio = ratio;
        }
    }

    public void UpdateSoul()
    {
        var currentSoul = PlayerInfo.PlayerController.CharacterProperties.Soul;
        var maxSoul = PlayerInfo.PlayerController.CharacterProperties.SoulMax;

        var ratio = GetFillRatio(currentSoul, maxSoul);

        if (!Mathf.Approximately(ratio, SoulRatio))
        {
            SoulRatio = ratio;
        }
    }

    public void UpdateExp()
    {
        // The bar shows Exp divided by RequiredExp for the current level.
        var maxExp = PlayerInfo.PlayerController.PlayerExpInfo.RequiredExp;
        var currentExp = PlayerInfo.PlayerController.PlayerExpInfo.Exp;
        var ratio = GetFillRatio(currentExp, maxExp);

        if (!Mathf.Approximately(ratio, ExpRatio))
        {
            ExpRatio = ratio;
        }
    }

    public void UpdateLevel()
    {
        levelText.text = PlayerInfo.PlayerController.PlayerExpInfo.Level.ToString();
    }

    public void UpdateCoins()
    {
        coinText.text = CurrencyManager.Instance.Coins.ToString();
    }

    public void UpdateAll()
    {
        UpdateHealth();
        UpdateSoul();
        UpdateExp();
        UpdateLevel();
        UpdateCoins();
    }

    public void InitializeInventoryGaugeSlots()
    {
        if (!areInventorySlotControllersInitialized)
        {
            var inventorySlots = InventoryManager.Instance.InventorySlots;

            // Pairs slot i with cell i, so the cell list needs at least as many entries as there
            // are slots. Each slot is assigned before Initialize, which records it as the cell's
            // real slot.
            for (var i = 0; i < inventorySlots.Count; i++)
            {
                var inventorySlot = inventorySlots[i];
                var gaugeInventorySlotItemController = gaugeSlotItemControllers[i];
                gaugeInventorySlotItemController.InventorySlot = inventorySlot;
                gaugeInventorySlotItemController.Initialize();
            }

            areInventorySlotControllersInitialized = true;
        }
    }

    public void SetTutorialStatesForInventorySlots(bool isTutorialEnabled)
    {
        foreach (var gaugeInventorySlotItemController in gaugeSlotItemControllers)
        {
            // Each cell's setter swaps its slot and reselects a weapon.
            gaugeInventorySlotItemController.UseTutorialInventorySlot = isTutorialEnabled;
        }
    }

    /// <summary>
    /// Worked examples: 30 of 120 gives 0.25, 150 of 100 is clamped to 1, and -5 of 100 to 0. A max
    /// of 0 with a positive value divides to infinity as a double and is clamped to 1.
    /// </summary>
    private float GetFillRatio(double value, double valueMax)
    {
        var ratio = (float) (value / valueMax);
        if (ratio < 0) return 0;

        return ratio > 1 ? 1 : ratio;
    }

    public void RequestUpgrade(System.Action<PlayerCharacterAttributes.PlayerAttributeType> upgradeCompletedAction)
    {
        // Assigned before SetActive, because the panel's OnEnable reads CharacterAttributes right
        // away.
        statsPanelController.CharacterAttributes = PlayerInfo.PlayerController.CharacterAttributes;
        statsPanelController.LevelNumber = PlayerInfo.PlayerController.PlayerExpInfo.Level;
        statsPanelController.UpgradedAction = upgradeCompletedAction;

        statsPanelController.gameObject.SetActive(true);
    }
}
