/*
 * Runs the intro splash as one coroutine. It lerps the splash from transparent to opaque, blinks
 * the prompt text until a touch or left mouse press, lerps it back out and then loads the main
 * menu. Update quits on UiCancel at any point.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IntroController : CustomMonoBehaviour
{
    [Space]
    public Image splash;
    public TextMeshProUGUI splashText;

    Color opaqueColorWhite = new Color(1f, 1f, 1f, 1f);
    Color transparentColorBlack = new Color(0f, 0f, 0f, 0f);

    public IEnumerator Start()
    {
        splash.gameObject.SetActive(true);
        yield return StartCoroutine(LerpCoroutine(t => splash.color = Color.Lerp(transparentColorBlack, opaqueColorWhite, t), null, null, 1f));

        splashText.enabled = true;
        float time = 0f;
        // The blink timer runs inside the wait predicate, which is checked each frame. The text
        // toggles every 0.5 s of accumulated time until input arrives.
        yield return new WaitUntil(() =>
        {
            time += Time.deltaTime;
            if (time >= 0.5f)
            {
                time = 0f;
                splashText.enabled = !splashText.enabled;
            }
            return Input.touchCount > 0 || Input.GetMouseButton(0);
        });
        splashText.enabled = false;

        yield return StartCoroutine(LerpCoroutine(t => splash.color = Color.Lerp(opaqueColorWhite, transparentColorBlack, t), null, null, 1f));
        splash.gameObject.SetActive(false);

        GameManager.Instance.LoadScene(Level.MainMenu);
    }

    void Update()
    {
        if (GameManager.Instance.PlayerInput.GetButtonDown("UiCancel"))
        {
            Application.Quit();
        }
    }
}
