// Stand-in for Unity's Shader: a shader named as the project's shaders are (there is one for every name asked for; none
// is compiled or run), the number that stands for a shader property name, and the global properties kept for the
// materials that read them.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();

        Shader(string name) { this.name = name; }

        /// <summary>The shader of that name (Resources or built in); the stand-in has every name.</summary>
        public static Shader Find(string name) { return new Shader(name); }

        /// <summary>The same number for the same property name, a different one for each other name.</summary>
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id)) ids.Add(name, id = ids.Count + 1);
                return id;
            }
        }

        public static void SetGlobalFloat(string name, float value) { globalFloats[name] = value; }

        public static float GetGlobalFloat(string name) { return globalFloats.TryGetValue(name, out float value) ? value : 0f; }
    }
}
