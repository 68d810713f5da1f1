/*
 * Binds one inventory slot to a HUD gauge cell. The cell paints the slot's icon and count, a
 * selection frame for the chosen weapon, and a fill overlay that greys the cell while a used item
 * cools down. Assigning InventorySlot repaints the cell and listens to the slot. Quantity changes
 * then keep the count current; at zero they empty the slot and pass weapon selection to a sibling
 * cell. Touching a cell either makes its weapon the player's throwable or spends one generic item
 * and starts the cooldown. Siblings are reached through
 * playerGaugesContoller.gaugeSlotItemControllers.
 */
using System;
using System.Collections.Generic;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class GaugeInventorySlotItemController : CustomMonoBehaviour
{
    [Space]
    public Image iconImage;
    public TextMeshProUGUI quantityText;

    public Image disablerImage;
    public Image selectionFrameImage;

    /// <summary>
    /// Works as an on/off switch as well as a link. When it is unset, Initialize does nothing, no
    /// quantity listener is added, and OnTouched ignores touches.
    /// </summary>
    [Space] public PlayerGaugesController playerGaugesContoller;

    private Color quantityTextActiveColor = Color.white;
    /// <summary>
    /// White at 0.63 alpha, used for the count while a generic item's cooldown keeps the cell
    /// disabled.
    /// </summary>
    private Color quantityTextPassiveColor = new Color(1, 1, 1, 0.63f);

    /// <summary>
    /// The slot currently shown, which is either the real one or the tutorial one.
    /// </summary>
    private InventorySlot inventorySlot;
    /// <summary>
    /// The real inventory slot, captured in Initialize and restored when tutorial mode is switched
    /// off.
    /// </summary>
    private InventorySlot actualInventorySlot;
    /// <summary>
    /// Rebuilt from scratch each time tutorial mode is switched on, so its items always start full.
    /// </summary>
    private InventorySlot tutorialInventorySlot;

    private TouchButton touchButton;
    /// <summary>
    /// The cooldown overlay runs on CoroutineManager.Instance rather than on this component, so it
    /// must be stopped through that manager. Its completion callback sets this back to null.
    /// </summary>
    private Coroutine disableSlotCoroutine;
    private bool useTutorialInventorySlot;
    private Action<GaugeInventorySlotItemController> weaponItemSelected;
    private Action<GaugeInventorySlotItemController> genericItemSelected;

    public InventorySlot InventorySlot
    {
        get => inventorySlot;
        set
        {
            if (inventorySlot != null)
            {
                // Unhooks the old slot and its item first so neither repaints this controller any
                // more, and a refresh of the same slot subscribes only once.
                inventorySlot.UpdatedAction -= OnInventorySlotUpdated;
                if (inventorySlot.InventoryItem != null)
                    inventorySlot.InventoryItem.QuantityChangedAction -= OnQuantityChanged;
            }
            // The new slot must not be null, because OnInventorySlotUpdated reads it straight
            // away.
            inventorySlot = value;
            OnInventorySlotUpdated();
            inventorySlot.UpdatedAction += OnInventorySlotUpdated;
        }
    }

    public Action<GaugeInventorySlotItemController> WeaponItemSelected
    {
        get => weaponItemSelected;
        set => weaponItemSelected = value;
    }

    public Action<GaugeInventorySlotItemController> GenericItemSelected
    {
        get => genericItemSelected;
        set => genericItemSelected = value;
    }

    public bool UseTutorialInventorySlot
    {
        get => useTutorialInventorySlot;
        set
        {
            // Both branches go through the InventorySlot setter, so the old slot's listeners are
            // dropped and the new slot is painted.
            useTutorialInventorySlot = value;
            if (useTutorialInventorySlot)
            {
                PrepareTutorialSlot();
                InventorySlot = tutorialInventorySlot;
            }
            else
            {
                InventorySlot = actualInventorySlot;
            }

            // Resets the thrown weapon to zero quantity so SelectFirstWeaponSlot below picks a
            // weapon from the slots now shown.
            GameManager.Instance.PlayerInfo.PlayerController.currentThrowableWeapon = new WeaponInventoryItem { quantity = 0 };

            // A running cooldown would otherwise keep driving the overlay of a slot that is no
            // longer shown. ReactivateSlot below restores the button and count colour.
            if (disableSlotCoroutine != null)
            {
                CoroutineManager.Instance.StopCoroutine(disableSlotCoroutine);
            }

            selectionFrameImage.enabled = false;
            ReactivateSlot();
            // Runs last so the frame, button and throwable reset above are all in place before a
            // weapon cell is touched.
            SelectFirstWeaponSlot();
        }
    }

    /// <summary>
    /// Must run after InventorySlot is first assigned, because the slot held at this point becomes
    /// actualInventorySlot. PlayerGaugesController assigns the slot and then calls this.
    /// </summary>
    public void Initialize()
    {
        if (playerGaugesContoller)
        {
            actualInventorySlot = inventorySlot;

            disablerImage.enabled = false;
            selectionFrameImage.enabled = false;
            quantityText.color = quantityTextActiveColor;
            // ReactivateSlot, OnTouched and OnQuantityChanged all use touchButton, so they depend
            // on this lookup having run.
            touchButton = GetComponent<TouchButton>();

            UpdateQuantityText();
            CheckAndFixEmptySlot();
            SelectFirstWeaponSlot();

            // On every scene load, any running cooldown is cut short and the cell re-enabled. The
            // count, empty-slot state and weapon choice are refreshed only for the scene whose
            // name matches Level.LevelTemplate.
            SceneManager.sceneLoaded += (scene, loadSceneMode) =>
            {
                if (disableSlotCoroutine != null)
                {
                    CoroutineManager.Instance.StopCoroutine(disableSlotCoroutine);
                    ReactivateSlot();
                }

                if (scene.name == Level.LevelTemplate.ToString())
                {
                    UpdateQuantityText();
                    CheckAndFixEmptySlot();
                    SelectFirstWeaponSlot();
                }
            };
        }
    }

    /// <summary>
    /// Slot index 0 gets a plain sword, 1 a plain axe and 2 an invulnerability orb. Any other
    /// index leaves InventoryItem unset, so the quantity line below would be reached with no item.
    /// </summary>
    private void PrepareTutorialSlot()
    {
        tutorialInventorySlot = new InventorySlot();
        // Copies the index from the real slot, so the switch below picks the tutorial item for the
        // same position.
        tutorialInventorySlot.InventoryIndex = actualInventorySlot.InventoryIndex;

        switch (tutorialInventorySlot.InventoryIndex)
        {
            case 0:
                // Find returns the first sword with no element in weaponList.
                tutorialInventorySlot.InventoryItem = InventoryManager.Instance.weaponList.Find(x => x.weaponType == WeaponItemType.Sword && x.weaponElement == Element.None).Copy();
                break;

            case 1:
                tutorialInventorySlot.InventoryItem = InventoryManager.Instance.weaponList.Find(x => x.weaponType == WeaponItemType.Axe && x.weaponElement == Element.None).Copy();
                break;

            case 2:
                tutorialInventorySlot.InventoryItem = InventoryManager.Instance.itemList.Find(x => x.itemType == GenericItemType.InvulnerabilityOrb).Copy();
                break;
        }

        // Tutorial items start at their maximum quantity.
        tutorialInventorySlot.InventoryItem.Quantity = tutorialInventorySlot.InventoryItem.MaxQuantity;
    }

    /// <summary>
    /// Acts only when the player's current throwable has a quantity below 1. It walks the sibling
    /// cells in list order and touches the first one holding a non-generic item; for example, with
    /// cells [orb, empty, axe] the axe cell is touched. The loop stops at that first cell even if
    /// its quantity is 0, and OnTouched then changes nothing.
    /// </summary>
    public void SelectFirstWeaponSlot()
    {
        if (GameManager.Instance.PlayerInfo.PlayerController.currentThrowableWeapon.Quantity < 1)
        {
            foreach (var gaugeSlotItemController in playerGaugesContoller.gaugeSlotItemControllers)
            {
                if (gaugeSlotItemController.InventorySlot == null) continue;
                if (gaugeSlotItemController.InventorySlot.InventoryItem == null) continue;
                if (gaugeSlotItemController.InventorySlot.InventoryItem.mainItemType == InventoryItemType.Generic) continue;

                gaugeSlotItemController.OnTouched();
                break;
            }
        }
    }

    /// <summary>
    /// Undoes the disabled look that OnTouched gives a generic item's cell during cooldown.
    /// </summary>
    private void ReactivateSlot()
    {
        disablerImage.enabled = false;
        touchButton.interactable = true;
        quantityText.color = quantityTextActiveColor;
    }

    /// <summary>
    /// An empty cell is made active and unframed. A generic item loses any frame, since only weapon
    /// cells keep the selection frame.
    /// </summary>
    private void CheckAndFixEmptySlot()
    {
        if (!playerGaugesContoller) return;
        if (inventorySlot == null) return;

        if (inventorySlot.InventoryItem == null)
        {
            ReactivateSlot();
            selectionFrameImage.enabled = false;
        }
        else
        {
            if (inventorySlot.InventoryItem.mainItemType == InventoryItemType.Generic && selectionFrameImage.enabled)
            {
                selectionFrameImage.enabled = false;
            }
        }
    }

    private void PlayTouchErrorSound()
    {
        SoundFxManager.Instance.PlayUiInventorySlotTouchError(1f);
        // Plays the error sound twice, the second time 0.1 seconds later, through a coroutine on
        // this component.
        StartCoroutine(RunDelayedCoroutine(0.1f, () => { SoundFxManager.Instance.PlayUiInventorySlotTouchError(1f); }));
    }

    public void UpdateQuantityText()
    {
        // An empty slot leaves the previous text in place; OnInventorySlotUpdated is what blanks
        // it.
        if (inventorySlot.InventoryItem != null)
        {
            quantityText.text = inventorySlot.InventoryItem.Quantity.ToString();
        }
    }

    /// <summary>
    /// Runs on every slot change and subscribes OnQuantityChanged to the slot's item; the
    /// InventorySlot setter and the slot's item setter take it off again.
    /// </summary>
    private void OnInventorySlotUpdated()
    {
        if (inventorySlot.InventoryItem != null)
        {
            iconImage.sprite = inventorySlot.InventoryItem.icons.smallIcon;
            iconImage.enabled = true;
            // Sizes the icon to the pixel size of the new sprite.
            iconImage.SetNativeSize();
            quantityText.text = inventorySlot.InventoryItem.Quantity.ToString();

            // Only cells attached to a gauges controller track quantity changes.
            if (playerGaugesContoller)
            {
                inventorySlot.InventoryItem.QuantityChangedAction += OnQuantityChanged;
            }
        }
        else
        {
            iconImage.enabled = false;
            quantityText.text = string.Empty;
        }
    }

    /// <summary>
    /// A positive quantity just updates the count. At zero or below, a weapon cell first hands
    /// selection to another cell holding a non-generic item. If there is none, it leaves the player
    /// a zero-quantity throwable. The slot is then emptied.
    /// </summary>
    private void OnQuantityChanged()
    {
        if (inventorySlot.InventoryItem != null)
        {
            if (inventorySlot.InventoryItem.Quantity > 0)
            {
                quantityText.text = inventorySlot.InventoryItem.Quantity.ToString();
            }
            else
            {
                if (inventorySlot.InventoryItem.mainItemType == InventoryItemType.Weapon)
                {
                    var found = false;
                    foreach (var gaugeSlotItemController in playerGaugesContoller.gaugeSlotItemControllers)
                    {
                        // This cell is skipped because its own item is the one that just ran out.
                        if (gaugeSlotItemController == this) continue;
                        if (gaugeSlotItemController.InventorySlot.InventoryItem == null) continue;
                        if (gaugeSlotItemController.InventorySlot.InventoryItem.mainItemType == InventoryItemType.Generic) continue;

                        found = true;
                        gaugeSlotItemController.OnTouched();
                        break;
                    }

                    if (!found)
                    {
                        // The zero-quantity placeholder makes a later SelectFirstWeaponSlot call
                        // pick a weapon again.
                        GameManager.Instance.PlayerInfo.PlayerController.currentThrowableWeapon = new WeaponInventoryItem { Quantity = 0 };
                    }
                }

                // Runs after the hand-off above. The frame, overlay and button then take the look
                // of any other empty cell.
                inventorySlot.InventoryItem = null;
                selectionFrameImage.enabled = false;
                disablerImage.enabled = false;
                touchButton.interactable = true;
            }
        }
    }

    /// <summary>
    /// Each guard failing, including an empty slot or a quantity of zero, makes the touch a silent
    /// no-op.
    /// </summary>
    public void OnTouched()
    {
        if (GameManager.Instance.PlayerInfo != null)
        {
            if (GameManager.Instance.PlayerInfo.PlayerController)
            {
                if (playerGaugesContoller)
                {
                    if (inventorySlot.InventoryItem != null)
                    {
                        if (inventorySlot.InventoryItem.Quantity > 0)
                        {
                            switch (inventorySlot.InventoryItem.mainItemType)
                            {
                                case InventoryItemType.Weapon:
                                    // The selection frame is exclusive: this cell turns its frame
                                    // on and every sibling turns its frame off.
                                    selectionFrameImage.enabled = true;

                                    foreach (var gaugeSlotItemController in playerGaugesContoller.gaugeSlotItemControllers)
                                    {
                                        if (gaugeSlotItemController == this) continue;

                                        gaugeSlotItemController.selectionFrameImage.enabled = false;
                                    }

                                    // The cast relies on mainItemType being Weapon in this branch.
                                    GameManager.Instance.PlayerInfo.PlayerController.OnWeaponSlotItemSelected((WeaponInventoryItem)InventorySlot.InventoryItem);

                                    if (WeaponItemSelected != null)
                                    {
                                        WeaponItemSelected(this);
                                    }

                                    break;

                                case InventoryItemType.Generic:
                                    // The player controller decides whether the item can be used
                                    // now. When it refuses, only the error sound plays and nothing
                                    // is spent.
                                    if (GameManager.Instance.PlayerInfo.PlayerController.OnGenericSlotItemSelected((GenericInventoryItem)InventorySlot.InventoryItem))
                                    {
                                        touchButton.interactable = false;
                                        quantityText.color = quantityTextPassiveColor;

                                        var genericItem = (GenericInventoryItem)InventorySlot.InventoryItem;

                                        // The overlay starts only if more than one item is held
                                        // before the decrement below. For example, with 3 held the
                                        // overlay runs and 2 remain; with 1 held the decrement
                                        // empties the slot, so no overlay is started.
                                        if (inventorySlot.InventoryItem.Quantity > 1)
                                        {
                                            disablerImage.fillAmount = 1;
                                            disablerImage.enabled = true;

                                            // fillAmount follows the lerp's t in Decremental mode
                                            // for genericItem.coolDown seconds. On completion the
                                            // cell is re-enabled and the handle is cleared.
                                            disableSlotCoroutine = CoroutineManager.Instance.StartCoroutine(LerpCoroutine((t) =>
                                                    {
                                                        disablerImage.fillAmount = t;
                                                    }, () =>
                                                    {
                                                        ReactivateSlot();
                                                        disableSlotCoroutine = null;
                                                    }, null, genericItem.coolDown, LerpOperationType.Decremental, false
                                                )
                                            );
                                        }

                                        // Decrements after the overlay is set up, so the check
                                        // above sees the count before use.
                                        genericItem.Quantity--;

                                        if (GenericItemSelected != null)
                                        {
                                            GenericItemSelected(this);
                                        }
                                    }
                                    else
                                    {
                                        PlayTouchErrorSound();
                                    }

                                    break;
                            }
                        }
                    }
                }
            }
        }
    }
}
