// Stand-in for Unity's Texture2D: a texture that keeps its pixels (blank, all clear, when made).
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            base.width = width;
            base.height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public void Apply() { }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new System.ArgumentException("The array must hold width * height colors.");
            colors.CopyTo(pixels, 0);
        }
    }
}
