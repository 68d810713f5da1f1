// Stand-in for TextMesh Pro's ShaderUtilities: the ids of the TMP shader properties that
// src/ sets on a material.
using UnityEngine;

namespace TMPro
{
    public static class ShaderUtilities
    {
        public static readonly int ID_OutlineColor = Shader.PropertyToID("_OutlineColor");
    }
}
