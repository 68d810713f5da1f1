// Stand-in for Unity's UnityEngine.UI.Image: holds its sprite, type and fill amount (clamped to
// 0..1) and draws nothing. SetNativeSize sizes its RectTransform to the sprite's pixels, at the
// canvas's default 100 reference pixels per unit.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        private float fill = 1f;

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }

        public void SetNativeSize()
        {
            if (sprite == null) return;
            var scale = 100f / sprite.pixelsPerUnit;
            rectTransform.sizeDelta = new Vector2(sprite.rect.width * scale, sprite.rect.height * scale);
        }
    }
}
