// Stand-in for Unity's UnityEngine.UI.RawImage: a texture graphic; it holds its colour (in Graphic)
// and draws nothing.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
    }
}
