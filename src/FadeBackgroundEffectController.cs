/*
 * Fades a full-screen Image on this object between transparent and opaque black through the shared
 * LerpCoroutine, running a callback when each fade finishes. FadeOut enables the image before
 * fading to black, and FadeIn fades back to transparent and then disables the image, so it is
 * drawn only while covering or uncovering the screen. StartFadeOutFadeInSequence chains the two
 * fades and runs the caller's action while the screen is dark. The first instance to wake
 * registers itself as Instance.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class FadeBackgroundEffectController : CustomMonoBehaviour
{
	#region Variables
    private static FadeBackgroundEffectController instance;

    private Image backgroundDisabler;

    private Color transparentColor = new Color(0, 0, 0, 0);
    private Color opaqueColor = new Color(0, 0, 0, 1);
    #endregion

    #region Properties
    public static FadeBackgroundEffectController Instance
    {
        get { return instance; }
    }
    #endregion

    #region Events
    void Awake()
    {
        // Singleton logic
        if (!instance)
        {
            instance = this;

            // Get its image component
            backgroundDisabler = GetComponent<Image>();
        }
    }
	#endregion

	#region Public Methods
    public void StartFadeOutFadeInSequence(Action operationCompleted, float duration)
    {
        // Stops any fade still running so two coroutines never write the color at the same time;
        // each half of this sequence then takes 0.5 seconds.
        StopAllCoroutines();

        FadeOut(() =>
        {
            if(operationCompleted != null)
            {
                operationCompleted();
            }
            
            FadeIn(null, 0.5f);
        }, 0.5f);
    }

	public void FadeIn(Action operationCompleted = null, float duration = 1)
	{
		StartCoroutine(FadeCoroutine(opaqueColor, transparentColor, () => { backgroundDisabler.enabled = false; if (operationCompleted != null) { operationCompleted(); } }, duration));
	}

    public void FadeOut(Action operationCompleted = null, float duration = 1)
    {
        // Show the image before fade out
        backgroundDisabler.enabled = true;

        StartCoroutine(FadeCoroutine(transparentColor, opaqueColor, operationCompleted, duration));
    }

	public void SetColor(Color color)
	{
		backgroundDisabler.color = color;
	}

	public void Show()
	{
		backgroundDisabler.enabled = true;
	}

	public void Hide()
	{
		// A duplicate instance skips the image lookup in Awake, so the image reference can be null
		// here.
		if (backgroundDisabler)
		{
			backgroundDisabler.enabled = false;
		}
	}
	#endregion

	#region Private Methods
	private IEnumerator FadeCoroutine(Color startColor, Color endColor, Action operationCompleted = null, float duration = 1, bool useRealTime = false)
    {
		yield return StartCoroutine(LerpCoroutine((t) =>
		{
			backgroundDisabler.color = Color.Lerp(startColor, endColor, t);
		}, () => { if (operationCompleted != null) { operationCompleted(); } }, durationInSeconds: duration, useRealTime: false));
	}
	#endregion
}
