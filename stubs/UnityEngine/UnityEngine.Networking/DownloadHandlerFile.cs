// Stand-in for Unity's DownloadHandlerFile: writes a reply's body to a file as it arrives.
using System.IO;

namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly object sync = new object();
        FileStream file;

        public DownloadHandlerFile(string path) { file = File.Create(path); }

        internal override void ReceiveData(byte[] bytes, int count) { lock (sync) file?.Write(bytes, 0, count); }

        internal override void Complete() { Close(); }

        /// <summary>Flushes and closes the file.</summary>
        public void Close()
        {
            lock (sync)
            {
                file?.Dispose();
                file = null;
            }
        }

        public override void Dispose() { Close(); }
    }
}
