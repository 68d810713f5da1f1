/*
 * Drives one attribute upgrade button. Selecting it raises the shown value by one and reports the
 * button and its attribute type through AttributeSelectedAction.
 */
using System;
using Rewired.ComponentControls;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;


public class PlayerAttributeButtonController : CustomMonoBehaviour
{
    [Header("References:")]
    public TouchButton attributeButton;
    public TextMeshProUGUI attributeText;

    [Space]
    public PlayerCharacterAttributes.PlayerAttributeType attributeType;
    private int attributeValue;

    public Action<PlayerAttributeButtonController, PlayerCharacterAttributes.PlayerAttributeType> AttributeSelectedAction { get; set; }

    public int AttributeValue
    {
        get => attributeValue;
        // Each assignment also rewrites the label.
        set
        {
            attributeValue = value;
            attributeText.text = attributeValue.ToString();
        }
    }

    public void OnAttributeSelected()
    {
        AttributeValue++;
        // AttributeSelectedAction is invoked without a null check, so it must be set first;
        // StatsPanelController assigns it in OnEnable.
        AttributeSelectedAction(this, attributeType);
    }
}
