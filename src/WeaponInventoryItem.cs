/*
 * An inventory item identified by weapon type and element, with a fixed stack limit.
 */
using System;
using UnityEngine;

[Serializable]
public class WeaponInventoryItem : InventoryItem
{
    #region Properties

    public WeaponItemType weaponType;
    public Element weaponElement;

    /// <summary>
    /// Every weapon stacks to 25 regardless of type or element.
    /// </summary>
    const int MAX_QUANTITY = 25;
    public override int MaxQuantity
    {
        get
        {
            return MAX_QUANTITY;
        }
    }

    #endregion

    public WeaponInventoryItem()
    {
        mainItemType = InventoryItemType.Weapon;
    }

    /// <summary>
    /// The copy carries every field but price and shares the icons object by reference.
    /// </summary>
    public override InventoryItem Copy()
    {
        return new WeaponInventoryItem
        {
            mainItemType = mainItemType,
            name = name,
            itemPrefab = itemPrefab,
            icons = icons,
            quantity = quantity,
            weaponType = weaponType,
            weaponElement = weaponElement
        };
    }
}
