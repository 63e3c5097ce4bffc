// Stand-in for Unity's CanvasRenderer: keeps the colour a UI graphic is tinted with; nothing is drawn.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        Color color = Color.white;

        public Color GetColor() { return color; }
        public void SetColor(Color value) { color = value; }
        public void SetAlpha(float alpha) { color.a = alpha; }

        Mesh mesh;
        Material material;
        public void SetMesh(Mesh value) { mesh = value; }
        public void SetMaterial(Material value, Texture texture) { material = value; if (value != null && texture != null) value.mainTexture = texture; }
    }
}
