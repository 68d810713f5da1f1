// Stand-in for Unity's UnityEngine.Vector4: four floats (a sprite's border: left, bottom, right, top).
namespace UnityEngine
{
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;
    }
}
