// Stand-in for Unity's UnityEngine.TextMesh: a 3D text component that holds its text, size and
// colour and draws nothing.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public float characterSize { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }
}
