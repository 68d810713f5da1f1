/*
 * A single inventory position that raises UpdatedAction whenever its item is replaced, including
 * when it is set to null.
 */
using System;

public class InventorySlot
{
    InventoryItem inventoryItem;

    public Action UpdatedAction { get; set; }
    public int InventoryIndex { get; set; }
    public InventoryItem InventoryItem
    {
        get
        {
            return inventoryItem;
        }
        set
        {
            if (inventoryItem != null)
            {
                // Clearing the old item's callback detaches whatever handler was wired to it
                // before the slot lets go.
                inventoryItem.QuantityChangedAction = null;
            }

            inventoryItem = value;

            if (UpdatedAction != null)
            {
                UpdatedAction();
            }
        }
    }
}
