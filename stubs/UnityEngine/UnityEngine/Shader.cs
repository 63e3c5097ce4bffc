// Stand-in for Unity's Shader: a shader named as the project's shaders are; none is compiled or run. Global
// properties are kept for the materials that read them.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();

        Shader(string name) { this.name = name; }

        /// <summary>The shader of that name (Resources or built in); the stand-in has every name.</summary>
        public static Shader Find(string name) { return new Shader(name); }

        public static void SetGlobalFloat(string name, float value) { globalFloats[name] = value; }

        public static float GetGlobalFloat(string name) { return globalFloats.TryGetValue(name, out float value) ? value : 0f; }
    }
}
