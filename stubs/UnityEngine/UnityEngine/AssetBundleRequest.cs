// Stand-in for Unity's AssetBundleRequest: an asset loading from a bundle, done on the next frame of the stand-in's loop.
namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest() : base(null) { }

        public Object asset { get; internal set; }
    }
}
