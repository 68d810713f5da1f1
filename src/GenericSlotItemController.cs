/*
 * Shows one market entry: setting InventoryItem fills in the title, the big icon at its native
 * size and the price. The buy button passes that same item to MarketController's buy popup.
 */
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GenericSlotItemController : CustomMonoBehaviour
{
    [Space]
    public TextMeshProUGUI titleText;
    public Image itemIcon;
    public TextMeshProUGUI priceText;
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
            // The item is stored before any label is read, so assigning null keeps the null and
            // then throws at the first label.
            inventoryItem = value;
            titleText.text = inventoryItem.name;
            itemIcon.sprite = inventoryItem.icons.bigIcon;
            itemIcon.SetNativeSize();
            priceText.text = inventoryItem.price.ToString();
        }
    }

    public void OnBuyButtonTapped()
    {
        MarketController.Instance.ShowBuyPopup(inventoryItem);
    }
}
