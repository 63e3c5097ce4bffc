// Stand-in for Unity's ImageConversion: a Texture2D's pixels written as a PNG image, and a PNG or JPG image read into a
// texture, through the StbImageWriteSharp and StbImageSharp packages.
using System.IO;

namespace UnityEngine
{
    public static class ImageConversion
    {
        /// <summary>The texture as an 8-bit RGBA PNG image, its top row first.</summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int width = tex.width, height = tex.height;
            Color32[] pixels = tex.GetPixels32();
            var data = new byte[width * height * 4];
            // The texture's rows run bottom up, the image's top down.
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    data[i] = c.r;
                    data[i + 1] = c.g;
                    data[i + 2] = c.b;
                    data[i + 3] = c.a;
                }
            using (var png = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
                return png.ToArray();
            }
        }

        /// <summary>Decodes a PNG or JPG image into the texture, which takes the image's size; false, the texture left as
        /// it was, if the bytes are no such image.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            StbImageSharp.ImageResult image;
            try { image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (System.Exception) { return false; }
            int width = image.Width, height = image.Height;
            var colors = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    colors[y * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            tex.Reinitialize(width, height);
            tex.SetPixels(colors);
            return true;
        }

        /// <summary>Stand-in only: a texture of an image file's pixels (Resources and bundle data); null if the file is
        /// no PNG or JPG image.</summary>
        internal static Texture2D LoadTexture(string file)
        {
            var texture = new Texture2D(2, 2);
            return texture.LoadImage(File.ReadAllBytes(file)) ? texture : null;
        }
    }
}
