using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Singleton driving the end-of-game cutscene: comic frames under the first child, then scrolling
/// credits, then the main menu.
/// </summary>
public class EndGameController : CustomMonoBehaviour
{
	#region Enums
	public enum EndGameAnimation
	{
		None,
		Novel,
		Credits
	}
	#endregion

	#region Header Fields 1st Convention

	[Header("References:")]
	public RectTransform rootCanvasRectTransform;

	public TextMeshProUGUI creditsText;

	public Rewired.ComponentControls.TouchButton skipButton;
	#endregion


	#region Other Variables
	private static EndGameController instance;

	private List<Image> frameList;

	private Vector3 creditsStartPosition;

	private Color transparentColor = new Color(0, 0, 0, 0);
	private Color opaqueColor = new Color(1, 1, 1, 1);

	private EndGameAnimation currentAnimation = EndGameAnimation.None;

	private float oldTimeScale;
	#endregion

	#region Properties	
	public static EndGameController Instance
	{
		get { return instance; }
	}
	#endregion


	#region Events
	void Awake()
	{
		// Singleton logic
		if(!instance)
		{
			instance = this;

			// Get all the frames of the novel in the first child of the panel
			frameList = transform.GetChild(0).GetChildren().Select(x => x.GetComponent<Image>()).ToList();
		}
	}

	void Start() {
		if (instance == this) {
			// First of all, disable all the frames
			frameList.ForEach(image => {
				image.gameObject.SetActive(false);
				image.color = transparentColor;
			});
		}
	}
	#endregion


	#region Public Methods
	public void PlayEndGameSequence()
	{
		// Enable the skip button
		skipButton.gameObject.SetActive(true);
		
		StartCoroutine(PlayEndGameSequenceCoroutine());
	}

	public void OnSkipTapped()
	{
		// If we're in novel mode, skip to credits
		if (currentAnimation == EndGameAnimation.Novel)
		{
			currentAnimation = EndGameAnimation.Credits;
		}
		// Else exit the game
		else
		{
			// Disable the skip button
			skipButton.gameObject.SetActive(false);

			// Stop all the coroutine playing the cutscene
			StopAllCoroutines();

			// Reset the game state
			Time.timeScale = oldTimeScale;

			// Reset credits to their starting position
			creditsText.transform.position = creditsStartPosition;
			creditsText.transform.parent.gameObject.SetActive(false);
			
			// Back to main menu
			GameManager.Instance.GotoMainMenu();
		}
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// Plays the cutscene of the end of the game in this order:
	/// 1. Plays the Novel part of the ending.
	/// 2. Plays the Credits part of the ending.
	/// 3. Goes back to the main menu
	/// </summary>
	/// <returns></returns>
	IEnumerator PlayEndGameSequenceCoroutine()
	{
		// The saved scale is restored when the credits finish or when a skip exits early, so
		// gameplay resumes at its previous speed.
		oldTimeScale = Time.timeScale;
		// With time frozen, every wait and lerp in this cutscene must use real time or it would
		// never advance.
		Time.timeScale = 0;

		// Lock the gauges to avoid they get in the credits animations
		ScreenGaugesController.Instance.InGameMenuLocked = true;

		SoundTrackManager.Instance.PlayCreditsTheme();

		// Play novel part
		yield return StartCoroutine(PlayNovelCoroutine());

		// Play credits part
		yield return StartCoroutine(PlayCreditsCoroutine());

		// Disable the skip button so the player don't interfere with the transition back to main menu
		skipButton.gameObject.SetActive(false);

		// Wait 2 seconds
		yield return WaitForSecondsCoroutine(2f, true);

		// Go back to Main Menu
		GameManager.Instance.GotoMainMenu();
	}

	/// <summary>
	/// Plays the ending novel: a set of images appearing, fading out and the fading out with a black screen at the end.
	/// </summary>
	/// <returns></returns>
	IEnumerator PlayNovelCoroutine()
	{
		currentAnimation = EndGameAnimation.Novel;

		// Each frame fades in over the previous one, which is hidden only afterwards, so no black
		// gap shows between frames.
		for (int i = 0; i < frameList.Count; i++)
		{
			Image currentFrame = frameList[i];

			// Enable the current frame
			currentFrame.gameObject.SetActive(true);

			// Fade in
			yield return StartCoroutine(LerpCoroutine((t) =>
			{
				currentFrame.color = Color.Lerp(transparentColor, opaqueColor, t);
			}, interruptCondition: () => (currentAnimation != EndGameAnimation.Novel), completedAction: null, durationInSeconds: 1, operationType: LerpOperationType.Incremental, useRealTime: true));

			// If we're supposed to skip, get out
			if (currentAnimation != EndGameAnimation.Novel)
			{
				// Disable the entire novel
				frameList.ForEach(image =>
				{
					image.gameObject.SetActive(false);
					image.color = transparentColor;
				});
				yield break;
			}

			// If not on the first image, disable the previous one
			if (i > 0)
			{
				Image previousFrame = frameList[i - 1];
				previousFrame.color = transparentColor;
				previousFrame.gameObject.SetActive(false);
			}

			// Wait 3 seconds before playing the next frame
			yield return WaitForSecondsCoroutine(3f, true);
		}

		// After all the frames played, disable the last one
		Image lastFrame = frameList.Last();

		// Fade out
		yield return StartCoroutine(LerpCoroutine((t) =>
		{
			lastFrame.color = Color.Lerp(opaqueColor, transparentColor, t);
		}, interruptCondition: null, completedAction: null, durationInSeconds: 1, operationType: LerpOperationType.Incremental, useRealTime: true));
		
		lastFrame.gameObject.SetActive(false);
	}

	/// <summary>
	/// Plays the credits: the credits are moved up the screen in a few seconds, after that all the credits are played.
	/// </summary>
	/// <returns></returns>
	IEnumerator PlayCreditsCoroutine()
	{
		currentAnimation = EndGameAnimation.Credits;

		// Enable the credits top level object
		creditsText.transform.parent.gameObject.SetActive(true);
		
		// Stored so both normal completion and a skip exit can put the text back for the next
		// playthrough.
		creditsStartPosition = creditsText.transform.position;
		// Travel is the text height plus the screen height, scaled by the canvas scale to world
		// units; a 1000 tall text at scale 0.5 moves 635 units up.
		Vector3 creditsDestinationPosition = creditsStartPosition + (GameManager.SCREEN_HEIGHT + creditsText.rectTransform.rect.height) * rootCanvasRectTransform.localScale.x * transform.up;

		yield return StartCoroutine(LerpCoroutine((t) =>
		{
			creditsText.transform.position = Vector3.Lerp(creditsStartPosition, creditsDestinationPosition, t);
		}, interruptCondition: null, completedAction: null, durationInSeconds: 30, operationType: LerpOperationType.Incremental, useRealTime: true));

		// Reset credits to their starting position
		creditsText.transform.position = creditsStartPosition;
		creditsText.transform.parent.gameObject.SetActive(false);

		// Reset the game state
		Time.timeScale = oldTimeScale;
	}
	#endregion
}
