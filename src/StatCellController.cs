/*
 * Drives one stat cell. The focus frame is shown by activating its object, the value is text, and
 * the button sprite is swapped between up and down. The cell starts unpressed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StatCellController : MonoBehaviour
{
    [Space]
    public Image button;
    public Image focusFrame;
    public Text valueText;

    [Space]
    public Sprite upSprite;
    public Sprite downSprite;

    public bool Focused
    {
        // Reads activeInHierarchy, so it stays false under an inactive parent even after being set
        // true.
        get => focusFrame.gameObject.activeInHierarchy;
        set => focusFrame.gameObject.SetActive(value);
    }

    public string Value
    {
        get => valueText.text;
        set => valueText.text = value;
    }

    public bool Pressed
    {
        set
        {
            if (value)
            {
                button.sprite = downSprite;
            }
            else
            {
                button.sprite = upSprite;
            }
        }
    }

    private void Awake()
    {
        Pressed = false;
    }
}
