/*
 * Large and small sprites for one inventory item, set in the Inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class InventoryItemIcons
{
    public Sprite bigIcon;
    public Sprite smallIcon;
}
