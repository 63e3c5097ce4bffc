// Stand-in for Unity's Texture2D: a texture that keeps its pixels (blank, all clear, when made).
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) { Reinitialize(width, height); }

        public Color GetPixel(int x, int y)
        {
            return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public void Apply() { }

        public Color32[] GetPixels32() { return GetPixels32(0); }

        public Color32[] GetPixels32(int miplevel)
        {
            var result = new Color32[pixels.Length];
            for (int i = 0; i < pixels.Length; i++) result[i] = pixels[i];
            return result;
        }

        /// <summary>The colour at (u, v), blended from the four nearest pixels; the texture repeats past its edges.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color Pixel(int px, int py) { return pixels[(((py % height) + height) % height) * width + ((px % width) + width) % width]; }
            return Color.Lerp(Color.Lerp(Pixel(x0, y0), Pixel(x0 + 1, y0), fx), Color.Lerp(Pixel(x0, y0 + 1), Pixel(x0 + 1, y0 + 1), fx), fy);
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new System.ArgumentException("The array must hold width * height colors.");
            colors.CopyTo(pixels, 0);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height) { }

        /// <summary>Reads the pixels of the active render texture (or the screen) in the rectangle into the texture at
        /// (destX, destY): blank, as nothing is drawn.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.clear);
        }

        /// <summary>Gives the texture a new size, all its pixels clear (ImageConversion.LoadImage loads into it).</summary>
        internal void Reinitialize(int width, int height)
        {
            base.width = width;
            base.height = height;
            pixels = new Color[width * height];
        }
    }
}
