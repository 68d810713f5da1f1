/*
 * Checks InventoryManager's slot and price rules against its item tables, after booting the game
 * and running one frame. Item copies a table entry before setting the quantity, so the quantity is
 * set on the copy and not on the entry.
 */
using UnityEngine;
using Xunit;

public class InventoryManagerTests
{
    static InventoryItem Item(InventoryItem tableEntry, int quantity)
    {
        var item = tableEntry.Copy();
        item.quantity = quantity;
        return item;
    }

    [Fact]
    public void ItemsStackFillTheSlotsAndLeaveThem()
    {
        Play.Boot();
        Engine.Frame(Program.FrameTime);
        var im = InventoryManager.Instance;
        var sword = Item(im.weaponList[0], 1);
        var potion = im.itemList[0];

        // Adding an item that is already held stacks it in the same slot. The slot holds its own
        // item object, not the one passed in.
        var swordSlot = im.AddItem(sword);
        Assert.Same(swordSlot, im.AddItem(sword));
        Assert.Equal(2, swordSlot.InventoryItem.Quantity);
        Assert.NotSame(sword, swordSlot.InventoryItem);

        // Potions stack 4 + 1 until the slot is full. A full slot is still the one
        // FindAvailableSlotForItemType returns for that type.
        var potionSlot = im.AddItem(Item(potion, 4));
        im.AddItem(Item(potion, 1));
        Assert.True(potionSlot.InventoryItem.IsFull);
        Assert.Same(potionSlot, im.FindAvailableSlotForItemType(Item(potion, 1)));

        // A third kind goes to slot index 2, and a fourth kind is refused with null.
        Assert.Equal(2, im.AddItem(Item(im.weaponList[1], 1)).InventoryIndex);
        Assert.Null(im.AddItem(Item(im.weaponList[2], 1)));

        im.RemoveItem(Item(sword, 1));
        Assert.Equal(1, swordSlot.InventoryItem.Quantity);
        // Removing more than the slot holds empties it, and the freed slot takes the next new
        // item.
        im.RemoveItem(Item(sword, 5));
        Assert.Null(swordSlot.InventoryItem);
        Assert.Same(swordSlot, im.AddItem(Item(im.weaponList[2], 1)));
    }

    [Fact]
    public void PricesComeFromTheTablesTimesTheQuantity()
    {
        Play.Boot();
        Engine.Frame(Program.FrameTime);
        var im = InventoryManager.Instance;
        var bomb = Item(im.weaponList.Find(x => x.weaponType == WeaponItemType.FireBomb), 3);
        // The table entry's own price is 0, while the unit price is 40, so the total for three is
        // 40 × 3 = 120. Two of the first item cost 100.
        Assert.Equal(0, bomb.price);
        Assert.Equal(40, im.GetUnitPriceForItem(bomb));
        Assert.Equal(120, im.GetTotalPriceForItem(bomb));
        Assert.Equal(100, im.GetTotalPriceForItem(Item(im.itemList[0], 2)));
    }
}
