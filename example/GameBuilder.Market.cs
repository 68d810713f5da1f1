/*
 * Builds the market screen and the price tables that the inventory manager starts with.
 * WeaponPriceTable and ItemPriceTable give every entry its own icons from Icons. MarketPanel makes
 * the three tabs and hands their contents and the three quick slots to a MarketController. It
 * takes the item prefabs and the popup from GenericSlotItemPrefab, InventorySlotItemPrefab and
 * MarketPopup, each of which wires its buttons straight to the controller it has just added.
 */
using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameBuilder
{
    /// <summary>
    /// Returns a new object on each call, so no two items share one, and both icons are the blank
    /// sprite.
    /// </summary>
    static InventoryItemIcons Icons() { return new InventoryItemIcons { bigIcon = blankSprite, smallIcon = blankSprite }; }

    static List<WeaponInventoryItem> WeaponPriceTable()
    {
        // Every weapon starts at a quantity of 1, and only Fire Bomb sets an element.
        var list = new List<WeaponInventoryItem>
        {
            new WeaponInventoryItem { name = "Sword", weaponType = WeaponItemType.Sword, price = 10, quantity = 1 },
            new WeaponInventoryItem { name = "Axe", weaponType = WeaponItemType.Axe, price = 15, quantity = 1 },
            new WeaponInventoryItem { name = "Spear", weaponType = WeaponItemType.Spear, price = 20, quantity = 1 },
            new WeaponInventoryItem { name = "Sickle", weaponType = WeaponItemType.Sickle, price = 25, quantity = 1 },
            new WeaponInventoryItem { name = "Shuriken", weaponType = WeaponItemType.Shuriken, price = 5, quantity = 1 },
            new WeaponInventoryItem { name = "Sledgehammer", weaponType = WeaponItemType.Sledgehammer, price = 30, quantity = 1 },
            new WeaponInventoryItem { name = "Fire Bomb", weaponType = WeaponItemType.FireBomb, weaponElement = Element.Fire, price = 40, quantity = 1 },
        };
        list.ForEach(x => x.icons = Icons());
        return list;
    }

    static List<GenericInventoryItem> ItemPriceTable()
    {
        var list = new List<GenericInventoryItem>
        {
            new GenericInventoryItem { name = "Health Potion", itemType = GenericItemType.HealthPotion, price = 50, maxQuantity = 5, coolDown = 3, quantity = 1 },
            new GenericInventoryItem { name = "Invulnerability Orb", itemType = GenericItemType.InvulnerabilityOrb, price = 100, maxQuantity = 3, coolDown = 10, quantity = 1 },
            new GenericInventoryItem { name = "Speed Boost", itemType = GenericItemType.SpeedBoost, price = 75, maxQuantity = 3, coolDown = 10, quantity = 1 },
        };
        list.ForEach(x => x.icons = Icons());
        return list;
    }

    /// <summary>The market: the three slots, the tabs, the coins, the popup and Back.</summary>
    static GameObject MarketPanel(Transform parent)
    {
        var panel = Obj("Market", parent, false);
        var slots = Obj("InventorySlots", panel.transform).transform;
        var tabs = new List<TabController.TabInfo>();
        // The order Weapons, Items, Inventory fixes tabs[0], [1] and [2], which the three contents
        // given to the controller below rely on. Only the Weapons content gets true as Obj's third
        // argument.
        foreach (var name in new[] { "Weapons", "Items", "Inventory" })
            tabs.Add(new TabController.TabInfo { header = Button(name + "Tab", panel.transform, null, name.ToUpper()), content = Obj(name + "Content", panel.transform, name == "Weapons") });
        // The Weapons header alone starts non-interactable, matching the one content given true
        // above.
        tabs[0].header.interactable = false;
        // A selected tab header is 50 high, against 40 for the others.
        Filled<TabController>(Obj("Tabs", panel.transform), t => { t.normalTabHeight = 40; t.selectedTabHeight = 50; t.tabInfoList = tabs; });
        var market = Filled<MarketController>(panel, m =>
        {
            m.weaponsTabContent = tabs[0].content;
            m.genericItemsTabContent = tabs[1].content;
            m.inventoryTabContent = tabs[2].content;
            // Three quick slots, Slot1 to Slot3, placed under the InventorySlots object.
            m.gaugeSlotItemControllers = new List<GaugeInventorySlotItemController> { GaugeSlotItem("Slot1", slots), GaugeSlotItem("Slot2", slots), GaugeSlotItem("Slot3", slots) };
            m.coinText = Add<TextMeshProUGUI>("Coins", panel.transform);
            m.genericSlotItemPrefab = GenericSlotItemPrefab();
            m.inventorySlotItemPrefab = InventorySlotItemPrefab();
            m.popupController = MarketPopup(panel.transform);
        });
        // Back is wired after Filled returns because it needs the MarketController instance.
        Button("Back", panel.transform, market.OnBackButtonTapped, "BACK");
        return panel;
    }

    /// <summary>A quick slot as the market shows it.</summary>
    static GaugeInventorySlotItemController GaugeSlotItem(string name, Transform parent)
    {
        var go = Obj(name, parent);
        var slot = go.AddComponent<GaugeInventorySlotItemController>();
        slot.iconImage = Add<Image>("Icon", go.transform);
        // The quantity text takes the slot's name, e.g. Slot2Quantity.
        slot.quantityText = Add<TextMeshProUGUI>(name + "Quantity", go.transform);
        slot.disablerImage = Add<Image>("Disabler", go.transform);
        slot.selectionFrameImage = Add<Image>("SelectionFrame", go.transform);
        return slot;
    }

    static GameObject GenericSlotItemPrefab()
    {
        var p = Prefab("GenericSlotItem");
        var item = p.AddComponent<GenericSlotItemController>();
        item.titleText = Add<TextMeshProUGUI>("Title", p.transform);
        item.itemIcon = Add<Image>("Icon", p.transform);
        item.priceText = Add<TextMeshProUGUI>("Price", p.transform);
        // The Buy button calls the controller that was just added to this same prefab.
        item.buyButton = Button("Buy", p.transform, item.OnBuyButtonTapped);
        return p;
    }

    static GameObject InventorySlotItemPrefab()
    {
        var p = Prefab("InventorySlotItem");
        var item = p.AddComponent<InventorySlotItemController>();
        item.titleText = Add<TextMeshProUGUI>("Title", p.transform);
        item.itemIcon = Add<Image>("Icon", p.transform);
        item.itemCountText = Add<TextMeshProUGUI>("Count", p.transform);
        item.buyButton = Button("Buy", p.transform, item.OnBuyButtonTapped);
        // Same as the generic item, plus a Sell button, and a count text in place of the price.
        item.sellButton = Button("Sell", p.transform, item.OnSellButtonTapped);
        return p;
    }

    static MarketPopupController MarketPopup(Transform parent)
    {
        var go = Obj("MarketPopup", parent, false);
        var popup = go.AddComponent<MarketPopupController>();
        popup.messageText = Add<TextMeshProUGUI>("PopupMessage", go.transform);
        popup.itemIcon = Add<Image>("PopupIcon", go.transform);
        popup.itemNameText = Add<TextMeshProUGUI>("PopupItemName", go.transform);
        popup.itemQuantityText = Add<TextMeshProUGUI>("PopupQuantity", go.transform);
        popup.coinText = Add<TextMeshProUGUI>("PopupPrice", go.transform);
        popup.slider = Add<Slider>("PopupSlider", go.transform);
        // Whole numbers from 1 up, so the chosen quantity can't be zero or a fraction. The
        // listener drops the new value, so OnSliderValueChanged is called with no argument.
        popup.slider.wholeNumbers = true;
        popup.slider.minValue = 1;
        popup.slider.onValueChanged.AddListener(_ => popup.OnSliderValueChanged());
        popup.buyButton = Button("PopupBuy", go.transform, popup.OnBuyButtonTouched, "BUY");
        popup.sellButton = Button("PopupSell", go.transform, popup.OnSellButtonTouched, "SELL");
        // Plus, Minus and Close are not stored on the popup; their only link to it is the
        // callback.
        Button("Plus", go.transform, popup.OnPlusButtonTouched, "+");
        Button("Minus", go.transform, popup.OnMinusButtonTouched, "-");
        Button("PopupClose", go.transform, popup.OnCloseButtonTouched, "X");
        return popup;
    }
}
