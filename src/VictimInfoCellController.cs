/*
 * Holds one victim row's image and score text, plus a flag, reset on enable, that
 * ScorePanelController waits on before counting.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VictimInfoCellController : CustomMonoBehaviour
{
    [Space]
    public Image victimImage;
    public TextMeshProUGUI scoreText;

    public bool IsAnimationFinished { get; set; }

    void OnEnable()
    {
        IsAnimationFinished = false;
    }

    private void OnAnimationFinished()
    {
        IsAnimationFinished = true;
    }
}
