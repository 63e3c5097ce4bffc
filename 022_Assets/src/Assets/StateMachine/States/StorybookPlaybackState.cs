/*
 * Plays storybook content as a course content state. Loading first runs the base checks and
 * backend file preparation. It then loads a shared book scene bundle from streaming assets and the
 * book's own bundle from the content's first asset file, registers this state with
 * ContentApplication and loads the shared bundle's scenes additively. Loading completes only when
 * both bundles and the scenes are loaded and IsContentFinishedLoading has been set. A communicator
 * channel is told when loading starts and finishes, and exit records a finish entry and content
 * progression before restoring the system camera and event system.
 */
using System;
using AppSystem;
using GaldeVio;
using LibraryContent;
using LibraryContent.Database;
using LibraryProgression;
using LibraryStats;
using Profiles;
using Screens;
using UnityEngine;

/// <summary>
/// Storybook playback state.
/// </summary>
namespace LearningLibrary
{
	/// <summary>
	/// Plays storybook content: loads the common book scene bundle together
	/// with the book's own resource bundle.
	/// </summary>
	public class StorybookPlaybackState : CourseContentState, IContentApplication
	{
		/// <summary>
		/// Finds or registers its own communicator user and the storybook loading channel,
		/// alongside those the base constructor sets up.
		/// </summary>
		public StorybookPlaybackState(string sceneOrBundleName, bool isScene)
			: base(sceneOrBundleName, isScene)
		{
			storybookPlaybackStateComUser = GaldeVio.Communicator.FindUserByName("StorybookPlaybackState");

			if (storybookPlaybackStateComUser == null)
			{
				storybookPlaybackStateComUser = GaldeVio.Communicator.RegisterUser("StorybookPlaybackState", null);
			}

			storybookLoadingChannel = GaldeVio.Communicator.FindOrCreateChannel(StorybookLoadingChannelName);

		}
		#region IContentApplication implementation

		public bool IsOverlayShown
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// OnStateLoading cannot finish until this is set to true; it also triggers the
		/// "LoadingFinished" broadcast and is reset in OnStateExit.
		/// </summary>
		public bool IsContentFinishedLoading
		{
			get
			{
				return contentFinishedLoading;
			}

			set
			{
				contentFinishedLoading = value;
			}
		}

		public BookPageLoadTypes BookPageLoadType
		{
			get
			{
				return default(BookPageLoadTypes);
			}
		}

		public IContentUserDataStore ContentUserDataStore
		{
			get
			{
				return null;
			}
		}


		public bool ShowOverlay()
		{

			Debug.LogFormat("Storybook: ShowOverlay()");
			return false;
		}
		public bool HideOverlay()
		{

			Debug.LogFormat("Storybook: HideOverlay()");
			return false;
		}

		public string GetPersistentDataPath(string filePath)
		{
			string path = string.Format("{0}/{1}", Application.persistentDataPath, filePath);
			return path;
		}



		public void ReportRestart()
		{
			Debug.LogFormat("Storybook: ReportRestart()");
		}

		public void ReportFinished()
		{
			Debug.LogFormat("Storybook: ReportFinished()");

		}

		/// <summary>
		/// The values are kept only for the page log written on exit, e.g. ReportProgress(3, 10)
		/// logs "3 / 10".
		/// </summary>
		public void ReportProgress(int progress, int maxProgress)
		{
			Debug.LogFormat("Storybook: ReportProgress({0}, {1})", progress, maxProgress);
			pageCount = maxProgress;
			pageProgression = progress;
		}

		public void ReportPerformance(float performance)
		{
			Debug.LogFormat("Storybook: ReportPerformance({0})", performance);
		}

		/// <summary>
		/// Returns the key wrapped in braces, e.g. "title" gives "{title}"; the doubled braces in
		/// the format string are escapes.
		/// </summary>
		public string GetLocalizatedText(string key)
		{
			Debug.LogFormat("Storybook: GetLocalizatedText({0})", key);
			return string.Format("{{{0}}}", key);
		}

