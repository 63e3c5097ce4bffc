// Stand-in for Unity's ResourceRequest: an asset loading from the Resources folder, done on the next frame of the
// stand-in's loop.
namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest() : base(null) { }

        public Object asset { get; internal set; }
    }
}
