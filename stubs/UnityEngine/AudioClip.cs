// Stand-in for Unity's UnityEngine.AudioClip: a named sound of a given length in seconds, with no
// samples. The host creates one with the public constructor.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name, float length = 0f)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }
}