		public void ReportFailure()
		{
			throw new NotSupportedException();
		}

		public void ReportSuccessful()
		{
			throw new NotSupportedException();
		}

		#endregion
		/// <summary>
		/// Relative path, turned into a full streaming assets path before the loader is created.
		/// </summary>
		private static readonly string CommonBookScene = "Bundles/Storybooks/acro_commonbookscene";
		/// <summary>
		/// The book bundle is registered with AssetBundleManager under this name once both bundles
		/// are loaded.
		/// </summary>
		private const string BookResourcesAssetBundleName = "bookResources";
		private AssetBundleLoader commonBundleLoader;
		private AssetBundleLoader bookResourceLoader;
		private AdditiveSceneLoader bookSceneLoader = new AdditiveSceneLoader();
		private bool bundlesLoaded;
		private bool sceneLoaded;

		private static readonly string StorybookLoadingChannelName = "LearningLibrary.Content.StorybookLoading";
		private bool storybookLoading;
		private ProfilesManager profileManager;

		private bool contentFinishedLoading;

		private int pageProgression;
		/// <summary>
		/// Starts at 1, and OnStateEnter resets it to 1, so the exit log has a nonzero page count
		/// even if no progress was reported.
		/// </summary>
		private int pageCount = 1;

		#region Standard State Overrides


		private GaldeVio.ComChannel storybookLoadingChannel;
		private GaldeVio.ComUser storybookPlaybackStateComUser;




		/// <summary>
		/// Called repeatedly until it returns true; each call advances downloads, bundle loading
		/// and scene loading by one step.
		/// </summary>
		public override bool OnStateLoading()
		{


			if (!base.OnStateLoading())
			{
				return false;
			}

			bool backendFileError = false;
			// Returns false while downloads are still running, and true with backendFileError set
			// when any file failed.
			if (!PrepareBackendFiles(out backendFileError))
			{
				return false;
			}

			if (backendFileError)
			{
				Debug.LogError("Couldn't prepare files from backend.");
				CancelStateLoading();
				return false;
			}


			if (!bundlesLoaded)
			{
				if (commonBundleLoader == null)
				{
					string fullPath = AppSystem.AppSystem.CreateStreamingAssetsPath(CommonBookScene);

					commonBundleLoader = new AssetBundleLoader(fullPath);
				}
				// Processing before the check lets a load already in progress advance on every
				// call.
				commonBundleLoader.ProcessLoading();

				// Runs when the loader is neither loaded nor loading: switches to the playback
				// screen and sends "LoadingStarted" at most once per load, guarded by
				// storybookLoading.
				if (!commonBundleLoader.IsLoadedOrLoading)
				{
					ScreenManager.Global.SetActiveScreen("screen_StorybookPlayback");

					if (!storybookLoading)
					{
						storybookLoadingChannel.Broadcast(storybookPlaybackStateComUser, "LoadingStarted");
						storybookLoading = true;
					}
					commonBundleLoader.Load();
				}

				// Find the book resource bundle and start load
				if (bookResourceLoader == null)
				{
					// Only the first asset file is used as the book's resource bundle.
					AssetFile[] assetFiles = Content.GetAssetFiles();

					if (assetFiles == null || assetFiles.Length == 0)
					{
						CancelStateLoading();
						Debug.LogErrorFormat("No assets for AcronymBook {0} content.", Content.ID);
						return false;
					}

					string fullPath;

					if (ContentPlayback.GetAssetFilePath(assetFiles[0], out fullPath))
					{
						bookResourceLoader = new AssetBundleLoader(fullPath);
					}
					else
					{
						Debug.LogErrorFormat("Couldn't get asset path for asset {0}", assetFiles[0]);
						CancelStateLoading();
						return false;
					}
				}

				bookResourceLoader.ProcessLoading();

				if (!bookResourceLoader.IsLoadedOrLoading)
				{
					bookResourceLoader.Load();
				}



				// Once both are loaded, the flag stays true and this whole block is skipped on
				// later calls.
				bundlesLoaded = commonBundleLoader.IsLoaded && bookResourceLoader.IsLoaded;

				if (bundlesLoaded)
				{
					// This is some safeguarding as some books seem to be still interactable while loading scene even if loading screen hiding.
					AppSystem.AppSystem.Application.ToggleSystemEventSystem(false);

					// Set before the scenes start loading and cleared with null in OnStateExit.
					ContentApplication.SetImplementation(this);

					AssetBundleManager.AddAssetBundle(BookResourcesAssetBundleName, bookResourceLoader.LoadedBundle);

					SceneLoadUtility.LoadScenesFromAssetBundle(commonBundleLoader.LoadedBundle, bookSceneLoader);

				}
			}

			if (!sceneLoaded)
			{
				bookSceneLoader.ProcessSceneOperations();
				sceneLoaded = bookSceneLoader.AllScenesLoaded;
			}

			// Scenes may be loaded before the hosted content reports it is finished, so all three
			// conditions are required.
			return bundlesLoaded && sceneLoaded && contentFinishedLoading;
		}


