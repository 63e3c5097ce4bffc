/*
 * Adapts the static ResourceCloud to the bundle source interface with order 0. Both lookups return
 * null while the cloud is disabled.
 */
namespace ResourceManager.Cloud
{
	internal sealed class CloudBundleSource : IExternalBundleSource
	{
		public int Order
		{
			get
			{
				return 0;
			}
		}

		public string[] GetAssetBundleDependencies(string resourceBundleID)
		{
			if(!ResourceCloud.Enabled)
				return null;

			return ResourceCloud.GetBundleDependencies(resourceBundleID);
		}
		public ResourceBundleLoadRequest LoadAssetBundle(ResourceBundle resourceBundle, string assetBundleID, uint crc)
		{
			if(!ResourceCloud.Enabled)
				return null;

			// The assetBundleID argument is unused; the cloud uses resourceBundle's own
			// AssetBundleID.
			return ResourceCloud.DownloadBundle(resourceBundle, crc);
		}
	}
}
