/*
 * Main menu actions: each tap handler switches ScreenGaugesController to the world map, market or
 * options view. UiCancel quits at once, while the quit button asks first.
 */
using UnityEngine;

public class MainMenuController : CustomMonoBehaviour
{
    void Update()
    {
        if (GameManager.Instance.PlayerInput.GetButtonDown("UiCancel"))
        {
            Application.Quit();
        }
    }

    public void OnStartGameTapped()
    {
        // Clears the world-changed flag before the world map is shown.
        LevelManager.Instance.IsWorldChanged = false;
        ScreenGaugesController.Instance.GaugesStatus = GaugesStatus.WorldMap;
    }

    public void OnMarketTapped()
    {
        ScreenGaugesController.Instance.GaugesStatus = GaugesStatus.Market;
    }

    public void OnOptionsTapped()
    {
        ScreenGaugesController.Instance.GaugesStatus = GaugesStatus.Options;
    }

    public void OnQuitTapped()
    {
        // YES quits. NO re-enables this object's MenuController so it responds to input again.
        PromptDialogController.Instance.Show("You are leaving the game!\nAre you sure?", DialogType.Question, "YES", "NO", "OK", () => Application.Quit(), GetComponent<MenuController>().AllowChoice);
    }
}
