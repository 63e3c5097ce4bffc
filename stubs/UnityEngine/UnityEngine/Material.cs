// Stand-in for Unity's Material: keeps its name, main texture, shader and colours; nothing is drawn.
namespace UnityEngine
{
    public class Material : Object
    {
        internal Material(string name) { this.name = name; }

        public Material(Material source) : this(source.name) { mainTexture = source.mainTexture; }

        public Texture mainTexture { get; set; }

        readonly System.Collections.Generic.Dictionary<int, Texture> textures = new System.Collections.Generic.Dictionary<int, Texture>();

        public void SetTexture(int nameID, Texture value) { textures[nameID] = value; }
        public Texture GetTexture(int nameID) { return textures.TryGetValue(nameID, out Texture value) ? value : null; }

        readonly System.Collections.Generic.Dictionary<string, Color> colors = new System.Collections.Generic.Dictionary<string, Color>();

        public Material(Shader shader) : this(shader.name) { this.shader = shader; }

        public Shader shader { get; set; }

        public void SetColor(string name, Color value) { colors[name] = value; }
    }
}
