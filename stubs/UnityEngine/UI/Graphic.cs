// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic: the base of the UI elements that
// would draw; it holds its colour and draws nothing. Its RectTransform is the transform of a UI object.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
