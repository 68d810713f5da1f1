/*
 * Screen flash for thunder: the coroutine tints the render image gray and toggles the white fade
 * background three times in 0.05 second steps. It then clears the fade color and restores the
 * image to white. The first instance in a scene becomes the shared Instance.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ThunderEffectController : CustomMonoBehaviour {
    
    public static ThunderEffectController Instance {
        get { return instance; }
    }

    private static ThunderEffectController instance;

    private RawImage renderTargetImage;

    private Color whiteColor = new Color(1f, 1f, 1f, 1f);
    private Color thunderBackgroundColor = new Color(.5f, .5f, .5f, 1f);
    private Color transparentColor = new Color(0f, 0f, 0f, 0f);

    private void Awake() {
        if( !instance ) {
            instance = this;

            renderTargetImage = GetComponent<RawImage>();
        }
    }

    /// <summary>
    /// The sequence lasts about 0.25 seconds, and the image stays gray for all of it.
    /// </summary>
    public IEnumerator ThunderCoroutine() {
        FadeBackgroundEffectController.Instance.SetColor(whiteColor);
        FadeBackgroundEffectController.Instance.Show();

        renderTargetImage.color = thunderBackgroundColor;

        yield return new WaitForSeconds(.05f);

        FadeBackgroundEffectController.Instance.Hide();

        yield return new WaitForSeconds(.05f);

        FadeBackgroundEffectController.Instance.Show();

        yield return new WaitForSeconds(.05f);

        FadeBackgroundEffectController.Instance.Hide();

        yield return new WaitForSeconds(.05f);

        FadeBackgroundEffectController.Instance.Show();

        yield return new WaitForSeconds(.05f);

        FadeBackgroundEffectController.Instance.Hide();

        FadeBackgroundEffectController.Instance.SetColor(transparentColor);

        renderTargetImage.color = whiteColor;
    }
}
