// Stand-in for Unity's RenderTexture: a texture that rendering would draw into, keeping its size and settings;
// nothing is drawn, so what is read from it is blank.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        /// <summary>The render texture drawn into and read from (ReadPixels); null for the screen.</summary>
        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool autoGenerateMips { get; set; } = true;
        public bool useMipMap { get; set; }

        public bool Create() { return true; }
        public void Release() { }
    }
}
