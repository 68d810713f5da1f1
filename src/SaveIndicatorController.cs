/*
 * Drives the single save icon. Each Show makes it white and fades it to transparent over 2
 * seconds, then hides it. Only the first instance to wake becomes Instance.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class SaveIndicatorController : CustomMonoBehaviour
{
    private static SaveIndicatorController instance;

    private Image saveIndicatorImage;
    private Color transparentColor = new Color(0, 0, 0, 0);
    public static SaveIndicatorController Instance => instance;

    private void Awake()
    {
        if (!instance)
        {
            instance = this;
            saveIndicatorImage = GetComponent<Image>();
            saveIndicatorImage.enabled = false;
        }
    }

    public void Show()
    {
        // Stopping the running fade lets a repeated Show restart the flash from full white.
        StopAllCoroutines();
        StartCoroutine(ShowIndicatorCoroutine());
    }

    private IEnumerator ShowIndicatorCoroutine()
    {
        saveIndicatorImage.color = Color.white;
        saveIndicatorImage.enabled = true;

        yield return StartCoroutine(LerpCoroutine((t) => { saveIndicatorImage.color = Color.Lerp(Color.white, transparentColor, t); }, null, null, 2));

        saveIndicatorImage.enabled = false;
    }
}
