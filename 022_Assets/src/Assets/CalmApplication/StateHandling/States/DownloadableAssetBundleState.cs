using System;
using System.Collections.Generic;
using AppSystem;
using LibraryContent;
using LibraryContent.Database;
using Screens;
using UnityEngine;

/// <summary>
/// Allows you to load a downloadable asset bundle, download it if it is
/// missing. Has provisions for also downloading dependencies.
/// </summary>
namespace LearningLibrary
{
	/// <summary>
	/// Downloadable asset bundle state.
	/// </summary>
	public class DownloadableAssetBundleState : IAppState
	{
		private ResourceAsset _resourceAsset;
		private AssetFile _assetBundleMainFile;
		private AssetFile[] _assetBundleDependencyFiles;
		private AssetFile[] _assetFilesToDownload;
		private AssetBundleLoader[] _assetBundleLoaders;

		private AdditiveSceneLoader _sceneLoader;

		/// <summary>
		/// Throws on a null ID, an unknown resource asset, or a resource asset without a file. A
		/// constructed state always has a main file.
		/// </summary>
		public DownloadableAssetBundleState(string resourceAssetID)
		{
			if (resourceAssetID == null)
			{
				throw new ArgumentNullException("resourceAssetID");
			}

			ContentDatabase contentDatabase = ContentApplication.ContentDatabase;

			_resourceAsset = contentDatabase.GetResourceAssetByID(resourceAssetID);

			if (_resourceAsset == null)
			{
				throw new InvalidOperationException(string.Format("The resource asset could not be found: {0}", resourceAssetID));
			}

			_assetBundleMainFile = _resourceAsset.GetFile();

			if (_assetBundleMainFile == null)
			{
				throw new InvalidOperationException(string.Format("The resource asset file could not be found: {0} (file ID {1})", resourceAssetID,
					_resourceAsset.FileID));
			}

			List<AssetFile> dependencyList = new List<AssetFile>();
			// Dependencies are collected recursively, each file before its own dependencies. For
			// example, A needs B and B needs C, giving [B, C].
			GetDependencyFiles(contentDatabase, _resourceAsset, dependencyList);

			_assetBundleDependencyFiles = dependencyList.ToArray();

			// The main file is always at index 0, followed by the dependencies. With two
			// dependencies the array has length 3. OnLoadingAssetBundles relies on index 0 being
			// the main bundle.
			_assetFilesToDownload = new AssetFile[1 + _assetBundleDependencyFiles.Length];
			_assetFilesToDownload[0] = _assetBundleMainFile;
			_assetBundleDependencyFiles.CopyTo(_assetFilesToDownload, 1);
		}

		#region Public Interface

		#region Interface of IAppState
		private bool cancelStateChange;

		/// <summary>
		/// Gets or sets a value indicating whether state loading or unloading
		/// should be cancelled - to be used for states with delayed loading,
		/// unloading etc. The flag will be reset before calling OnStateLoading
		/// and OnStateUnloading.
		/// </summary>
		/// <value><c>true</c> if cancel state change; otherwise, <c>false</c>.</value>
		public bool CancelStateChange
		{
			get { return cancelStateChange; }
			set { cancelStateChange = value; }
		}

		/// <summary>
		/// Called when the state has finished loading. Use this to put any
		/// initalization which was dependent on loading the scene.
		/// </summary>
		public virtual void OnStateEnter()
		{

		}

