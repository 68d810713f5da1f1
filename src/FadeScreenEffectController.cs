/*
 * Drives a screen-covering Image found among this object's children, fading it between transparent
 * and opaque black in real time by default. The image's GameObject is activated before a fade out
 * and deactivated after a fade in. StartFadeOutFadeInSequence splits its duration between the two
 * halves and runs the caller's action in between, so that work happens behind a black screen.
 * SetColor changes the starting color of only the next fade out.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class FadeScreenEffectController : CustomMonoBehaviour
{
	#region Variables
	private static FadeScreenEffectController instance;

	private Image fadeEffectImage;

	private Color transparentColor = new Color(0, 0, 0, 0);
	private Color opaqueColor = new Color(0, 0, 0, 1);
	private Color setColor = Color.black;

	private bool isColorSetFromOutside = false;
	#endregion

	#region Properties
	public static FadeScreenEffectController Instance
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

			// Get its children image component
			fadeEffectImage = GetComponentInChildren<Image>(true);
		}
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// With duration 2, the screen darkens over 1 second, the action runs, and the screen clears
	/// over 1 second; with skipFadeOut the action runs at once and the fade in takes the whole
	/// duration.
	/// </summary>
	public void StartFadeOutFadeInSequence(Action fadeOutOperationCompleted, float duration = 1, bool skipFadeOut = false, bool skipFadeIn = false)
	{
		StopAllCoroutines();

		if (!skipFadeOut)
		{
			FadeOutScreen(() =>
			{
				if (fadeOutOperationCompleted != null)
				{
					fadeOutOperationCompleted();
				}

				if (!skipFadeIn)
				{
					FadeInScreen(null, duration / 2f);
				}
			}, duration / 2f);
		}
		else
		{
			if (fadeOutOperationCompleted != null)
			{
				fadeOutOperationCompleted();
			}

			if (!skipFadeIn)
			{
				FadeInScreen(null, duration);
			}
		}
	}

	public void FadeInScreen(Action operationCompleted = null, float duration = 1)
	{
		StartCoroutine(FadeCoroutine(opaqueColor, transparentColor, () => { fadeEffectImage.gameObject.SetActive(false); if (operationCompleted != null) { operationCompleted(); } }, duration));
	}

	public void FadeOutScreen(Action operationCompleted = null, float duration = 1)
	{
		// Show the image before fade out
		fadeEffectImage.gameObject.SetActive(true);

		if (!isColorSetFromOutside)
			StartCoroutine(FadeCoroutine(transparentColor, opaqueColor, operationCompleted, duration));
		else
		{
			// The flag is consumed here, so later fade outs start from transparent again.
			isColorSetFromOutside = false;
			StartCoroutine(FadeCoroutine(setColor, opaqueColor, operationCompleted, duration));
		}
	}

	public void SetColor(Color color)
	{
		fadeEffectImage.color = color;
		setColor = color;

		isColorSetFromOutside = true;
	}

	public void Show()
	{
		fadeEffectImage.gameObject.SetActive(true);
	}

	public void Hide()
	{
		fadeEffectImage.gameObject.SetActive(false);
	}
	#endregion

	#region Private Methods
	private IEnumerator FadeCoroutine(Color startColor, Color endColor, Action operationCompleted = null, float duration = 1, bool useRealTime = true)
	{
		yield return StartCoroutine(LerpCoroutine((t) =>
		{
			fadeEffectImage.color = Color.Lerp(startColor, endColor, t);
		}, () => { if (operationCompleted != null) { operationCompleted(); } }, durationInSeconds: duration, useRealTime: useRealTime));
	}
	#endregion
}
