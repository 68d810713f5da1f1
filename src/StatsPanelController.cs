/*
 * Drives the level-up panel. Enabling it hides the HUD gauge and the touch item state view and
 * fills four attribute buttons from CharacterAttributes. It then wires each button so that a pick
 * disables them all, pulses the picked label from 18 to 24 and back, waits briefly, reports the
 * attribute through UpgradedAction and closes the panel. Disabling it brings the hidden views
 * back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StatsPanelController : CustomMonoBehaviour
{
    [Header("References:")]
    public GameObject gauge;
    public TextMeshProUGUI levelNumberText;

    [Space]
    public List<PlayerAttributeButtonController> attributeControllerList;

    private const float FONT_SIZE_DEFAULT = 18;
    private const float FONT_SIZE_BIG = 24;

    private Coroutine handleAttributeSelectedCoroutine;

    public System.Action<PlayerCharacterAttributes.PlayerAttributeType> UpgradedAction { get; set; }

    public PlayerCharacterAttributes CharacterAttributes { get; set; }

    public int LevelNumber
    {
        set => levelNumberText.text = value.ToString();
    }

    private void OnEnable()
    {
        SetGaugeVisibility(false);
        TouchItemStateController.Instance.gameObject.SetActive(false);

        // The buttons are filled in the fixed order Damage, Health, Magic, Speed, so the list
        // needs at least four entries. CharacterAttributes must be set before the panel is
        // enabled.
        attributeControllerList[0].AttributeValue = CharacterAttributes.Damage;
        attributeControllerList[1].AttributeValue = CharacterAttributes.Health;
        attributeControllerList[2].AttributeValue = CharacterAttributes.Magic;
        attributeControllerList[3].AttributeValue = CharacterAttributes.Speed;

        attributeControllerList.ForEach(buttonController =>
        {
            buttonController.AttributeSelectedAction = (playerAttributeButtonController, selectedAttribute) =>
            {
                // Disabling every button allows only one pick per opening.
                attributeControllerList.ForEach(x => x.attributeButton.interactable = false);
                handleAttributeSelectedCoroutine = StartCoroutine(HandleAttributeSelectedCoroutine(playerAttributeButtonController, selectedAttribute));
            };

            buttonController.attributeButton.interactable = true;
            // A pick cut short by CancelRequest leaves its text popped; each opening starts at
            // the default size.
            buttonController.attributeText.fontSize = FONT_SIZE_DEFAULT;
        });
    }

    private void OnDisable()
    {
        SetGaugeVisibility(true);
        TouchItemStateController.Instance.gameObject.SetActive(true);
    }

    private void SetGaugeVisibility(bool isVisible)
    {
        gauge.SetActive(isVisible);
    }

    /// <summary>
    /// Closes without calling UpgradedAction, while the picked button keeps its raised value.
    /// </summary>
    public void CancelRequest()
    {
        if (handleAttributeSelectedCoroutine != null)
        {
            StopCoroutine(handleAttributeSelectedCoroutine);
        }

        gameObject.SetActive(false);
    }

    private IEnumerator HandleAttributeSelectedCoroutine(PlayerAttributeButtonController playerAttributeButtonController, PlayerCharacterAttributes.PlayerAttributeType selectedAttribute)
    {
        // Each half of the pulse takes 0.5 seconds, so the label reaches size 24 at the midpoint.
        yield return LerpCoroutine(
            (t) => { playerAttributeButtonController.attributeText.fontSize = Mathf.Lerp(FONT_SIZE_DEFAULT, FONT_SIZE_BIG, t); },
            null, null, 0.5f, LerpOperationType.Incremental, true
        );

        yield return LerpCoroutine(
            (t) => { playerAttributeButtonController.attributeText.fontSize = Mathf.Lerp(FONT_SIZE_BIG, FONT_SIZE_DEFAULT, t); },
            null, null, 0.5f, LerpOperationType.Incremental, true
        );

        yield return WaitForSecondsCoroutine(0.25f, true);

        // UpgradedAction is invoked without a null check, so it must be set first; RequestUpgrade
        // assigns it.
        UpgradedAction(selectedAttribute);
        gameObject.SetActive(false);
    }
}
