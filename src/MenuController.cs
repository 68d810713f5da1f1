/*
 * Keyboard or pad navigation over a list of Text menu items. Start collects the items active at
 * that moment. Update moves the focus with UiUp and UiDown, wrapping at both ends, and UiOk fires
 * the focused item's EventTrigger select entries. After a choice, input stays locked until the
 * menu is enabled again or AllowChoice is called. A menu tagged InGameMenu also pauses time while
 * enabled. The first instance becomes Instance and fills in the version text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuController : CustomMonoBehaviour
{
    [Space]
    public Text[] itemList;

    [Space]
    public Color normalItemColor;
    public Color focusedItemColor;

    [Space]
    public Text versionText;

    private static MenuController instance;
    /// <summary>
    /// Contains only the items that were active when Start ran, in itemList order. focusedIndex
    /// indexes this array.
    /// </summary>
    private Text[] activeItemList;
    private int focusedIndex;
    private float savedTimeScale;
    private bool choiceSelected;

    public static MenuController Instance { get { return instance; } }

    void Awake()
    {
        if (!instance)
        {
            instance = this;
            SetVersionText();
        }
    }

    void Start()
    {
        // The active list is built once, so items activated or hidden after Start do not change
        // navigation.
        RefreshActiveItemList();
    }

    void OnEnable()
    {
        // A new enable clears the lock, so the menu can take a choice again.
        choiceSelected = false;
        // Only a menu tagged InGameMenu touches the time scale; it saves the scale here and
        // restores it on disable.
        if (gameObject.tag == "InGameMenu")
        {
            savedTimeScale = Time.timeScale;
            Time.timeScale = 0;
        }
    }

    void OnDisable()
    {
        if (gameObject.tag == "InGameMenu")
        {
            Time.timeScale = savedTimeScale;
        }
    }

    void Update()
    {
        // Once an item is chosen, input is ignored until the menu is enabled again or its prompt is
        // declined, so one press cannot fire twice.
        if (!choiceSelected)
        {
            //Confirm:
            if (GameManager.Instance.PlayerInput.GetButtonDown("UiOk"))
            {
                OnItemClicked(activeItemList[focusedIndex].gameObject);
            }

            //Navigate down
            if (GameManager.Instance.PlayerInput.GetButtonDown("UiDown"))
            {
                NextItem();
            }

            //Navigate up
            if (GameManager.Instance.PlayerInput.GetButtonDown("UiUp"))
            {
                PreviousItem();
            }
        }
    }

    private void SetVersionText()
    {
        if (versionText)
        {
            // Shows only the major and minor parts; for example, version 1.4.2 reads "v1.4".
            versionText.text = string.Format("v{0}.{1}", GameManager.Instance.Version.Major, GameManager.Instance.Version.Minor);
        }
    }

    private void OnItemClicked(GameObject item)
    {
        var eventTrigger = item.GetComponent<EventTrigger>();
        if (eventTrigger != null && !choiceSelected)
        {
            SoundFxManager.Instance.PlayUiSelect();
            // OnSelect with a null event runs the trigger's Select entries as if the item had been
            // selected.
            eventTrigger.OnSelect(null);
            choiceSelected = true;
        }
    }

    void RefreshActiveItemList()
    {
        // Uses two passes: the first counts the active items to size the array, and the second
        // copies them in itemList order.
        int itemCount = 0;
        foreach (var item in itemList)
        {
            if (item.gameObject.activeSelf)
            {
                itemCount++;
            }
        }

        activeItemList = new Text[itemCount];
        itemCount = 0;
        foreach (var item in itemList)
        {
            if (item.gameObject.activeSelf)
            {
                activeItemList[itemCount] = item;
                itemCount++;
            }
        }

        SetFocusedIndex(0);
    }

    void SetFocusedIndex(int index)
    {
        // The old focus is recolored to normal before the new one is colored, so the old index
        // must still be valid for the current array.
        activeItemList[focusedIndex].color = normalItemColor;

        focusedIndex = index;

        activeItemList[focusedIndex].color = focusedItemColor;
    }

    void NextItem()
    {
        SoundFxManager.Instance.PlayUiNavigate();
        // Wraps past the last item to the first; with 3 items, index 2 goes to 0.
        if (focusedIndex + 1 < activeItemList.Length)
        {
            SetFocusedIndex(focusedIndex + 1);
        }
        else
        {
            SetFocusedIndex(0);
        }
    }

    void PreviousItem()
    {
        SoundFxManager.Instance.PlayUiNavigate();
        // Wraps past the first item to the last; with 3 items, index 0 goes to 2.
        if (focusedIndex - 1 >= 0)
        {
            SetFocusedIndex(focusedIndex - 1);
        }
        else
        {
            SetFocusedIndex(activeItemList.Length - 1);
        }
    }

    /// <summary>
    /// Lets the menu choose again, for an item whose prompt was declined and left the panel shown.
    /// </summary>
    public void AllowChoice()
    {
        choiceSelected = false;
    }

    public void ContinueGame()
    {
        ScreenGaugesController.Instance.GaugesStatus = GaugesStatus.InGame;
    }

    public void GotoHeroSingleplayerChooserMenu()
    {
        ScreenGaugesController.Instance.GaugesStatus = GaugesStatus.HeroChooserMenu;
    }

    public void GotoMainMenu()
    {
        GameManager.Instance.GotoMainMenu();
    }

    public void GotoOptions()
    {
        ScreenGaugesController.Instance.GaugesStatus = GaugesStatus.Options;
    }

    public void Quit()
    {
        Application.Quit();
    }
}
