/*
 * Drives a shop screen. On first enable it builds one buy entry per weapon and per generic item
 * from InventoryManager, sorted by price, and one sell entry per occupied inventory slot, and it
 * binds each gauge controller to the inventory slot at the same index. Later enables only refresh
 * gauge quantities, rebuild the sell entries and recheck which buy buttons can be pressed. Buying
 * and selling go through MarketPopupController, whose confirm callback charges or pays coins,
 * updates InventoryManager, rebinds the changed gauge and repeats that refresh. The game is saved
 * whenever the screen is disabled.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MarketController : CustomMonoBehaviour
{

	[Space]
	public GameObject weaponsTabContent;
	public GameObject genericItemsTabContent;
	public GameObject inventoryTabContent;
	[Space]
	public MarketPopupController popupController;
	[Space]
	public List<GaugeInventorySlotItemController> gaugeSlotItemControllers;
	[Space]
	public TextMeshProUGUI coinText;
	[Space]
	public GameObject genericSlotItemPrefab;
	public GameObject inventorySlotItemPrefab;



	private static MarketController instance;

	private List<GenericSlotItemController> genericSlotItemList;
	private List<InventorySlotItemController> inventorySlotItemList;

	private bool isInitialized;

	public static MarketController Instance
	{
		get { return instance; }
	}

	private void Awake()
	{
		if (instance == null)
			instance = this;
	}

	private void OnEnable()
	{
		// Only the instance registered in Awake builds or refreshes content, and any other copy
		// does nothing here.
		if (instance == this)
		{
			if (!isInitialized)
			{
				isInitialized = true;
				// The build runs on the first enable only, because the weapon and item tabs are
				// never cleared and a second build would instantiate another full set of entries.
				InitMarketItems();
			}
			else
			{
				UpdateInventroySlots();
				FillInventoryItems();
				CheckItemsAvailability();
			}
			coinText.text = CurrencyManager.Instance.Coins.ToString();
		}
	}

	private void OnDisable()
	{
		SaveManager.Save();
	}

	private void InitMarketItems()
	{
		coinText.text = CurrencyManager.Instance.Coins.ToString();

		// These capacities are only starting sizes, and genericSlotItemList ends up holding both
		// weapons and items.
		genericSlotItemList = new List<GenericSlotItemController>(InventoryManager.Instance.weaponList.Count); // Assume same count for all
		inventorySlotItemList = new List<InventorySlotItemController>(InventoryManager.Instance.itemList.Count); // Assume same count for all

		// Order matters: both lists must exist before the Fill calls add to them, and
		// CheckItemsAvailability reads both lists, so it runs last.
		FillInventoryGaugeSlots();
		FillWeaponItems();
		FillGenericItems();
		FillInventoryItems();
		CheckItemsAvailability();
	}

	private void FillInventoryGaugeSlots()
	{
		var inventorySlots = InventoryManager.Instance.InventorySlots;
		// The same index i reads gaugeSlotItemControllers, so there must be at least as many gauge
		// controllers as inventory slots.
		for (var i = 0; i < inventorySlots.Count; i++)
		{
			var slot = inventorySlots[i];
			var controller = gaugeSlotItemControllers[i];

			controller.InventorySlot = slot;
		}
	}

	private void FillWeaponItems()
	{
		var weaponList = from x in InventoryManager.Instance.weaponList orderby x.price select x;

		foreach (var weapon in weaponList)
		{
			InstantiateSlotItem(weaponsTabContent, weapon);
		}
	}

	private void FillGenericItems()
	{
		var itemList = from x in InventoryManager.Instance.itemList orderby x.price select x;

		foreach (var item in itemList)
		{
			InstantiateSlotItem(genericItemsTabContent, item);
		}
	}

	/// <summary>
	/// The sell tab is rebuilt from scratch on each call by clearing the list and destroying the
	/// existing children, then creating one entry for each slot that holds an item; empty slots get
	/// no entry.
	/// </summary>
	private void FillInventoryItems()
	{
		var slots = InventoryManager.Instance.InventorySlots;
		inventorySlotItemList.Clear();
		inventoryTabContent.DestroyAllChildren();

		foreach (var slot in slots)
		{
			if (slot.InventoryItem != null)
			{
				var itemObject = Instantiate(inventorySlotItemPrefab, inventoryTabContent.transform);
				var itemController = itemObject.GetComponent<InventorySlotItemController>();

				// Use copy so that we keep track separately for selling etc.
				itemController.InventoryItem = slot.InventoryItem.Copy();
				// The copy's price is replaced by the unit price from InventoryManager, so the
				// availability check compares coins against that per-unit value.
				itemController.InventoryItem.price = InventoryManager.Instance.GetUnitPriceForItem(itemController.InventoryItem);

				inventorySlotItemList.Add(itemController);
			}
		}
	}

	/// <summary>
	/// Only the quantity text is refreshed; the slot bound to each gauge is not reassigned here.
	/// </summary>
	private void UpdateInventroySlots()
	{
		var inventorySlots = InventoryManager.Instance.InventorySlots;

		// Assumes that the inventory items remain same all the time.
		// To accomodate changes this loop needs to be changed.
		for (var i = 0; i < gaugeSlotItemControllers.Count; i++)
		{
			gaugeSlotItemControllers[i].UpdateQuantityText();
		}
	}

	private void InstantiateSlotItem(GameObject itemContainer, InventoryItem item)
	{
		var itemObject = Instantiate(genericSlotItemPrefab, itemContainer.transform);
		var itemController = itemObject.GetComponent<GenericSlotItemController>();
		itemController.InventoryItem = item;

		genericSlotItemList.Add(itemController);
	}

	/// <summary>
	/// A buy button is enabled only when the item's price is at most the current coins and a slot
	/// for its type exists that is empty or not full. For example, a price of 50 with 40 coins
	/// disables the button without looking up a slot.
	/// </summary>
	public void CheckItemsAvailability()
	{
		// Tab items
		foreach (var item in genericSlotItemList)
		{
			if (item.InventoryItem.price <= CurrencyManager.Instance.Coins)
			{
				var slot = InventoryManager.Instance.FindAvailableSlotForItemType(item.InventoryItem);
				item.buyButton.interactable = (slot != null && (slot.InventoryItem == null || slot.InventoryItem.IsFull == false));
			}
			else
			{
				item.buyButton.interactable = false;
			}
		}
		// Inventory items
		foreach (var item in inventorySlotItemList)
		{
			if (item.InventoryItem.price <= CurrencyManager.Instance.Coins)
			{
				var slot = InventoryManager.Instance.FindAvailableSlotForItemType(item.InventoryItem);
				item.buyButton.interactable = (slot != null && (slot.InventoryItem == null || slot.InventoryItem.IsFull == false));
			}
			else
			{
				item.buyButton.interactable = false;
			}
		}
	}

	public void ShowBuyPopup(InventoryItem inventoryItem)
	{
		// Buy runs only from the popup's buy button; no closed callback is passed, so closing the
		// popup changes nothing here.
		popupController.ShowBuyPopup(inventoryItem, () =>
		{
			Buy(inventoryItem);
		});
	}

	private void Buy(InventoryItem inventoryItem)
	{
		SoundFxManager.Instance.PlayUiMarketCoinSpend();
		// Before this runs, the popup's slider has written the chosen count into
		// inventoryItem.quantity.
		var itemPrice = InventoryManager.Instance.GetTotalPriceForItem(inventoryItem);
		CurrencyManager.Instance.SpendCoin(itemPrice);

		coinText.text = CurrencyManager.Instance.Coins.ToString();
		// AddItem returns the slot it changed, and its InventoryIndex selects the gauge to rebind.
		var slot = InventoryManager.Instance.AddItem(inventoryItem);
		gaugeSlotItemControllers[slot.InventoryIndex].InventorySlot = slot;
		FillInventoryItems();
		CheckItemsAvailability();
	}

	public void ShowSellPopup(InventoryItem inventoryItem)
	{
		popupController.ShowSellPopup(inventoryItem, () =>
		{
			Sell(inventoryItem);
		});
	}

	private void Sell(InventoryItem inventoryItem)
	{
		SoundFxManager.Instance.PlayPlayerCoinPickup();
		// A sale pays half the total, rounded down by integer division, so a total of 75 pays 37.
		var priceForItem = InventoryManager.Instance.GetTotalPriceForItem(inventoryItem) / 2;
		CurrencyManager.Instance.AddCoin(priceForItem);

		coinText.text = CurrencyManager.Instance.Coins.ToString();
		// RemoveItem returns the affected slot, and that slot's gauge is rebound in the same way
		// as in Buy.
		var slot = InventoryManager.Instance.RemoveItem(inventoryItem);
		gaugeSlotItemControllers[slot.InventoryIndex].InventorySlot = slot;
		FillInventoryItems();
		CheckItemsAvailability();
	}

	public void OnBackButtonTapped()
	{
		ScreenGaugesController.Instance.Back();
	}
}
