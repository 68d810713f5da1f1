// Stand-in for Unity's UnityEngine.UI.Text: holds its text and colour and draws nothing.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }
}
