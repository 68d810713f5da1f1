using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameBuilder
{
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


    static GameObject MarketPanel(Transform parent) { return Panel<MarketController>("Market", parent); }
}
