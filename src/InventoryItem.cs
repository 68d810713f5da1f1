/*
 * Base for stackable inventory items: subclasses supply the type tag, stack limit and copy. The
 * Quantity property raises QuantityChangedAction on each write, while writes to the raw quantity
 * field do not.
 */
using System;
using UnityEngine;

public abstract class InventoryItem
{
    #region Properties

    [NonSerialized]
    public InventoryItemType mainItemType;
    public string name;
    public GameObject itemPrefab;
    public InventoryItemIcons icons;
    public int price;

    public abstract int MaxQuantity { get; }
    [NonSerialized]
    public int quantity;

    #endregion

    public abstract InventoryItem Copy();

    #region Additional properties

    public bool IsFull
    {
        get
        {
            // Example: quantity 25 with MaxQuantity 25 counts as full.
            return quantity >= MaxQuantity;
        }
    }
    public Action QuantityChangedAction { get; set; }
    public int Quantity
    {
        get
        {
            return quantity;
        }
        set
        {
            quantity = value;
            if (QuantityChangedAction != null)
            {
                QuantityChangedAction();
            }
        }
    }

    #endregion
}
