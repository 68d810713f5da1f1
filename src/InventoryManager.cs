/*
 * Holds three inventory slots plus Inspector catalogs of weapon and generic items used for
 * pricing. AddItem and RemoveItem both locate a slot through FindAvailableSlotForItemType, which
 * prefers a slot already holding the same kind of item and falls back to the first empty one.
 * Quantities change through the raw quantity field, so QuantityChangedAction does not fire, while
 * replacing a slot's item raises UpdatedAction.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryManager : CustomMonoBehaviour
{
    const int NUMBER_OF_SLOTS = 3;

    [Space]
    public List<WeaponInventoryItem> weaponList;
    public List<GenericInventoryItem> itemList;

    public List<InventorySlot> InventorySlots { get; private set; }

    #region Singleton

    private static InventoryManager instance;

    public static InventoryManager Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        // Only the first instance creates the slots; a later instance keeps InventorySlots null.
        if (!instance)
        {
            instance = this;
            Initialize();
        }
    }

    void Initialize()
    {
        InventorySlots = new List<InventorySlot>(NUMBER_OF_SLOTS);
        InventorySlots.Add(new InventorySlot { InventoryIndex = 0 });
        InventorySlots.Add(new InventorySlot { InventoryIndex = 1 });
        InventorySlots.Add(new InventorySlot { InventoryIndex = 2 });
    }

    #endregion

    #region Public Methods

    public InventorySlot AddItem(InventoryItem item)
    {
        InventorySlot inventorySlot = FindAvailableSlotForItemType(item);
        if (inventorySlot == null)
        {
            return null;
        }

        if (inventorySlot.InventoryItem == null)
        {
            // The slot stores a copy, so later changes to the caller's item do not reach the
            // inventory.
            inventorySlot.InventoryItem = item.Copy();
        }
        else
        {
            // Stacking adds the incoming quantity, e.g. 10 stored plus 5 gives 15.
            inventorySlot.InventoryItem.quantity += item.quantity;
        }

        return inventorySlot;
    }

    public InventorySlot RemoveItem(InventoryItem item)
    {
        InventorySlot inventorySlot = FindAvailableSlotForItemType(item);
        // Removing at least as much as is stored empties the slot, e.g. stored 5 minus 7 clears
        // it, while minus 2 leaves 3.
        if (item.quantity >= inventorySlot.InventoryItem.quantity)
        {
            inventorySlot.InventoryItem = null;
            return inventorySlot;
        }

        inventorySlot.InventoryItem.quantity -= item.quantity;
        return inventorySlot;
    }

    public int GetTotalPriceForItem(InventoryItem item)
    {
        int unitPrice = GetUnitPriceForItem(item);
        // Example: unit price 15 and quantity 3 give 45.
        int totalPrice = unitPrice * item.quantity;
        return totalPrice;
    }

    public int GetUnitPriceForItem(InventoryItem inventoryItem)
    {
        int price = 0;

        // Prices come from the matching catalog entry, not from the item; weapons match on type
        // and element, generic items on itemType, and any other main type prices at 0.
        switch (inventoryItem.mainItemType)
        {
            case InventoryItemType.Weapon:
                {
                    var weaponItem = (WeaponInventoryItem)inventoryItem;
                    price = weaponList.Find(x => x.weaponType == weaponItem.weaponType && x.weaponElement == weaponItem.weaponElement).price;
                    break;
                }
            case InventoryItemType.Generic:
                {
                    var genericItem = (GenericInventoryItem)inventoryItem;
                    price = itemList.Find(x => x.itemType == genericItem.itemType).price;
                    break;
                }
        }

        return price;
    }

    public InventorySlot FindAvailableSlotForItemType(InventoryItem item)
    {
        InventorySlot availableSlot = null;

        foreach (InventorySlot slot in InventorySlots)
        {
            // Empty slots and slots holding a different main type are skipped in this pass.
            if (slot.InventoryItem == null ||
            slot.InventoryItem.mainItemType != item.mainItemType)
                continue;

            switch (item.mainItemType)
            {
                case InventoryItemType.Weapon:
                    {
                        WeaponInventoryItem itemOfWeapon = (WeaponInventoryItem)item;
                        WeaponInventoryItem existingWeaponItem = (WeaponInventoryItem)slot.InventoryItem;

                        if (itemOfWeapon.weaponType != existingWeaponItem.weaponType ||
                            itemOfWeapon.weaponElement != existingWeaponItem.weaponElement)
                            continue;

                        // A matching slot whose item is full is returned at once; otherwise the
                        // loop goes on and availableSlot ends as the last matching slot.
                        if (existingWeaponItem.IsFull)
                            return slot;
                        break;
                    }
                case InventoryItemType.Generic:
                    {
                        GenericInventoryItem itemOfGeneric = (GenericInventoryItem)item;
                        GenericInventoryItem existingGenericItem = (GenericInventoryItem)slot.InventoryItem;

                        if (itemOfGeneric.itemType != existingGenericItem.itemType)
                            continue;

                        if (existingGenericItem.IsFull)
                            return slot;
                        break;
                    }
            }

            availableSlot = slot;
        }

        // With no matching slot the first empty slot is used, and if every slot is taken the
        // result is null.
        if (availableSlot == null)
        {
            foreach (InventorySlot slot in InventorySlots)
            {
                if (slot.InventoryItem == null)
                {
                    availableSlot = slot;
                    break;
                }
            }
        }

        return availableSlot;
    }

    #endregion
}
