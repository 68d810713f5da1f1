/*
 * Checks the hero's three quick slots: arming weapons, using items, cool-downs, and swapping in
 * the tutorial's slots. Each test stocks the inventory from the main menu before `Play.NewGame`,
 * so the hero's gauge starts with those slots filled. The slot order follows the order of the
 * stocking calls. The tests read the results back from the slot controllers' text, icon, frame and
 * disabler images.
 */
using System.Linq;
using Rewired.ComponentControls;
using UnityEngine;
using Xunit;

public class QuickSlotTests
{
    /// <summary>
    /// Copies the table entry so the stocked item does not share state with the table. The copy is
    /// added to the inventory, and the method returns the item held by the slot `AddItem` reports
    /// back.
    /// </summary>
    static InventoryItem Stock(InventoryItem tableEntry, int quantity)
    {
        var item = tableEntry.Copy();
        item.quantity = quantity;
        return InventoryManager.Instance.AddItem(item).InventoryItem;
    }

    static WeaponInventoryItem Weapon(WeaponItemType type, int quantity) =>
        (WeaponInventoryItem)Stock(InventoryManager.Instance.weaponList.Find(x => x.weaponType == type), quantity);

    static GenericInventoryItem Item(GenericItemType type, int quantity) =>
        (GenericInventoryItem)Stock(InventoryManager.Instance.itemList.Find(x => x.itemType == type), quantity);

    /// <summary>
    /// Takes a snapshot of the gauge's slot controllers; index i matches
    /// `InventoryManager.Instance.InventorySlots[i]` in the asserts below.
    /// </summary>
    static GaugeInventorySlotItemController[] Slots(PlayerController hero) => hero.GaugeController.gaugeSlotItemControllers.ToArray();

    /// <summary>
    /// An enabled selection frame marks the slot whose weapon is armed as the throwable.
    /// </summary>
    static bool[] Frames(PlayerController hero) => Slots(hero).Select(s => s.selectionFrameImage.enabled).ToArray();

