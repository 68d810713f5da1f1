/*
 * Drives the market through menu keys and named taps from the main menu, checking coins, slot
 * quantities, buy buttons and the buy or sell popup. Buying a quantity costs quantity times price;
 * selling pays half, rounded down. Slot capacity, not only money, limits what can be bought. The
 * last test saves progress by quitting, reboots from the save folder, then deletes the save and
 * expects a fresh start.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MarketTests
{
    static MarketController Market { get { return MarketController.Instance; } }

    /// <summary>
    /// Inactive children are included, so rows on a tab that is not shown are still found, in
    /// hierarchy order.
    /// </summary>
    static T[] Rows<T>(GameObject content) { return content.GetComponentsInChildren<T>(true); }

    /// <summary>
    /// Builds an item from one of the manager's table entries with the given quantity, ready for
    /// AddItem.
    /// </summary>
    static InventoryItem Item(InventoryItem tableEntry, int quantity)
    {
        var item = tableEntry.Copy();
        item.quantity = quantity;
        return item;
    }

    static void OpenMarket()
    {
        // From the first main menu entry, one step down and confirm opens the market.
        Play.Do("press UiDown", "press UiOk");
    }

    [Fact]
    public void TheMarketListsBuysAndSellsAndSavesWhenLeft()
    {
        Play.ToMainMenu();
        CurrencyManager.Instance.AddCoin(60);
        OpenMarket();
        Assert.Equal("60", Market.coinText.text);
        var weapons = Rows<GenericSlotItemController>(Market.weaponsTabContent);
        Assert.Equal(new[] { "Shuriken", "Sword", "Axe", "Spear", "Sickle", "Sledgehammer", "Fire Bomb" }, weapons.Select(x => x.titleText.text));
        Play.Do("tap ItemsTab");
        var items = Rows<GenericSlotItemController>(Market.genericItemsTabContent);
        Assert.Equal(new[] { "Health Potion", "Speed Boost", "Invulnerability Orb" }, items.Select(x => x.titleText.text));
        Assert.Equal(new[] { true, false, false }, items.Select(x => x.buyButton.interactable));

        Play.Do("tap WeaponsTab");
        weapons[1].buyButton.Tap();
        var popup = Market.popupController;
        Play.Do("tap Plus", "tap Plus");
        // The popup starts at quantity 1, so two Plus taps give 3 Swords for 30 coins; with 60
        // coins the slider allows at most 60 / 10 = 6.
        Assert.Equal((6f, "3", "30"), (popup.slider.maxValue, popup.itemQuantityText.text, popup.coinText.text));
        Play.Do("tap PopupBuy");
        var slot = InventoryManager.Instance.InventorySlots[0];
        // 60 − 30 leaves 30 coins, and the three Swords land in slot 0 and its gauge.
        Assert.Equal(("30", 3, "3"), (Market.coinText.text, slot.InventoryItem.Quantity, Market.gaugeSlotItemControllers[0].quantityText.text));
        // The second purchase spends the last 30 coins, so the popup closes and no weapon can be
        // bought.
        Play.Do("tap Plus", "tap Plus", "tap PopupBuy");
        Assert.False(popup.gameObject.activeSelf);
        Assert.All(weapons, x => Assert.False(x.buyButton.interactable));

        Play.Do("tap InventoryTab");
        // The slot shows 6 held out of a capacity of 25.
        Assert.Equal("6/25", Assert.Single(Rows<InventorySlotItemController>(Market.inventoryTabContent)).itemCountText.text);
        Play.Do("tap Sell", "tap Plus");
        // Selling allows the whole stack of 6; two Swords return 10 coins, half their price of 20.
        Assert.Equal((6f, "10"), (popup.slider.maxValue, popup.coinText.text));
        Play.Do("tap PopupSell");
        Assert.Equal(("10", 4), (Market.coinText.text, slot.InventoryItem.Quantity));
        Assert.Equal("4/25", Assert.Single(Rows<InventorySlotItemController>(Market.inventoryTabContent)).itemCountText.text);
        Play.Do("tap PopupClose", "tap Back");
        Assert.True(ScreenGaugesController.Instance.mainMenu.activeSelf);
        Assert.False(Market.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);

        // Leaving the market must have saved, since a reboot from the save folder restores 10
        // coins and 4 Swords.
        Play.Boot(Play.SaveFolder);
        Engine.Run(0.2f, Program.FrameTime);
        Assert.Equal(10, CurrencyManager.Instance.Coins);
        Assert.Equal(4, InventoryManager.Instance.InventorySlots[0].InventoryItem.Quantity);
    }

    [Fact]
    public void OnReopeningBuyingIsBoundedByTheRoomInTheSlots()
    {
        Play.ToMainMenu();
        OpenMarket();
        // Opening and leaving the market keeps focus on its menu entry, so the later UiOk reopens
        // it.
        Play.Do("tap Back");
        var im = InventoryManager.Instance;
        CurrencyManager.Instance.AddCoin(1000);
        im.AddItem(Item(im.itemList[0], 4));
        im.AddItem(Item(im.weaponList[0], 1));
        im.AddItem(Item(im.weaponList[1], 25));
        Play.Do("press UiOk");
        Assert.Equal("1000", Market.coinText.text);
        Assert.Equal(new[] { "Health Potion", "Sword", "Axe" }, Rows<InventorySlotItemController>(Market.inventoryTabContent).Select(x => x.titleText.text));
        var weapons = Rows<GenericSlotItemController>(Market.weaponsTabContent);
        // With 1000 coins only the second weapon row stays buyable; the limit comes from room in
        // the slots.
        Assert.Equal(new[] { false, true, false, false, false, false, false }, weapons.Select(x => x.buyButton.interactable));
        Play.Do("tap ItemsTab");
        var items = Rows<GenericSlotItemController>(Market.genericItemsTabContent);
        Assert.Equal(new[] { true, false, false }, items.Select(x => x.buyButton.interactable));
        items[0].buyButton.Tap();
        // Four Potions are held and the slider stops at 1, so the slot holds 5; the extra Plus
        // stays at that maximum.
        Assert.Equal(1f, Market.popupController.slider.maxValue);
        Play.Do("tap Plus", "tap PopupBuy");
        // One Potion costs 50, taking coins from 1000 to 950, and the full slot disables its row.
        Assert.Equal((5, "950"), (im.InventorySlots[0].InventoryItem.Quantity, Market.coinText.text));
        Assert.False(Market.popupController.gameObject.activeSelf);
        Assert.False(items[0].buyButton.interactable);
        var rows = Rows<InventorySlotItemController>(Market.inventoryTabContent);
        // Only the Sword row stays buyable; the Potion slot holds 5 and the Axe slot its 25.
        Assert.Equal(new[] { false, true, false }, rows.Select(x => x.buyButton.interactable));
        Play.Do("tap InventoryTab");
        rows[1].buyButton.Tap();
        // One Sword is held, so up to 25 − 1 = 24 more fit.
        Assert.Equal(24f, Market.popupController.slider.maxValue);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SellingAWholeStackGivesHalfRoundedDownAndEmptiesTheSlot()
    {
        Play.ToMainMenu();
        var im = InventoryManager.Instance;
        im.AddItem(Item(im.weaponList.Find(x => x.weaponType == WeaponItemType.Shuriken), 3));
        OpenMarket();
        Play.Do("tap InventoryTab", "tap Sell", "tap Plus", "tap Plus");
        // Two Plus taps select all three Shurikens, and selling them pays 7 coins.
        Assert.Equal("7", Market.popupController.coinText.text);
        Play.Do("tap PopupSell");
        Assert.Equal(7, CurrencyManager.Instance.Coins);
        // Selling a whole stack leaves the slot null and clears its gauge text and its inventory
        // row.
        Assert.Null(im.InventorySlots[0].InventoryItem);
        Assert.Equal("", Market.gaugeSlotItemControllers[0].quantityText.text);
        Assert.Empty(Rows<InventorySlotItemController>(Market.inventoryTabContent));
        Assert.False(Market.popupController.gameObject.activeSelf);
        Assert.True(Rows<GenericSlotItemController>(Market.weaponsTabContent)
            .Where(x => x.InventoryItem.price <= 7).All(x => x.buyButton.interactable));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ProgressSurvivesQuittingAndDeletingTheSaveStartsAnew()
    {
        Play.ToMainMenu();
        var im = InventoryManager.Instance;
        CurrencyManager.Instance.AddCoin(77);
        LevelManager.Instance.worldList[1].isLocked = false;
        GamePlayObserver.Instance.TotalKilledEnemyCount = 12;
        im.AddItem(Item(im.itemList[0], 2));
        Assert.True(GameManager.Instance.UnlockCharacter(PlayableCharacter.Ranger));
        SaveManager.SaveCharacter(new HeroSaveDataInfo(PlayableCharacter.Wizard) { IsLocked = false, Level = 4, Damage = 5, Health = 6, Magic = 7, Speed = 8 });
        // From the first entry UiUp moves to the last one, Quit, and the confirm button asks the
        // engine to quit.
        Play.Do("press UiUp", "press UiOk", "tap PositiveButton");
        Assert.True(Engine.QuitRequested);
        Assert.Empty(Engine.Exceptions);

        Play.ToMainMenu(Play.SaveFolder);
        Assert.Equal(77, CurrencyManager.Instance.Coins);
        Assert.False(LevelManager.Instance.worldList[1].isLocked);
        Assert.Equal(12, GamePlayObserver.Instance.TotalKilledEnemyCount);
        Assert.Equal(2, InventoryManager.Instance.InventorySlots[0].InventoryItem.Quantity);
        var heroes = new List<HeroSaveDataInfo>();
        // LoadCharacters fills the list in the order asked; the Necromancer was never unlocked and
        // stays locked.
        SaveManager.LoadCharacters(new[] { PlayableCharacter.Ranger, PlayableCharacter.Wizard, PlayableCharacter.Necromancer }, heroes);
        Assert.Equal(new[] { false, false, true }, heroes.Select(x => x.IsLocked));
        Assert.Equal((4, 5, 6, 7, 8), (heroes[1].Level, heroes[1].Damage, heroes[1].Health, heroes[1].Magic, heroes[1].Speed));

        SaveManager.DeleteSaveData();
        // Deleting the save removes every SaveData file, so the following boot starts from default
        // values.
        Assert.Empty(Directory.GetFiles(Play.SaveFolder, "SaveData.*"));
        Play.Boot(Play.SaveFolder);
        Engine.Run(0.2f, Program.FrameTime);
        Assert.Equal(0, CurrencyManager.Instance.Coins);
        Assert.True(LevelManager.Instance.worldList[1].isLocked);
        Assert.Null(InventoryManager.Instance.InventorySlots[0].InventoryItem);
        heroes.Clear();
        SaveManager.LoadCharacters(new[] { PlayableCharacter.Ranger }, heroes);
        Assert.True(heroes[0].IsLocked);
        Assert.Empty(Engine.Exceptions);
    }
}
