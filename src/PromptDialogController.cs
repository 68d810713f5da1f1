/*
 * Drives a single modal prompt. Show stores up to three callbacks and sets the button labels. A
 * Question shows yes and no buttons; any other type shows one information button. While open, all
 * player input maps are disabled. Each button runs its own callback, then postAction, then Hide,
 * which clears the callbacks, hides the content and re-enables the maps.
 */
using System;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;

public class PromptDialogController : CustomMonoBehaviour
{
    [Space]
    public GameObject contentContainer;
    public TextMeshProUGUI message;

    public TouchButton positiveButton;
    public TouchButton negativeButton;
    public TouchButton informationButton;

    public TextMeshProUGUI positiveButtonText;
    public TextMeshProUGUI negativeButtonText;
    public TextMeshProUGUI informationButtonText;

    private static PromptDialogController instance;

    private Action positiveAction;
    private Action negativeAction;
    private Action postAction;

    public static PromptDialogController Instance => instance;

    private void Awake()
    {
        // Only the first instance to wake becomes Instance. Hiding here also re-enables input
        // maps, so GameManager.Instance must already exist.
        if (!instance)
        {
            instance = this;

            Hide();
        }
    }

    public void Show(string messageText, DialogType dialogType, string positiveButtonText = "YES", string negativeButtonText = "NO", string informationButtonText = "OK", Action positiveAction = null, Action negativeAction = null, Action postAction = null)
    {
        this.positiveAction = positiveAction;
        this.negativeAction = negativeAction;
        this.postAction = postAction;

        // A null or empty label keeps the button's previous text.
        if (!string.IsNullOrEmpty(positiveButtonText))
        {
            this.positiveButtonText.text = positiveButtonText;
        }

        if (!string.IsNullOrEmpty(negativeButtonText))
        {
            this.negativeButtonText.text = negativeButtonText;
        }

        if (!string.IsNullOrEmpty(informationButtonText))
        {
            this.informationButtonText.text = informationButtonText;
        }

        if (dialogType == DialogType.Question)
        {
            positiveButton.interactable = true;
            positiveButton.visible = true;
            negativeButton.interactable = true;
            negativeButton.visible = true;
            // The information button only has its visibility toggled; its interactable state is
            // not changed here.
            informationButton.visible = false;
        }
        else
        {
            positiveButton.interactable = false;
            positiveButton.visible = false;
            negativeButton.interactable = false;
            negativeButton.visible = false;
            informationButton.visible = true;
        }

        contentContainer.SetActive(true);
        this.message.text = messageText;

        GameManager.Instance.PlayerInput.controllers.maps.SetAllMapsEnabled(false);
    }

    public void Hide()
    {
        // Clearing the callbacks means no callback from an earlier prompt can fire on the next
        // one.
        ClearActions();

        contentContainer.SetActive(false);
        GameManager.Instance.PlayerInput.controllers.maps.SetAllMapsEnabled(true);
    }

    private void ClearActions()
    {
        positiveAction = null;
        negativeAction = null;
        postAction = null;
    }

    public void OnPositiveButtonDown()
    {
        if (positiveAction != null)
        {
            positiveAction();
        }

        if (postAction != null)
        {
            postAction();
        }

        // Hide runs after both callbacks, so a Show called from inside a callback is closed again
        // straight away.
        Hide();
    }

    public void OnNegativeButtonDown()
    {
        if (negativeAction != null)
        {
            negativeAction();
        }

        if (postAction != null)
        {
            postAction();
        }

        Hide();
    }

    public void OnInformationButtonDown()
    {
        if (postAction != null)
        {
            postAction();
        }

        Hide();
    }
}
