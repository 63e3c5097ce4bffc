// Stand-in for Unity's AssetBundleManifest: the bundles a build made and the bundles each depends on. The stand-in's
// bundle files carry no manifest, so it names none.
namespace UnityEngine
{
    public class AssetBundleManifest : Object
    {
        public string[] GetAllAssetBundles() { return new string[0]; }

        public string[] GetDirectDependencies(string assetBundleName) { return new string[0]; }
    }
}
