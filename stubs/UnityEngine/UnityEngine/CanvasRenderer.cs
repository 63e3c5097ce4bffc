// Stand-in for Unity's CanvasRenderer: keeps the colour a UI graphic is tinted with; nothing is drawn.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        Color color = Color.white;

        public Color GetColor() { return color; }
        public void SetColor(Color value) { color = value; }
        public void SetAlpha(float alpha) { color.a = alpha; }

        public void SetMesh(Mesh value) { }
        public void SetMaterial(Material value, Texture texture) { if (value != null && texture != null) value.mainTexture = texture; }
    }
}
