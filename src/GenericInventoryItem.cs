/*
 * An inventory item identified by GenericItemType, whose stack limit comes from the Inspector-set
 * maxQuantity rather than a fixed constant.
 */
using System;
using UnityEngine;

[Serializable]
public class GenericInventoryItem : InventoryItem
{
    public GenericItemType itemType;
    public int maxQuantity;
    [Range(1, 10)]
    public float coolDown;

    #region Properties

    public override int MaxQuantity
    {
        get
        {
            return maxQuantity;
        }
    }

    #endregion

    public GenericInventoryItem()
    {
        // The base field is NonSerialized, so the constructor supplies the item type.
        mainItemType = InventoryItemType.Generic;
    }

    public override InventoryItem Copy()
    {
        // Copies every field but price, and the icons object is shared by reference.
        return new GenericInventoryItem
        {
            mainItemType = mainItemType,
            name = name,
            itemPrefab = itemPrefab,
            icons = icons,
            quantity = quantity,
            maxQuantity = maxQuantity,
            itemType = itemType,
            coolDown = coolDown
        };
    }
}
