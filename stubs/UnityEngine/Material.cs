// Stand-in for Unity's UnityEngine.Material and Shader: a material holds the colour properties set
// on it, by property id; Shader.PropertyToID gives each property name its id.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

        public Material(Shader shader = null)
        {
            this.shader = shader;
        }

        public Shader shader { get; }

        public void SetColor(int nameID, Color value) => colors[nameID] = value;

        /// <summary>A colour never set reads as (0, 0, 0, 0).</summary>
        public Color GetColor(int nameID) => colors.TryGetValue(nameID, out var c) ? c : default(Color);
    }
}
