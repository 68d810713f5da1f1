/*
 * Builds the intro scene: a splash image and a TOUCH TO START text that begins disabled, both
 * given to the IntroController.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameBuilder
{
    static void BuildIntro()
    {
        var intro = Obj("Intro");
        Filled<IntroController>(intro, c =>
        {
            c.splash = Add<Image>("Splash", intro.transform, false);
            c.splashText = Add<TextMeshProUGUI>("TouchToStart", intro.transform);
            c.splashText.text = "TOUCH TO START";
            c.splashText.enabled = false;
        });
    }
}
