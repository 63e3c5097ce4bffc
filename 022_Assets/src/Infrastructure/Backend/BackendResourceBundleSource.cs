using ResourceManager;
using LibraryContent.ResourceExtension;

namespace LearningLibrary
{
	/// <summary>
	/// Backend resource bundle source.
	/// This is for fetching content resource bundles in the background after the app has loaded.
	/// </summary>
	public class BackendResourceBundleSource : LibraryExternalBundleSource
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LearningLibrary.BackendResourceBundleSource"/> class.
		/// </summary>
		public BackendResourceBundleSource() : base()
		{
		}


		/// <summary>
		/// Loads the asset bundle from the specified bundle ID.
		/// </summary>
		/// <returns>The asset bundle.</returns>
		/// <param name="resourceBundle">Resource bundle.</param>
		/// <param name="resourceBundleID">Resource bundle ID.</param>
		/// <param name="crc">Crc.</param>
		public override ResourceBundleLoadRequest LoadAssetBundle(ResourceBundle resourceBundle, string resourceBundleID, uint crc)
		{
			ResourceBundleLoadRequest loadRequest = base.LoadAssetBundle(resourceBundle, resourceBundleID, crc);

			if (loadRequest != null)
			{
				ContentLoadingScreenProgress progressIndicator = ContentLoadingScreenProgress.Instance;
				if (progressIndicator != null)
				{
					progressIndicator.AddResourceBundleDownload(loadRequest);
				}
			}

			return loadRequest;
		}


		protected override void OnNotFound(string resourceBundleID, string errorID)
		{
			base.OnNotFound(resourceBundleID, errorID);
			DebugResourcesPost.PostResourceDebugMessage(resourceBundleID, resourceBundleID, errorID);
		}

		protected override void OnDownloadFailed(string resourceBundleID, string errorID)
		{
			base.OnDownloadFailed(resourceBundleID, errorID);
			DebugResourcesPost.PostResourceDebugMessage(resourceBundleID, resourceBundleID, errorID);
		}
	}
}
