// Stand-in for Unity's UploadHandler: the body a UnityWebRequest sends.
using System;

namespace UnityEngine.Networking
{
    public abstract class UploadHandler : IDisposable
    {
        public virtual byte[] data { get { return null; } }

        public virtual void Dispose() { }
    }
}
