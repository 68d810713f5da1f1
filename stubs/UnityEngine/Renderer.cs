// Stand-in for Unity's UnityEngine.Renderer, SpriteRenderer and ParticleSystemRenderer: they hold
// their state (enabled, sorting, sprite, colour) and draw nothing. bounds is the world box of what
// the renderer would draw.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        /// <summary>World-space box around the local box, through the transform chain.</summary>
        public Bounds bounds
        {
            get
            {
                var local = LocalBounds;
                Vector3 min = Vector3.zero, max = Vector3.zero;
                for (var i = 0; i < 8; i++)
                {
                    var corner = transform.TransformPoint(new Vector3(
                        (i & 1) == 0 ? local.min.x : local.max.x,
                        (i & 2) == 0 ? local.min.y : local.max.y,
                        (i & 4) == 0 ? local.min.z : local.max.z));
                    min = i == 0 ? corner : new Vector3(System.Math.Min(min.x, corner.x), System.Math.Min(min.y, corner.y), System.Math.Min(min.z, corner.z));
                    max = i == 0 ? corner : new Vector3(System.Math.Max(max.x, corner.x), System.Math.Max(max.y, corner.y), System.Math.Max(max.z, corner.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override Bounds LocalBounds => sprite != null ? sprite.bounds : base.LocalBounds;
    }

    public class ParticleSystemRenderer : Renderer
    {
    }
}