		public override void OnStateEnter()
		{
			base.OnStateEnter();

			// Disable the camera after bundles has been loaded.
			AppSystem.AppSystem.Application.ToggleSystemCamera(false);

      profileManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);

			// Resets page tracking for this run.
			pageProgression = 0;
			pageCount = 1;
		}

		public override void OnStateUpdate()
		{
			base.OnStateUpdate();

			// Sent once, on the first update after the content reports it has finished loading.
			if (storybookLoading && contentFinishedLoading)
			{
				storybookLoadingChannel.Broadcast(storybookPlaybackStateComUser, "LoadingFinished");
				storybookLoading = false;
			}
		}

		/// <summary>
		/// Called repeatedly. It unloads the common bundle, then once that bundle is no longer
		/// loaded it releases every bundle in AssetBundleManager and drops the book loader. It
		/// defers to the base only after that, so the base's reset of CancelStateChange comes last.
		/// </summary>
		public override bool OnStateUnloading()
		{
			if (bundlesLoaded)
			{
				commonBundleLoader.ProcessLoading();

				if (commonBundleLoader.IsLoaded)
				{
					commonBundleLoader.Unload();
				}

				bool allBundlesUnloaded = !commonBundleLoader.IsLoaded;

				if (allBundlesUnloaded)
				{
					AssetBundleManager.UnloadAllAssetBundles();
					bookResourceLoader = null;
					bundlesLoaded = false;
				}
			}

			bookSceneLoader.ProcessSceneOperations();

			if (sceneLoaded)
			{
				// Scene unloading is started once here, and the ProcessSceneOperations call above
				// advances it on later calls.
				bookSceneLoader.UnloadAllScenes();
				sceneLoaded = false;
			}

			if (bundlesLoaded)
			{
				return false;
			}

			return base.OnStateUnloading();
		}

		public override void OnStateExit()
		{
			// Captured first because base.OnStateExit logs time spent and then clears the content.
			Content content = Content;

			base.OnStateExit();

			Debug.LogFormat(" Player read {0} / {1} pages.", pageProgression, pageCount);

			ProfileStats profilestats = ProfileStats;
			if (profilestats != null)
			{
				profilestats.AddFinishEntry(content.ID);

			}

			ProfileProgression profileProgression = ProfileProgression;


			if (profileProgression != null)
			{
				ContentPlayback.IncreaseContentProgression(profileProgression, content);
				profileProgression = null;

			}

			ContentApplication.SetImplementation(null);

			// Reset exercise
			AppSystem.AppSystem.Application.ToggleSystemCameraAndEventSystem(true);

			contentFinishedLoading = false;

		}


		#endregion
	}
}
