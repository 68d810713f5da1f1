/*
 * Shows one owned inventory entry: setting InventoryItem fills in the title, the big icon at
 * native size and an owned/maximum count. The buy and sell buttons open MarketController's popups
 * for that item.
 */
using Rewired.ComponentControls;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class InventorySlotItemController : CustomMonoBehaviour
{
    [Space]
    public TextMeshProUGUI titleText;
    public Image itemIcon;
    public TextMeshProUGUI itemCountText;
    public TouchButton sellButton;
    public TouchButton buyButton;

    private InventoryItem inventoryItem;

    public InventoryItem InventoryItem
    {
        get
        {
            return inventoryItem;
        }
        set
        {
            inventoryItem = value;
            titleText.text = inventoryItem.name;
            itemIcon.sprite = inventoryItem.icons.bigIcon;
            itemIcon.SetNativeSize();
            // Shows the owned quantity against the maximum; for example, 2 out of 5 reads "2/5".
            itemCountText.text = string.Format("{0}/{1}", inventoryItem.quantity, inventoryItem.MaxQuantity);
        }
    }

    public void OnBuyButtonTapped()
    {
        MarketController.Instance.ShowBuyPopup(inventoryItem);
    }

    public void OnSellButtonTapped()
    {
        MarketController.Instance.ShowSellPopup(inventoryItem);
    }
}
