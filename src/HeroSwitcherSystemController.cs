using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
public class ShowedHeroChanges
{
	public bool useScale;
	[Range(0, 2)]
	public float scaleChangeAmout;
	public bool useDark;
	[Range(0, 1)]
	public float darkChangeAmount;
	public Color lockedCharacterColor;
}


/// <summary>
/// Rotating carousel that places the heroes on a circle and spins the platform to bring the chosen
/// one to the front.
/// </summary>
public class HeroSwitcherSystemController : CustomMonoBehaviour
{
	#region enums
	private enum Change
	{
		None,
		Decrease,
		Increase
	}
	#endregion

	#region Headers Fields 1st convention
	[Space]
	public TextMeshProUGUI selectedHeroNameText;

	[Space]
	public SelectableHeroController[] heroes;

	[Space]
	public Transform platformCenter;

	[Space]
	public ShowedHeroChanges changes;

	[Space]
	public HeroInfoPanelController heroInfoPanel;
	#endregion

	#region Variables
	private int frontHeroIndex;

	private float angleDiffRad;

	private float radius;

	private bool isSwitching;

	private bool firstFrameAfterActivate = true;

	[HideInInspector]
	public IHeroChooserMenuController mainController;
	#endregion

	#region Public Fields 1st convention
	public float platformWidth = 1;

	public float switchDuration = 0.5f;
	#endregion

	#region Properties
	public SelectableHeroController SelectedHeroInfo
	{
		get { return heroes[frontHeroIndex]; }
	}

	/// <summary>
	/// Player assignment is the active state of this object, so setting it enables or disables the
	/// whole switcher.
	/// </summary>
	public bool PlayerIndexSet
	{
		get { return gameObject.activeSelf; }
		
		set
		{
			gameObject.SetActive(value);
		}
	}

	public bool PlayerReady
	{
		get { return PlayerIndexSet && SelectedHeroInfo.Selected; }

		set
		{
			if (value)
				SoundFxManager.Instance.PlayUiSelect(1);

			SelectedHeroInfo.Selected = value;
		}
	}

	/// <summary>
	/// True when no player is assigned, so an absent switcher does not block the start.
	/// </summary>
	public bool IsReadyForStart
	{
		get {

			if (!PlayerIndexSet)
				return true;
			
			if (PlayerIndexSet && PlayerReady)
				return true;

			return false;
		}
	}

	public float HeroSwitcherAngle
	{
		// Subtracts the 90 degree offset that SetCharactersRotations adds to the platform.
		get { return heroes[0].transform.parent.localRotation.eulerAngles.y - 90; }
	}

	public int FrontHeroIndex
	{
		get { return frontHeroIndex; }
		set { frontHeroIndex = value; }
	}
	#endregion

	#region Events
	private void Awake()
	{
		// Trigonometry stuff
		angleDiffRad = Mathf.PI * 2f / heroes.Length;
		radius = platformWidth / 2;

		// Set the platform rotation to 25°
		transform.GetChild(0).localRotation = Quaternion.Euler(-25, 0, 0);

		InitCharactersPositions();
	}

	private void Update()
	{
		// If not the first frame after activating, we check the player input
		if (!firstFrameAfterActivate && PlayerIndexSet)
		{
			Rewired.Player player = GameManager.Instance.PlayerInput;

			// If we're in ready status, we check the Cancel button
			if (PlayerReady)
			{
				if (player.GetButtonDown("UiCancel"))
					PlayerReady = false;
			}
			else
			{
				// Locked heroes cannot be confirmed, and confirming during a spin is ignored so
				// the hero that was at the front stays selected.
				if (!isSwitching && !SelectedHeroInfo.isLocked && player.GetButtonDown("UiOk"))
					PlayerReady = true;

				HandleSwitchActions();
			}
		}

		// Cleared after the check, so input held while activating is ignored for one frame.
		firstFrameAfterActivate = false;
	}

	private void OnEnable()
	{
		heroInfoPanel.gameObject.SetActive(true);
			
		// Each activation ignores input for a frame, clears the ready state and brings hero 0 back
		// to the front.
		firstFrameAfterActivate = true;
		Reset();
	}

