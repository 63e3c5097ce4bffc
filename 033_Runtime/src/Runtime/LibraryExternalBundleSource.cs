namespace LibraryContent.ResourceExtension
{
	using Database;
	using ResourceManager;
	using UnityEngine;
	using Utils.Unity;

	/// <summary>The default <see cref="IExternalBundleSource">IExternalBundleSource</see> used by the application content library.</summary>
	public class LibraryExternalBundleSource : IExternalBundleSource
	{
		/// <summary>The cool down interval in seconds for when to update the download progress.</summary>
		protected float updateProgressInterval = 0.5f;

		/// <summary>Gets the desired load order priority.</summary>
		public virtual int Order { get { return -1000; } }

		/// <summary>Returns the names for all external asset bundles that the given resource bundle is dependent on.</summary>
		public virtual string[] GetAssetBundleDependencies(string resourceBundleID)
		{
			var resourceAsset = ContentApplication.ContentDatabase.GetResourceAssetByID(resourceBundleID);
			if(resourceAsset == null)
				return null;

			return resourceAsset.Dependencies;
		}

		/// <summary>Starts loading the given resource bundle from an external source.</summary>
		public virtual ResourceBundleLoadRequest LoadAssetBundle(
			ResourceBundle resourceBundle, 
			string resourceBundleID,
			uint crc)
		{
			var loadRequest = new ResourceBundleLoadRequest(resourceBundle);

			var contentDatabase = ContentApplication.ContentDatabase;
			var contentCache = ContentApplication.ContentCache;
			var contentDownloader = ContentApplication.AssetDownloader;

			var resourceAsset = contentDatabase.GetResourceAssetByID(resourceBundleID);
			if(resourceAsset == null) 
			{
				OnNotFound(resourceBundleID, "NO_RESOURCE_ASSET_FOUND");
				loadRequest.SetFailed("The resource asset could not be found.");
				return loadRequest;
			}

			var assetFile = resourceAsset.GetFile();
			if(assetFile == null) 
			{
				OnNotFound(resourceBundleID, "NO_RESOURCE_ASSET_FILE_FOUND");
				loadRequest.SetFailed("The resource asset file could not be found.");
				return loadRequest;
			}

			string assetCachePath = contentCache.GetAssetFile(assetFile, true);

			// Can the asset be found in the cache?
			if(!string.IsNullOrEmpty(assetCachePath))
				loadRequest.StartLoadingBundle(assetCachePath, crc);
			else 
			{
				// Download the asset since it's missing locally
				var assetDownloadRequest = contentDownloader.DownloadAsset(
					assetFile,
					delegate(AssetFile file, bool success, string errorID)
					{
						if(success) 
						{
							assetCachePath = contentCache.GetAssetFile(assetFile, true);
							if(!string.IsNullOrEmpty(assetCachePath))
								loadRequest.StartLoadingBundle(assetCachePath, crc);
							else 
							{
								OnDownloadFailed(resourceBundleID, "NOT_FOUND_IN_CACHE");
								loadRequest.SetFailed("The resource asset file was not found in the cache.");
							}
							return;
						}

						OnDownloadFailed(resourceBundleID, errorID);
						loadRequest.SetFailed(string.Format("Failed to download the resource asset file with error: {0}", errorID));
						return;
					});

				// Start updating the download progress
				TimedTasks.Schedule<ResourceBundleLoadRequest, ContentAssetFileDownloader.DownloadRequest>(UpdateLoadRequestDownloadProgress, 
					loadRequest, 
					assetDownloadRequest, 
					true, 
					updateProgressInterval);
			}

			return loadRequest;
		}

		/// <summary>Called when a resource asset bundle is not found.</summary>
		protected virtual void OnNotFound(string resourceBundleID, string errorID)
		{
			Debug.LogErrorFormat("Unable to find resource bundle [{0}]: {1}", resourceBundleID, errorID);
		}

		/// <summary>Called when we have failed to download the resource asset bundle.</summary>
		protected virtual void OnDownloadFailed(string resourceBundleID, string errorID)
		{
			Debug.LogErrorFormat("Unable to download the resource bundle [{0}]: {1}", resourceBundleID, errorID);
		}

		/// <summary>Updates a <see cref="ResourceBundleLoadRequest">ResourceBundleLoadRequest</see> download progress from the given <see cref="ContentAssetFileDownloader.DownloadRequest">DownloadRequest</see>.</summary>
		private static void UpdateLoadRequestDownloadProgress(
			ResourceBundleLoadRequest loadRequest, 
			ContentAssetFileDownloader.DownloadRequest downloadRequest)
		{
			if(loadRequest == null || loadRequest.IsDone)
				throw new AbortTimedTaskException();

			if(downloadRequest == null || downloadRequest.IsDone)
			{
				loadRequest.DownloadProgress = 1f;
				throw new AbortTimedTaskException();
			}
			else
			{
				loadRequest.DownloadProgress = downloadRequest.DownloadProgress;
			}
		}
	}
}
