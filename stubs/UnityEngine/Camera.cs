// Stand-in for Unity's UnityEngine.Camera: the type only (the game passes it through to
// RectTransformUtility); it renders nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }
}
