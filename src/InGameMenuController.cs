/*
 * Pauses the game while this menu is enabled: it saves the time scale, sets it to zero and
 * restores the saved value on disable. Its buttons switch the gauges status or ask before
 * returning to the main menu.
 */
using UnityEngine;

public class InGameMenuController : CustomMonoBehaviour
{
    private float savedTimeScale;

    void OnEnable()
    {
        savedTimeScale = Time.timeScale;
        Time.timeScale = 0;
    }

    void OnDisable()
    {
        Time.timeScale = savedTimeScale;
    }

    public void OnContinueButtonPressed()
    {
        ScreenGaugesController.Instance.GaugesStatus = GaugesStatus.InGame;
    }

    public void OnOptionsButtonPressed()
    {
        ScreenGaugesController.Instance.GaugesStatus = GaugesStatus.Options;
    }

    public void OnMainMenuButtonPressed()
    {
        // NO calls AllowChoice on this object's MenuController, so the menu takes input again.
        PromptDialogController.Instance.Show("This will end current session! Are you sure?", DialogType.Question, "YES", "NO", "OK", () => GameManager.Instance.GotoMainMenu(), GetComponent<MenuController>().AllowChoice);
    }
}
