/*
 * Shows a singleton alert made of an Image panel and a child Text, which IsVisible switches
 * together. Show displays a message. With a positive duration, it disables every player's input
 * maps until a timer hides the alert and runs the optional hide callback. With no duration, the
 * alert stays up and input is left unchanged.
 */
using Rewired;
using System;
using UnityEngine;
using UnityEngine.UI;

public class OnScreenAlertController : CustomMonoBehaviour 
{

	private static OnScreenAlertController instance;

	private Image panel;
	private Text message;
	private Coroutine hideCoroutine;

	public static OnScreenAlertController Instance
	{
		get { return instance; }
	}

	public bool IsVisible
	{
		// The alert counts as visible only when both the panel and the text are enabled.
		get { return message.enabled && panel.enabled; }
		set
		{
			panel.enabled = value;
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
		// Components are looked up only for the first instance, so a second copy keeps null
		// references.
		if (instance == null)
		{
			instance = this;
			panel = GetComponent<Image>();
			message = GetComponentInChildren<Text>();
		}
	}
	
	public void Show(string text, float duration = 0, Action hideAction = null)
	{
		message.text = text;
		IsVisible = true;
		// Only the latest alert's timer hides it; an earlier timer still runs its hideAction.
		hideCoroutine = null;

		if (duration > 0)
		{
			SetInputState(false);

			Coroutine timer = null;
			timer = hideCoroutine = StartCoroutine(RunDelayedCoroutine(duration, () => 
			{
				if (timer == hideCoroutine)
					Hide();
				if (hideAction != null)
					hideAction();
				// The input stays locked while a later timed alert is pending.
				if (hideCoroutine == null || timer == hideCoroutine)
					SetInputState(true);
			}));
		}
	}

	public void Hide()
	{
		IsVisible = false;
	}

	public void Clear()
	{
		message.text = null;
		IsVisible = false;
	}

	private void SetInputState(bool state)
	{
		// The input state is applied to every player Rewired reports, not to a single one.
		foreach (var player in ReInput.players.AllPlayers)
		{
			player.controllers.maps.SetAllMapsEnabled(state);
		}
	}
}