		/// <summary>
		/// Use this to load anything that needs to be initalized before the
		/// scene is loaded.
		/// </summary>
		/// <returns><c>true</c>, if state is done loading, <c>false</c> otherwise.</returns>
		public virtual bool OnStateLoading()
		{
			loadingScreenController = ContentLoadingScreenProgress.Instance;

			// We need to do some preloading
			if (!OnDownloadingAssetBundles())
			{
				return false;
			}

			if (!OnLoadingAssetBundles())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Called every frame while the state is loaded.
		/// </summary>
		public virtual void OnStateUpdate()
		{

		}

		/// <summary>
		/// Use this method to unload anything that needs unloading before
		/// switcing scene.
		/// </summary>
		/// <returns><c>true</c>, if unloading is done, <c>false</c> if the state
		/// should stay active until unloaded.</returns>
		public virtual bool OnStateUnloading()
		{
			// Unloading takes several passes: the first call starts the work and returns false,
			// and later calls pump it until done. Scenes are unloaded before the bundles they came
			// from.
			if (_sceneLoader != null)
			{
				if (!startedSceneUnloading)
				{
					startedSceneUnloading = true;
					_sceneLoader.UnloadAllScenes();
					return false;
				}

				if (_sceneLoader.AnyScenesLoaded)
				{
					_sceneLoader.ProcessSceneOperations();
					return false;
				}

				startedSceneUnloading = false;
				_sceneLoader = null;
			}

			if (_assetBundleLoaders != null)
			{
				if (!startedAssetBundleUnloading)
				{
					startedAssetBundleUnloading = true;

					for (int i = 0; i < _assetBundleLoaders.Length; i++)
					{
						// Null entries are skipped because loader creation can stop partway when
						// an asset path is not found.
						if (_assetBundleLoaders[i] != null && _assetBundleLoaders[i].IsLoadedOrLoading)
						{
							_assetBundleLoaders[i].Unload();
						}
					}
					return false;
				}

				bool allUnloaded = true;

				for (int i = 0; i < _assetBundleLoaders.Length; i++)
				{
					if (_assetBundleLoaders[i] != null && _assetBundleLoaders[i].IsLoadedOrLoading)
					{
						allUnloaded = false;
						// ProcessLoading also advances a pending unload.
						_assetBundleLoaders[i].ProcessLoading();
					}
				}

				if (!allUnloaded)
				{
					return false;
				}

				startedAssetBundleUnloading = false;
				_assetBundleLoaders = null;
			}

			return true;
		}

		/// <summary>
		/// Called when the state has finished unloading and is ready to change
		/// to the next state.
		/// </summary>
		public virtual void OnStateExit()
		{
			// Cleared here as well, in case unloading did not run to completion.
			startedSceneUnloading = false;
			_sceneLoader = null;
			startedAssetBundleUnloading = false;
			_assetBundleLoaders = null;
		}

		/// <summary>
		/// Handle canceling here, for example if the state should simply end if userlogs out.
		/// </summary>
		public virtual void OnStateCancel()
		{
			// Account states will send a cancel if they are interrupted.
		}

		/// <summary>
		/// Will cancel the loading by cancelling the state change.
		/// </summary>
		protected void CancelStateLoading()
		{
			StateMachine states = AppSystem.AppSystem.Application.States;
			states.RequestCancelStateChange();
		}

		#endregion

		#endregion

		#region Private Interface

		#region Private Members

		/// <summary>
		/// Flag: have we started downloading files so don't attempt to download multiple times.
		/// </summary>
		private bool startedFileDownloading;

		/// <summary>
		/// Flag if we have done a cache check, so we won't try to download twice.
		/// </summary>
		private bool hasCheckedCacheState;

		/// <summary>
		/// Has the scene(s) been started to be unloaded.
		/// </summary>
		private bool startedSceneUnloading;

		/// <summary>
		/// If the asset bundles are started to be unloaded.
		/// </summary>
		private bool startedAssetBundleUnloading;

		/// <summary>
		/// If there any download errors.
		/// </summary>
		private bool downloadError;

		/// <summary>
		/// List of current downloads.
		/// </summary>
		private List<ContentAssetFileDownloader.DownloadRequest> downloadRequests;

		/// <summary>
		/// Interface to a loading screen
		/// </summary>
		protected ContentLoadingScreenProgress loadingScreenController;

		#endregion

		#region Private Methods

		/// <summary>
		/// Called on start off loading to handle downloading and check downloaded.
		/// </summary>
		/// <returns><c>true</c>, if downloading  was done, <c>false</c> if the state is not loaded and we should exit early.</returns>
		private bool OnDownloadingAssetBundles()
		{
			// Offline nothing is downloaded. The cache check in OnLoadingAssetBundles then cancels
			// if files are missing.
			if (!AppStateVariables.NetworkAccessAvailable || !AppStateVariables.BackendAccessAvailable)
			{
				// Don't do any downloading.
				return true;
			}
			// Initialize downloads if they have not yet been started.
			if (!startedFileDownloading)
			{
				// No downloads have started - initalize default variables. 
				startedFileDownloading = true;
				downloadError = false;

				// Start download for content
				loadingScreenController.ScenesFinishedLoading = false;
				loadingScreenController.AddContentSceneDownload(this, 0);

				loadingScreenController.ExpectingResourceLoading = false;

				// Create download list and downloader classes.
				downloadRequests = new List<ContentAssetFileDownloader.DownloadRequest>();

				ContentAssetFileDownloader downloader = ContentApplication.AssetDownloader;
				ContentCache cache = ContentApplication.ContentCache;

				for (int i = 0; i < _assetFilesToDownload.Length; i++)
				{
					AssetFile assetFile = _assetFilesToDownload[i];

					if (!cache.AssetIsAvailable(assetFile))
					{
						ContentAssetFileDownloader.DownloadRequest request = downloader.DownloadAsset(assetFile, null);

						if (request != null)
						{
							downloadRequests.Add(request);
						}
						else
						{
							// No cancel here. The failure surfaces later, when the cache check
							// finds the file missing.
							downloadError = true;
						}
					}
				}
			}
			else if (downloadRequests == null)
			{
				// No downloads needed, was either all loaded already or are
				// loading in previous state.
				return true;
			}

				// All the files are downloaded, check for error or do a progress
				// update and return.
				bool allFilesDoneDownloading = true;

				int totalDownloads = downloadRequests.Count;
				long totalBytes = 0;
				long totalDownloadSize = 0;

				for (int i = 0; i < totalDownloads; i++)
				{
					ContentAssetFileDownloader.DownloadRequest request = downloadRequests[i];
					totalBytes += request.DownloadedBytes;

					totalDownloadSize += request.DownloadSize;

					if (!request.IsDone)
					{
						allFilesDoneDownloading = false;
					}
				}

				// For example, 300 of 400 downloaded bytes gives 0.75.
				float progress = Mathf.Clamp01((float) totalBytes/(float) totalDownloadSize);
				loadingScreenController.UpdateDownload(this, progress);

				if (!allFilesDoneDownloading)
				{
					return false;
				}

				// Check for errors.
				for (int i = 0; i < totalDownloads; i++)
				{
					ContentAssetFileDownloader.DownloadRequest request = downloadRequests[i];

					if (!request.IsSuccessful)
					{
						downloadError = true;
						string errorID = request.ErrorID;

						if (request.Exception != null)
						{
							Debug.LogException(request.Exception);

							if (string.IsNullOrEmpty(errorID))
							{
								errorID = "CLIENT_EXCEPTION";
							}
						}

						Debug.LogErrorFormat("Failed to download resource asset: {0} (file: {1}   error: {2})", _resourceAsset.ID, request.AssetFile.ID, errorID);
						// 0 is passed where the course state passes a content ID.
						DebugResourcesPost.PostResourceDebugMessage(_resourceAsset.ID, 0, request.AssetFile.ID, errorID);
					}
				}

				// Downloads are done
				downloadRequests = null;

				loadingScreenController.RemoveDownload(this);
				loadingScreenController.ScenesFinishedLoading = true;

			// Returns true even after errors. The cache check that follows decides whether loading
			// can go on.
			return true;
		}
		/// <summary>
		/// Called to handle the asset bundle loading.
		/// </summary>
		/// <returns><c>true</c>, if loading asset bundles was done, <c>false</c> if asset bundles are not loaded and we should exit state update.</returns>
		private bool OnLoadingAssetBundles()
		{
			// First check to see what there is in cache and if we might need to cancel early - downloading empty scene isn't very fun?
			if (!hasCheckedCacheState)
			{
				// Checked only once. Any file missing from the cache cancels loading before any
				// bundle is opened.
				hasCheckedCacheState = true;

				ContentCache cache = ContentApplication.ContentCache;

				for (int i = 0; i < _assetFilesToDownload.Length; i++)
				{
					AssetFile assetFile = _assetFilesToDownload[i];

					if (!cache.AssetIsAvailable(assetFile))
					{
						downloadError = true;
					}
				}

				if (downloadError)
				{
					Debug.LogError("Couldn't download all the necessary asset bundles from the server.");
					CancelStateLoading();
					return false;
				}
			}

			if (_assetBundleLoaders == null)
			{
				// setup the asset bundle loaders.
				_assetBundleLoaders = new AssetBundleLoader[_assetFilesToDownload.Length];

				for (int i = 0; i < _assetFilesToDownload.Length; i++)
				{
					AssetFile assetFile = _assetFilesToDownload[i];

					string fullPath;

					if (ContentPlayback.GetAssetFilePath(assetFile, out fullPath))
					{
						AssetBundleLoader assetBundleLoader = new AssetBundleLoader(fullPath);

						assetBundleLoader.Load();

						_assetBundleLoaders[i] = assetBundleLoader;

					}
					else
					{
						// Loaders created so far stay in the array and are released by
						// OnStateUnloading.
						CancelStateLoading();
						Debug.LogErrorFormat("Couldn't find asset file for resource asset file {0}", assetFile.ID);
						return false;
					}
				}
			}

			if (_sceneLoader == null)
			{

				// Start up sceneloader
				// Check that all asset bundles are loaded/ready
				bool allBundlesLoaded = true;

				for (int i = 0; i < _assetBundleLoaders.Length; i++)
				{
					if (!_assetBundleLoaders[i].IsLoaded)
					{
						allBundlesLoaded = false;
						_assetBundleLoaders[i].ProcessLoading();
					}
				}

				if (!allBundlesLoaded)
				{
					return false;
				}

				// Index 0 is always the main resource asset file. The rest are dependency bundles.
				AssetBundleLoader mainAssetBundleLoader = _assetBundleLoaders[0];

				AssetBundle assetBundle = mainAssetBundleLoader.LoadedBundle;

				// The main bundle must be a scene bundle, since its scenes are what this state
				// shows.
				if (!assetBundle.isStreamedSceneAssetBundle)
				{
					CancelStateLoading();
					Debug.LogErrorFormat("The main resource asset bundle ({0}) is not a streamed scene asset bundle.", _resourceAsset.ID);
					return false;
				}

				string[] scenePaths = assetBundle.GetAllScenePaths();

				if (scenePaths == null || scenePaths.Length == 0)
				{
					CancelStateLoading();
					Debug.LogErrorFormat("The main resource asset bundle ({0}) did not contain any scenes.", _resourceAsset.ID);
					return false;
				}

				_sceneLoader = new AdditiveSceneLoader();

				// Every scene in the bundle is loaded additively.
				for (int i = 0; i < scenePaths.Length; i++)
				{
					string scenePath = scenePaths[i];

					Debug.LogFormat("Loading Asset Bundle Scene: {0}", scenePath);
					_sceneLoader.LoadSceneWithName(scenePath);
				}

				// Returns false even after starting the scenes. Completion is reported on a later
				// pass once AllScenesLoaded is true.
				return false;
			}
			else
			{
				if (!_sceneLoader.AllScenesLoaded)
				{
					_sceneLoader.ProcessSceneOperations();
					return false;
				}
			}

			return true;
		}

		private static void GetDependencyFiles(ContentDatabase contentDatabase, ResourceAsset resourceAsset, List<AssetFile> fileList)
		{
			string[] dependencies = resourceAsset.Dependencies;

			if (dependencies == null)
			{
				return;
			}

			for (int i = 0; i < dependencies.Length; i++)
			{
				ResourceAsset dependentResourceAsset = contentDatabase.GetResourceAssetByID(dependencies[i]);

				if (dependentResourceAsset != null)
				{
					AssetFile assetFile = dependentResourceAsset.GetFile();

					if (assetFile != null)
					{
						fileList.Add(assetFile);
					}
					else
					{
						Debug.LogErrorFormat("Unable to find dependency resource asset file: {0} (file ID {1})", dependencies[i], dependentResourceAsset.FileID);
					}

					GetDependencyFiles(contentDatabase, dependentResourceAsset, fileList);
				}
				else
				{
					Debug.LogErrorFormat("Unable to find dependency resource asset: {0}", dependencies[i]);
				}
			}
		}

		#endregion

		#endregion
	}
}
