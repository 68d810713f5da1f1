/*
 * Runs the hero selection screen: it reads menu input each frame, shows the hero switcher once a
 * player presses something, and starts a new game once the shown hero is confirmed. The switcher
 * is shown or hidden through its PlayerIndexSet, which activates or deactivates its GameObject. On
 * start it stores the chosen hero in GameManager, then fades the screen out and, while the screen
 * is dark, resets the gauges and begins the game.
 */
using UnityEngine;
using Rewired;
using TMPro;


public class HeroChooserMenuController : CustomMonoBehaviour, IHeroChooserMenuController
{
	#region Header Fields 1st convention
	[Space]
	public HeroSwitcherSystemController switcherSystem;
	#endregion

	#region Variables
	private int selectedSwitcherCount;

	private bool firstFrameAfterActivate = true;

	private bool firstPlayerCame = false;

	private bool gameStarted = false;
	#endregion

    private void Awake()
    {
        switcherSystem.mainController = this;
    }
    #region Events
    private void OnEnable()
	{
		selectedSwitcherCount = 0;
		firstPlayerCame = false;
		firstFrameAfterActivate = true;
		gameStarted = false;

		// Hides the switcher until the first Update activates it again.
		switcherSystem.PlayerIndexSet = false;
	}

	private void Update()
	{
		if (gameStarted)
			return;

		// If this is the first update, check the first player
		if (firstFrameAfterActivate)
		{
			firstFrameAfterActivate = false;
			AssignPlayerIfNotAssigned();
		}

		if(!firstPlayerCame)
		{
			// Check if any player start pressing buttons to assign its character
			Player player = GameManager.Instance.PlayerInput;
			if (player.GetButtonDown("UiOk") || player.GetButton("UiLeft") || player.GetButton("UiRight"))
			{
				firstPlayerCame = true;
				selectedSwitcherCount = 1;
			}
		}

		if(firstPlayerCame)
		{
			bool shouldStart = true;
			for (int i = 0; i < 4; i++)
			{
				Player player = GameManager.Instance.PlayerInput;
				if (player.GetButtonDown("UiOk"))
				{
					// A press that has just shown the switcher blocks starting in this frame, so
					// the same press cannot also confirm a hero.
					bool playerWasAssigned = AssignPlayerIfNotAssigned();

					if (playerWasAssigned)
						shouldStart = false;
				}

				if (player.GetButtonDown("UiCancel"))
				{
					EmptyPlayerSwitcherIfAssigned();

					// In any player cancel, go back if there's no player selected
					if(selectedSwitcherCount == 0)
					{
						ScreenGaugesController.Instance.Back();
					}
				}
			}

			// If not all the heroes selected are ready, we can't start
			if(!switcherSystem.IsReadyForStart)
				shouldStart = false;
				
			// IsReadyForStart is true when the switcher is hidden or when its hero is marked
			// ready.
			if (selectedSwitcherCount > 0 && shouldStart)
			{
				PreparePlayerInfosForStart();

				FadeScreenEffectController.Instance.StartFadeOutFadeInSequence(() =>
				{
					ScreenGaugesController.Instance.ResetPlayerGauge();
					ScreenGaugesController.Instance.GaugesStatus = GaugesStatus.InGame;
					GameManager.Instance.NewGame();
				}, duration:2f);

				// Blocks all further Update work until the component is enabled again.
				gameStarted = true;
			}
		}
	}
	#endregion
	
	#region Private Methods 1st convention
	private bool AssignPlayerIfNotAssigned()
	{
		if(!switcherSystem.PlayerIndexSet)
		{
			switcherSystem.PlayerIndexSet = true;
			return true;
		}

		return false;
	}

	private void EmptyPlayerSwitcherIfAssigned()
	{
		switcherSystem.UnsetPlayer();
	}

	private void PreparePlayerInfosForStart()
	{
		HeroSaveDataInfo heroInfo = switcherSystem.heroInfoPanel.HeroSaveDataInfoList.Find(x => x.PlayableCharacter == switcherSystem.SelectedHeroInfo.playableCharacter);

		PlayerInfo newPlayerInfo = new PlayerInfo();
		newPlayerInfo.PlayableCharacter = switcherSystem.SelectedHeroInfo.playableCharacter;
		// Save data is passed on only for a hero above level 1; a level 1 hero starts with null.
		newPlayerInfo.HeroSaveDataInfo = heroInfo.Level > 1 ? heroInfo : null;

		GameManager.Instance.PlayerInfo = newPlayerInfo;
	}

    #endregion

    #region Public Methods
    public void OnHeroSelected(PlayableCharacter playableCharacter)
    {
    }

    #endregion

    public void OnMarketTapped()
    {
        ScreenGaugesController.Instance.GaugesStatus = GaugesStatus.Market;
    }
}
