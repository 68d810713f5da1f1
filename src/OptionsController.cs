/*
 * An options screen that pauses the game while open by setting Time.timeScale to 0, then restores
 * the previous scale and saves settings when closed. Its sliders are loaded from GameManager and
 * GamePlayObserver on enable. The isInitialized flag makes the change callbacks ignore the
 * value-changed events fired while those values load, so only user changes are written back.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OptionsController : CustomMonoBehaviour
{

	[Space]
	public Slider masterVolumeSlider;
	public Slider soundFxVolumeSlider;
	public Slider musicVolumeSlider;
	public Slider tutorialSlider;
	public GameObject tutorialSliderFillRect;
	public TextMeshProUGUI tutorialSliderValueText;

	private bool isInitialized;
	private float savedTimeScale;

	private void OnEnable()
	{
		// The scale is saved before pausing, so OnDisable restores whatever scale was active,
		// which is not necessarily 1.
		savedTimeScale = Time.timeScale;
		Time.timeScale = 0;

		masterVolumeSlider.value = GameManager.Instance.MasterVolume;
		soundFxVolumeSlider.value = GameManager.Instance.SfxVolume;
		musicVolumeSlider.value = GameManager.Instance.SoundTrackVolume;
		// The slider is inverted: it is 0 when the tutorial has been played and 1 when it has not.
		tutorialSlider.value = (GamePlayObserver.Instance.IsTutorialPlayed == true) ? 0 : 1;
		isInitialized = true;
	}

	private void OnDisable()
	{
		Time.timeScale = savedTimeScale;
		isInitialized = false;

		SaveManager.SaveSettings();
	}

	public void OnMasterVolumeChanged()
	{
		if (isInitialized) GameManager.Instance.MasterVolume = masterVolumeSlider.value;
	}

	public void OnSoundFxVolumeChanged()
	{
		if (isInitialized) GameManager.Instance.SfxVolume = soundFxVolumeSlider.value;
	}

	public void OnMusicVolumeChanged()
	{
		if (isInitialized) GameManager.Instance.SoundTrackVolume = musicVolumeSlider.value;
	}

	public void OnTutorialSliderValueChanged()
	{
		// A value of 1 means the tutorial will be replayed, so IsTutorialPlayed is cleared; a
		// value of 0 marks it as played. The setup in OnEnable only shows the value.
		if (tutorialSlider.value > 0)
		{
			tutorialSliderValueText.text = "On";
			tutorialSliderFillRect.SetActive(true);
			// The text and fill update even while values load; only the stored flag and the dialog
			// wait for isInitialized.
			if (isInitialized)
			{
				GamePlayObserver.Instance.IsTutorialPlayed = false;

				PromptDialogController.Instance.Show("Tutorial can only be played at start of the first level of the first world.", DialogType.Information, "YES", "NO", "OK");
			}
		}
		else
		{
			tutorialSliderValueText.text = "Off";
			tutorialSliderFillRect.SetActive(false);
			if (isInitialized) GamePlayObserver.Instance.IsTutorialPlayed = true;
		}
	}

	public void OnBackButtonPressed()
	{
		ScreenGaugesController.Instance.Back();
	}

}
