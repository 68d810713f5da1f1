/// <summary>
/// Top-level item category; saved as a byte, it decides which type tags SaveManager reads for a
/// slot.
/// </summary>
public enum InventoryItemType
{
    Weapon, Generic
}
