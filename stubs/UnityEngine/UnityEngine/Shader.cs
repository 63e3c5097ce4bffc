// Stand-in for Unity's Shader: a named shader (there is one for every name asked for; none runs) and the number that
// stands for a shader property name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>The same number for the same property name, a different one for each other name.</summary>
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id)) ids.Add(name, id = ids.Count + 1);
                return id;
            }
        }

        Shader(string name) { this.name = name; }

        public static Shader Find(string name) { return new Shader(name); }
    }
}
