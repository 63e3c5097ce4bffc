// Stand-in for Unity's UploadHandlerRaw: sends the given bytes.
namespace UnityEngine.Networking
{
    public sealed class UploadHandlerRaw : UploadHandler
    {
        readonly byte[] bytes;

        public UploadHandlerRaw(byte[] data) { bytes = data; }

        public override byte[] data { get { return bytes; } }
    }
}
