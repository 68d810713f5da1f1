/*
 * Before each canvas render, including in edit mode, writes outLineColor into the outline colour
 * of textSample's shared font material, so every text using that material changes as well.
 */
using TMPro;
using UnityEngine;

[ExecuteInEditMode]
public class TextMeshProMaterialAnimator : MonoBehaviour
{
    [Space]
    public TextMeshProUGUI textSample;
    [Space]
    public Color outLineColor;

    void OnEnable()
    {
        Canvas.willRenderCanvases += OnPreRenderCanvas;
    }

    void OnDisable()
    {
        Canvas.willRenderCanvases -= OnPreRenderCanvas;
    }

    void OnPreRenderCanvas()
    {
        if (textSample != null)
        {
            textSample.fontSharedMaterial.SetColor(ShaderUtilities.ID_OutlineColor, outLineColor);
        }
    }
}
