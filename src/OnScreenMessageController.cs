/*
 * Shows a singleton on-screen text through a TextMeshProUGUI on the same object, with an optional
 * darkening image behind it. Show sets one fixed text, and ShowAnimated cycles through several
 * texts at a fixed interval until the message is hidden. Both first stop any running animation and
 * pending hide timer, and a positive duration schedules Hide.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OnScreenMessageController : CustomMonoBehaviour 
{
	[Space]
	public Image disablerImage;

	private static OnScreenMessageController instance;

	private TextMeshProUGUI message;
	private Coroutine animateTextCoroutine;
	private Coroutine hideCoroutine;

	public static OnScreenMessageController Instance
	{
		get { return instance; }
	}

	public bool IsVisible
	{
		get { return message.enabled; }
		set 
		{ 
			message.enabled = value;
		}

	}

	public string Message
	{
		get { return message.text; }
		set { message.text = value; }
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			message = GetComponent<TextMeshProUGUI>();
		}
	}
	
	public void Show(string text, float duration = 0f, bool darkenBackground = false)
	{
		if (animateTextCoroutine != null)
			StopCoroutine(animateTextCoroutine);
		// An earlier message's timer would hide this one.
		if (hideCoroutine != null)
			StopCoroutine(hideCoroutine);

		message.text = text;
		disablerImage.gameObject.SetActive(darkenBackground);
		IsVisible = true;

		if (duration > 0)
		{
			hideCoroutine = StartCoroutine(RunDelayedCoroutine(duration, Hide));
		}
	}
	
	/// <summary>
	/// Unlike Show, this leaves disablerImage in its current state.
	/// </summary>
	public void ShowAnimated(string[] texts, float animInterval, float duration = 0f)
	{
		if (animateTextCoroutine != null)
			StopCoroutine(animateTextCoroutine);
		if (hideCoroutine != null)
			StopCoroutine(hideCoroutine);

		animateTextCoroutine = StartCoroutine(AnimateTextCoroutine(texts, animInterval));

		if (duration > 0)
		{
			hideCoroutine = StartCoroutine(RunDelayedCoroutine(duration, Hide));
		}
	}

	/// <summary>
	/// The texts are shown in order and wrap around, so with three texts the index goes 0, 1, 2, 0
	/// and so on. The loop ends once IsVisible is false, which is checked after each interval. An
	/// empty array throws on the first read.
	/// </summary>
	private IEnumerator AnimateTextCoroutine(string[] texts, float animInterval)
	{
		IsVisible = true;
		int index = 0;
		while (IsVisible)
		{
			message.text = texts[index++];
			index %= texts.Length;
			yield return WaitForSecondsCoroutine(animInterval);
		}
		animateTextCoroutine = null;
	}

	/// <summary>
	/// Hide stops the animation but keeps the current text, while Clear also empties the text.
	/// </summary>
	public void Hide()
	{
		IsVisible = false;
		disablerImage.gameObject.SetActive(false);

		if (animateTextCoroutine != null)
			StopCoroutine(animateTextCoroutine);
	}

	public void Clear()
	{
		message.text = null;
		disablerImage.gameObject.SetActive(false);
		IsVisible = false;
	}
}