    [Fact]
    public void SlotsArmWeaponsUseItemsAndClearWhenEmptied()
    {
        Play.ToMainMenu();
        var sword = Weapon(WeaponItemType.Sword, 1);
        var potion = Item(GenericItemType.HealthPotion, 2);
        var axe = Weapon(WeaponItemType.Axe, 3);
        var hero = Play.NewGame(PlayableCharacter.Ranger);
        var slots = Slots(hero);
        Assert.Equal(new[] { "1", "2", "3" }, slots.Select(s => s.quantityText.text));
        Assert.All(slots, s => Assert.True(s.iconImage.enabled));
        // The first weapon stocked is armed at the start.
        Assert.Same(sword, hero.currentThrowableWeapon);
        Assert.Equal(new[] { true, false, false }, Frames(hero));

        Play.Do("tap QuickSlot3");
        Assert.Same(axe, hero.currentThrowableWeapon);
        Assert.Equal(new[] { false, false, true }, Frames(hero));
        // Throwing the last sword empties slot 0 and blanks its text and icon. The frame stays on
        // slot 3 and the axe stays armed.
        Play.Do("tap QuickSlot1", "press Throw", "release Throw");
        Assert.Null(InventoryManager.Instance.InventorySlots[0].InventoryItem);
        Assert.Equal(("", false), (slots[0].quantityText.text, slots[0].iconImage.enabled));
        Assert.Same(axe, hero.currentThrowableWeapon);
        Assert.Equal(new[] { false, false, true }, Frames(hero));

        // At half health, one potion brings health to 0.75 of the maximum, so it heals a quarter
        // of the maximum.
        hero.CharacterProperties.Health = hero.CharacterProperties.HealthMax / 2;
        Play.Do("tap QuickSlot2");
        Assert.Equal(hero.CharacterProperties.HealthMax * 0.75f, hero.CharacterProperties.Health);
        Assert.Equal("1", slots[1].quantityText.text);
        Assert.True(slots[1].disablerImage.enabled);
        // A second tap during the cool-down is refused and the quantity stays 1.
        Play.Do("tap QuickSlot2");
        Assert.Equal(1, potion.Quantity);
        Play.Do("wait " + (potion.coolDown - 0.5f));
        // Half a second before the cool-down ends, the disabler fill has run down to between 0.01
        // and 0.5.
        Assert.InRange(slots[1].disablerImage.fillAmount, 0.01f, 0.5f);
        Play.Do("wait 0.6", "tap QuickSlot2");
        Assert.Null(InventoryManager.Instance.InventorySlots[1].InventoryItem);
        Assert.Equal("", slots[1].quantityText.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ItemsInUseRefuseAgainAndASceneLoadEndsTheCoolDowns()
    {
        Play.ToMainMenu();
        // Stocking order puts the boost in slot 1, the potion in slot 2 and the orb in slot 3.
        var boost = Item(GenericItemType.SpeedBoost, 2);
        Item(GenericItemType.HealthPotion, 2);
        var orb = Item(GenericItemType.InvulnerabilityOrb, 2);
        var hero = Play.NewGame(PlayableCharacter.Knight);
        var slots = Slots(hero);
        var speed = hero.PlatformBehaviour.MoveSpeed;
        var sfx = SoundFxManager.Instance.audioSource;
        var beeps = sfx.OneShotCount;
        // At full health the potion is refused. The last one-shot is the error sound, and the slot
        // keeps quantity 2 with no disabler.
        Play.Do("tap QuickSlot2", "wait 0.2");
        Assert.Equal((2, "uiInventorySlotTouchError", "2", false), (sfx.OneShotCount - beeps, sfx.LastOneShot.name, slots[1].quantityText.text, slots[1].disablerImage.enabled));

        Play.Do("tap QuickSlot1", "tap QuickSlot3");
        Assert.Equal(speed + 5, hero.PlatformBehaviour.MoveSpeed);
        Assert.True(hero.invulnerabilityController.IsInvulnerabilityActive);
        Assert.Equal((1, 1), (boost.Quantity, orb.Quantity));
        // Reloading the scene clears every disabler and makes every slot interactable again. The
        // boost and orb effects go on.
        GameManager.Instance.RestartScene();
        Engine.Run(0.1f, Program.FrameTime);
        Assert.All(slots, s => Assert.True(s.GetComponent<TouchButton>().interactable && !s.disablerImage.enabled));
        // The orb's invulnerability is still active, so this tap is refused and the orb stays at
        // 1.
        Play.Do("tap QuickSlot3");
        Assert.Equal(1, orb.Quantity);
        Play.Do("wait " + boost.coolDown);
        Assert.Equal(speed, hero.PlatformBehaviour.MoveSpeed);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>The slots are switched as TutorialController does when it starts and when it is cleared.</summary>
    [Fact]
    public void TheTutorialSlotsAreArmedInPlaceOfTheRealOnesAndGiveThemBack()
    {
        Play.ToMainMenu();
        Item(GenericItemType.HealthPotion, 2);
        var sword = Weapon(WeaponItemType.Sword, 3);
        var hero = Play.NewGame(PlayableCharacter.Knight);
        Assert.Same(sword, hero.currentThrowableWeapon);
        var slots = Slots(hero);
        // Switching on puts the tutorial's items in the slots, with their own quantities of 25, 25
        // and 3.
        hero.GaugeController.SetTutorialStatesForInventorySlots(true);
        Assert.Equal(new[] { "Sword", "Axe", "Invulnerability Orb" }, slots.Select(s => s.InventorySlot.InventoryItem.name));
        Assert.Equal(new[] { "25", "25", "3" }, slots.Select(s => s.quantityText.text));
        // A throw takes from the tutorial sword (25 to 24), not from the stocked sword, which
        // keeps 3.
        Play.Do("press Throw", "release Throw");
        Assert.Equal((3, "24"), (sword.Quantity, slots[0].quantityText.text));
        Assert.Equal(new[] { true, false, false }, Frames(hero));

        // Switching off brings back the stocked potion (2) and sword (3) and an empty third slot.
        // The frame moves to slot 2, where the armed sword now sits.
        hero.GaugeController.SetTutorialStatesForInventorySlots(false);
        Assert.Equal(new[] { "2", "3", "" }, slots.Select(s => s.quantityText.text));
        Assert.False(slots[2].iconImage.enabled);
        Assert.Same(sword, hero.currentThrowableWeapon);
        Assert.Equal(new[] { false, true, false }, Frames(hero));
        Assert.Empty(Engine.Exceptions);
    }
}
