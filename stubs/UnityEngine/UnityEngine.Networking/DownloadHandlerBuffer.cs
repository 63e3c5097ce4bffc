// Stand-in for Unity's DownloadHandlerBuffer: keeps a reply's body in memory.
using System.IO;

namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream buffer = new MemoryStream();

        public override byte[] data { get { lock (buffer) return buffer.ToArray(); } }

        internal override void ReceiveData(byte[] bytes, int count) { lock (buffer) buffer.Write(bytes, 0, count); }
    }
}
