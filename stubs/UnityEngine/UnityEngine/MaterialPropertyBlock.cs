// Stand-in for Unity's MaterialPropertyBlock: values a renderer draws with over those of its materials, by property
// name; a renderer keeps a copy of the block set on it. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public bool isEmpty { get { return colors.Count == 0; } }

        public void SetColor(string name, Color value) { colors[name] = value; }

        /// <summary>The colour set under the name; clear (all zero) if none is.</summary>
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : new Color(0f, 0f, 0f, 0f); }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            colors.Clear();
            foreach (var pair in other.colors) colors[pair.Key] = pair.Value;
        }
    }
}
