// Stand-in for TextMesh Pro's TextMeshProUGUI: a UI text that keeps its text, font size and
// shared material, and draws nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text;
        public float fontSize;
        public Material fontSharedMaterial = new Material();
    }
}
