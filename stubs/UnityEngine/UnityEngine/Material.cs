// Stand-in for Unity's Material: keeps its name, shader, main texture and the colour properties and texture offsets set
// on it; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        internal Material(string name) { this.name = name; }

        public Material(Material source) : this(source.name)
        {
            mainTexture = source.mainTexture;
            shader = source.shader;
            colors = new Dictionary<string, Color>(source.colors);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Texture mainTexture { get; set; }

        readonly Dictionary<int, Texture> textureIds = new Dictionary<int, Texture>();

        public void SetTexture(int nameID, Texture value) { textureIds[nameID] = value; }
        public Texture GetTexture(int nameID) { return textureIds.TryGetValue(nameID, out Texture value) ? value : null; }

        Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader) : this(shader.name) { this.shader = shader; }

        public Shader shader { get; set; }

        /// <summary>The "_Color" property; white until set.</summary>
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color value) ? value : Color.white; }

        /// <summary>"_MainTex" is the main texture; the others draw nothing here.</summary>
        public void SetTexture(string name, Texture value)
        {
            if (name == "_MainTex") mainTexture = value;
        }

        /// <summary>Draws nothing here.</summary>
        public void SetFloat(string name, float value) { }

        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out Vector2 value) ? value : Vector2.zero; }
    }
}
