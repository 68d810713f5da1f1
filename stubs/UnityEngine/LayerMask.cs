// Stand-in for Unity's UnityEngine.LayerMask: a bit mask of layers (bit n set = layer n included).
namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
    }
}
