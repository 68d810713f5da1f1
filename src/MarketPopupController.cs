/*
 * A modal quantity picker for buying or selling one inventory item. ShowBuyPopup or ShowSellPopup
 * stores the item and a confirm callback, activates the popup and sets up its buttons, texts and
 * slider. The slider value is written into the item's quantity, and the shown price is
 * recalculated from it, halved when selling. While the popup is active, the player's input maps
 * are disabled. Disabling the popup restores them, drops the stored item and callback and runs the
 * optional closed callback once.
 */
using System;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MarketPopupController : CustomMonoBehaviour
{
	[Space]
	public TextMeshProUGUI messageText;
	public Image itemIcon;
	public TextMeshProUGUI itemNameText;
	public TextMeshProUGUI itemQuantityText;
	public Slider slider;
	public TextMeshProUGUI coinText;
	public TouchButton buyButton;
	public TouchButton sellButton;


	private const string MSG_BUY_TITLE = "How many items to buy?";
	private const string MSG_SELL_TITLE = "How many items to sell?";

	private InventoryItem inventoryItem;
	private Action buttonTouchedAction;
	private Action popupClosedAction;
	private bool isSellPopup;

	private void OnEnable()
	{
		GameManager.Instance.PlayerInput.controllers.maps.SetAllMapsEnabled(false);
	}

	private void OnDisable()
	{
		GameManager.Instance.PlayerInput.controllers.maps.SetAllMapsEnabled(true);
		inventoryItem = null;
		buttonTouchedAction = null;
		if (popupClosedAction != null)
		{
			popupClosedAction();
			popupClosedAction = null;
		}
	}

	public void ShowBuyPopup(InventoryItem inventoryItem, Action buyButtonTouchedAction, Action popupClosedAction = null)
	{
		this.inventoryItem = inventoryItem;
		this.buttonTouchedAction = buyButtonTouchedAction;
		this.popupClosedAction = popupClosedAction;
		gameObject.SetActive(true);
		isSellPopup = false;
		buyButton.gameObject.SetActive(true);
		sellButton.gameObject.SetActive(false);
		messageText.text = MSG_BUY_TITLE;
		ShowPopup();
	}

	public void ShowSellPopup(InventoryItem inventoryItem, Action sellButtonTouchedAction, Action popupClosedAction = null)
	{
		this.inventoryItem = inventoryItem;
		this.buttonTouchedAction = sellButtonTouchedAction;
		this.popupClosedAction = popupClosedAction;
		gameObject.SetActive(true);
		isSellPopup = true;
		sellButton.gameObject.SetActive(true);
		buyButton.gameObject.SetActive(false);
		messageText.text = MSG_SELL_TITLE;
		ShowPopup();
	}

	private void ShowPopup()
	{
		// This copies the current slider value into the item's quantity and refreshes the quantity
		// and price texts before the slider is reset below.
		OnSliderValueChanged();
		itemIcon.sprite = inventoryItem.icons.bigIcon;
		itemIcon.SetNativeSize();
		itemNameText.text = inventoryItem.name;
		coinText.text = CalculateTotalPrice().ToString();
		slider.value = 1;
		SetMaxItemQuantity();
	}

	private int CalculateTotalPrice()
	{
		var totalPriceForItem = InventoryManager.Instance.GetTotalPriceForItem(inventoryItem);
		// The sell price is half the total, rounded down by integer division.
		return (isSellPopup == false) ? totalPriceForItem : totalPriceForItem / 2;
	}

	/// <summary>
	/// Quantity is set to 1 before the slot lookup, and then the slider is capped. When buying, the
	/// cap is the lesser of the room left in the found slot and what the coins allow; for example,
	/// MaxQuantity 10 with 4 already held and 100 coins at price 30 gives min(6, 3) = 3. When
	/// selling, the cap is the quantity held in the found slot. With no slot, or with an empty slot
	/// when selling, the cap is 0.
	/// </summary>
	private void SetMaxItemQuantity()
	{
		inventoryItem.quantity = 1;
		var availableItemSlot = InventoryManager.Instance.FindAvailableSlotForItemType(inventoryItem);
		if (isSellPopup == false)
		{
			// Integer division ignores coins that do not cover another whole unit.
			var maxCoin = CurrencyManager.Instance.Coins / inventoryItem.price;
			if (availableItemSlot != null)
				slider.maxValue = (availableItemSlot.InventoryItem != null) ? Mathf.Min(inventoryItem.MaxQuantity - availableItemSlot.InventoryItem.quantity, maxCoin) : Mathf.Min(inventoryItem.MaxQuantity, maxCoin);
			else
				slider.maxValue = 0;
		}
		else if (availableItemSlot != null)
		{
			if (availableItemSlot.InventoryItem != null)
				slider.maxValue = availableItemSlot.InventoryItem.quantity; // Max is same as quantity available
			else
				slider.maxValue = 0;

		}
		else
		{
			slider.maxValue = 0;
		}
	}

	#region Unity Inspector Callbacks

	public void OnSliderValueChanged()
	{
		inventoryItem.quantity = (int)slider.value;
		itemQuantityText.text = slider.value.ToString();
		coinText.text = CalculateTotalPrice().ToString();
	}

	public void OnPlusButtonTouched()
	{
		++slider.value;
	}

	public void OnMinusButtonTouched()
	{
		--slider.value;
	}

	public void OnBuyButtonTouched()
	{
		buttonTouchedAction();
		// After each confirm the slider returns to 1, and the maximum is recomputed against the
		// updated coins and slot.
		slider.value = 1;
		SetMaxItemQuantity();
		// A maximum of 0 means nothing more of this item can be bought or sold, so the popup
		// closes.
		if (slider.maxValue == 0)
			gameObject.SetActive(false);
	}

	public void OnSellButtonTouched()
	{
		buttonTouchedAction();
		slider.value = 1;
		SetMaxItemQuantity();
		if (slider.maxValue == 0)
			gameObject.SetActive(false);
	}

	public void OnCloseButtonTouched()
	{
		gameObject.SetActive(false);
	}
	#endregion
}
