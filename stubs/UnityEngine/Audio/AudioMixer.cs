// Stand-in for Unity's UnityEngine.Audio.AudioMixer: an asset that holds its exposed float
// parameters (in Unity, exposed in the mixer editor; here by the host with Expose). Getting or
// setting a name that is not exposed returns false and changes nothing.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>Host side: exposes a parameter with its starting value.</summary>
        public void Expose(string name, float value) => parameters[name] = value;

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);

        public bool SetFloat(string name, float value)
        {
            if (!parameters.ContainsKey(name)) return false;
            parameters[name] = value;
            return true;
        }
    }
}
