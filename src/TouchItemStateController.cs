/*
 * Keeps the touch buttons matched to the current character. SetIconsForCharacter picks that
 * character's sprite set, and the special-power methods swap the attack and throw icons between
 * normal and special-power sprites. ResetToDefaults restores button states and icons, and the main
 * menu screen calls it. Other button handlers add coins, toggle a cheat flag or heal every light
 * stone.
 */
using Rewired.ComponentControls;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls which buttons should be located on the touch interface for a specific character
/// </summary>
public class TouchItemStateController : CustomMonoBehaviour
{
    [Space]
    public TouchButton specialPowerButton;
    public TouchButton attackButton;
    public TouchButton throwButton;
    public TouchButton healLightStoneButton;
    [Space]
    public Sprite throwSprite;
    [Space]
    public List<TouchControllerImages> touchControllerImageList;

    private static TouchItemStateController instance;
    /// <summary>
    /// Null until SetIconsForCharacter runs; the special-power methods check it and do nothing
    /// before then.
    /// </summary>
    private TouchControllerImages touchControllerImages;

    public static TouchItemStateController Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
    }

    public void SetIconsForCharacter(PlayableCharacter playableCharacter)
    {
        // Find returns null when no entry matches, and the next line then throws, so the list
        // needs an entry for every character.
        touchControllerImages = touchControllerImageList.Find(x => x.playableCharacter == playableCharacter);

        specialPowerButton.image.sprite = touchControllerImages.specialPowerActivationSprite;
        specialPowerButton.image.SetNativeSize();

        attackButton.image.sprite = touchControllerImages.attackSprite;
        attackButton.image.SetNativeSize();
    }

    public void ActivateSpecialPower()
    {
        if (touchControllerImages != null)
        {
            // The special-power button stays disabled until ActivateSpecailPowerButton or
            // ResetToDefaults enables it again.
            specialPowerButton.interactable = false;

            attackButton.image.sprite = touchControllerImages.specialPowerAttackSprite;
            attackButton.image.SetNativeSize();

            throwButton.image.sprite = touchControllerImages.specialPowerThrowSprite;
            throwButton.image.SetNativeSize();
        }
    }

    public void DeactivateSpecialPower()
    {
        if (touchControllerImages != null)
        {
            attackButton.image.sprite = touchControllerImages.attackSprite;
            attackButton.image.SetNativeSize();

            // The throw button goes back to the shared throwSprite rather than a
            // character-specific one.
            throwButton.image.sprite = throwSprite;
            throwButton.image.SetNativeSize();
        }
    }

    public void ActivateSpecailPowerButton(bool isActive)
    {
        specialPowerButton.interactable = isActive;
    }

    public void ActivateThrowButton(bool isActive)
    {
        throwButton.interactable = isActive;
    }

    public void ResetToDefaults()
    {
        specialPowerButton.interactable = true;
        // The heal button starts each reset disabled.
        healLightStoneButton.interactable = false;
        DeactivateSpecialPower();
    }

    public void OnSkipLevel()
    {
        SkipLevel();
    }

    public void OnSkipWorld()
    {
        // Sets the level index through LevelManager's debug setter, then heals the stones the same
        // way as a level skip.
        LevelManager.Instance.SetLevelMaxLevelIndexForDebug();
        SkipLevel();
    }

    public void OnCheatToggled()
    {
        GameManager.Instance.ToggleCheat();
    }

    public void OnMoneyAddTapped()
    {
        CurrencyManager.Instance.AddCoin(1000);
        SoundFxManager.Instance.PlayPlayerCoinPickup(1);

        if (GameManager.Instance.PlayerInfo != null && GameManager.Instance.PlayerInfo.PlayerController)
        {
            GameManager.Instance.PlayerInfo.PlayerController.GaugeController.UpdateCoins();
        }
    }

    private void SkipLevel()
    {
        // Heals each light stone by its full healthMax.
        foreach (var lightStoneController in LightStoneContainerController.Instance.lightStoneControllerList)
        {
            var healValue = lightStoneController.healthMax;

            lightStoneController.Heal(healValue);
        }
    }
}

/// <summary>
/// For preparing character specific sprites
/// </summary>
[System.Serializable]
public class TouchControllerImages
{
    public PlayableCharacter playableCharacter;
    public Sprite attackSprite;
    public Sprite specialPowerActivationSprite;
    public Sprite specialPowerAttackSprite;
    public Sprite specialPowerThrowSprite;
}