	private void OnDisable()
	{
		heroInfoPanel.gameObject.SetActive(false);
	}
	#endregion

	#region Public Methods
	public void RotateSelector(Direction direction)
	{
		// If we're not switching heroes, then perform a switch
		if (!isSwitching)
		{
			// Play sfx
			SoundFxManager.Instance.PlayUiNavigate(1);

			// Get the target hero index
			int targetHeroIndex = CalculateIndex(frontHeroIndex + (int)direction, heroes.Length);
			StartCoroutine(SwitchHeroCoroutine(targetHeroIndex));

			// We update as soon as possible the index, so if more inputs will get read before the end of the switch,
			// the switch will start again from here
			frontHeroIndex = targetHeroIndex;

			// Update the hero name in hero info panel
			selectedHeroNameText.text = SelectedHeroInfo.name;

			// Update the hero in the hero info panel
			heroInfoPanel.SwitchToCharacter(SelectedHeroInfo.playableCharacter);
		}
	}

	public void UnsetPlayer()
	{
		PlayerReady = false;
		
		PlayerIndexSet = false;
	}

	public void SetCharactersRotations(float angle = 0)
	{
		// Rotates the platform by a certain angle
		heroes[0].transform.parent.localRotation = Quaternion.Euler(0, angle + 90, 0);

		// Avoids selectedHeroes to rotate so they appear to stand while the platform rotates
		foreach (var hero in heroes)
		{
			// World rotation is reset so sprites keep facing the camera while the parent turns.
			hero.transform.rotation = Quaternion.identity;

			hero.SetHeroFrontValue();
		}
	}
	#endregion

	#region Private Methods 1st convention
	private void Reset()
	{
		PlayerReady = false;

		// Set the first index to the first character
		frontHeroIndex = 0;

		// Stop the switch operation if something went wrong
		isSwitching = false;

		// Reset the platform rotation
		SetCharactersRotations(0);

		// Update the hero name
		selectedHeroNameText.text = SelectedHeroInfo.name;
	}

	private void InitCharactersPositions()
	{
		// In this case we first rotate the focus pieces and then the hero piece to keep the focus over the character
		heroes[0].transform.parent.localRotation = Quaternion.Euler(0, 90, 0);

		for (int i = 0; i < heroes.Length; i++)
		{
			SelectableHeroController hero = heroes[i];

			// Hero i sits at angle i·angleDiffRad on a circle of half the platform width.
			hero.transform.localPosition = new Vector3(Mathf.Cos(i * angleDiffRad), 0, Mathf.Sin(i * angleDiffRad)) * radius;

			hero.SetChanges(changes);

			hero.SetRadius(radius);
		}
	}

	private void HandleSwitchActions()
	{
		// If the left button is pressed, switch to the next hero
		if (GameManager.Instance.PlayerInput.GetButton("UiLeft"))
			RotateSelector(Direction.Left);

		// If the right button is pressed, switch to the previous hero
		else if (GameManager.Instance.PlayerInput.GetButton("UiRight"))
			RotateSelector(Direction.Right);
	}

	private int CalculateIndex(int index, int length)
	{
		// Sums of length to avoid negative indices
		while(index < 0)
			index += length;

		return index % length;
	}
	#endregion

	#region Coroutines
	private IEnumerator SwitchHeroCoroutine(int targetHeroIndex)
	{
		isSwitching = true;

		// LerpAngle takes the shortest path, so a wrap from the last to the first hero turns one
		// step, not a full lap.
		float angleDiffInDeg = angleDiffRad * Mathf.Rad2Deg;
		float currentAngle = angleDiffInDeg * frontHeroIndex;
		float targetAngle = angleDiffInDeg * targetHeroIndex;

		yield return StartCoroutine(LerpCoroutine((t) =>
		{
			SetCharactersRotations(Mathf.LerpAngle(currentAngle, targetAngle, t));

		}, durationInSeconds:switchDuration, useRealTime: true));

		isSwitching = false;
	}
	#endregion
}
