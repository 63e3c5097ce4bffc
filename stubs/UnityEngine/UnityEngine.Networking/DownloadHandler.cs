// Stand-in for Unity's DownloadHandler: receives the body of a UnityWebRequest's reply.
using System;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler : IDisposable
    {
        /// <summary>The body received so far (for a buffer), or null.</summary>
        public virtual byte[] data { get { return null; } }

        internal abstract void ReceiveData(byte[] buffer, int count);

        internal virtual void Complete() { }

        public virtual void Dispose() { }
    }
}
