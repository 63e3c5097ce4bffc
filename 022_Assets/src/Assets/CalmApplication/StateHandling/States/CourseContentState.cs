using System;
using System.Collections.Generic;
using AppSystem;
using GaldeVio;
using LibraryContent;
using LibraryContent.Database;
using LibraryContent.Dependencies;
using LibraryProgression;
using LibraryStats;
using ResourceManager;
using Screens;
using UnityEngine;

/// <summary>
/// Course content state class.
/// </summary>
namespace LearningLibrary
{
	/// <summary>
	/// A course content state just handles download and cactive state stuff,
	/// child classes are expected to implement their own loading and in game
	/// behaviour.
	/// </summary>
	public class CourseContentState : BundledScenesState
	{
		/// <summary>
		/// Flag: content is configured and ready to start state loading process?
		/// </summary>
		private bool _contentIsConfigured;

		/// <summary>
		/// A flag if the state is active.
		/// </summary>
		private bool _stateIsActive;

		/// <summary>
		/// The content.
		/// </summary>
		private Content _content;

		/// <summary>
		/// Time at which the course content was loaded.
		/// </summary>
		private float _startTime;

		/// <summary>
		/// Reference to a channel
		/// </summary>
		static readonly string ExerciseLoadingChannel = "Application.ExerciseLoadingChannel";

		/// <summary>
		/// Our channel
		/// </summary>
		protected ComChannel exerciseLoadingChannel;
		/// <summary>
		/// Our user name in channel
		/// </summary>
		protected ComUser courseContentStateUser;

		/// <summary>
		/// Profile progression that will be updated be this course.
		/// </summary>
		private ProfileProgression _profileProgression;
		/// <summary>
		/// Profile stats that will be updated be this course.
		/// </summary>
		private ProfileStats _profileStats;

		/// <summary>
		/// Controller for the content loading screen, which displays download bar.
		/// </summary>
		protected ContentLoadingScreenProgress loadingScreenController;
		
		/// <summary>
		/// Flag: have we started downloading files so don't attempt to download
		/// multiple times.
		/// </summary>
		private bool _startedFileDownloading;

		/// <summary>
		/// Flag if there was any download errors.
		/// </summary>
		private volatile bool _hadDownloadError;

		/// <summary>
		/// List of current downloads.
		/// </summary>
		private List<ContentAssetFileDownloader.DownloadRequest> _currentDownloads;

		/// <summary>
		/// Initializes a new instance of the LearningLibrary.CourseContentState
		/// class.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="isScene"></param>
		public CourseContentState(string name, bool isScene) : base(name, isScene)
		{
			// The user is looked up before registering, so every instance of this state shares one
			// "CourseContentState" user instead of registering it again.
			courseContentStateUser = Communicator.FindUserByName("CourseContentState");
			if (courseContentStateUser == null)
			{
				courseContentStateUser = Communicator.RegisterUser("CourseContentState", null);
			}
			exerciseLoadingChannel = Communicator.FindOrCreateChannel(ExerciseLoadingChannel);
		}

		/// <summary>
		/// Gets the content.
		/// </summary>
		/// <value>The content.</value>
		public Content Content
		{
			get { return _content; }
		}

		/// <summary>
		/// Gets the profile progression that will be updated be this course.
		/// </summary>
		/// <value>The profile progression.</value>
		public ProfileProgression ProfileProgression
		{
			get { return _profileProgression; }
		}

		/// <summary>
		/// Gets the profile stats that will be updated be this course.
		/// </summary>
		public ProfileStats ProfileStats
		{
			get { return _profileStats; }
		}

		/// <summary>
		/// Sets the content for the course that is about to run.
		/// </summary>
		/// <returns><c>true</c>, if content was set, <c>false</c> otherwise.</returns>
		/// <param name="content">Content.</param>
		public bool SetContent(Content content)
		{
			// Content can only change while the state is inactive. The return value is
			// _contentIsConfigured, so a call rejected while active still returns true if content
			// was set earlier.
			if (!_stateIsActive)
			{
				_contentIsConfigured = true;
				_content = content;
			}
			else
			{
				Debug.LogError("CourseContentState: Can't set content when state is active.");
			}

			return _contentIsConfigured;
		}

		/// <summary>
		/// Sets the profile progression that will be updated by this course.
		/// </summary>
		/// <param name="profileProgression">Profile progression.</param>
		public void SetProfileProgression(ProfileProgression profileProgression)
		{
			_profileProgression = profileProgression;
		}

		/// <summary>
		/// Sets the profile stats that will be updated by this course.
		/// </summary>
		/// <param name="profileStats">Profile stats.</param>
		public void SetProfileStats(ProfileStats profileStats)
		{
			_profileStats = profileStats;
		}

		/// <summary>
		/// Called on state enter, after state is already loaded.
		/// </summary>
		public override void OnStateEnter()
		{
			Content content = Content;
			ProfileStats profilestats = ProfileStats;

			if (profilestats != null)
			{
				// Content must be set whenever stats are set, because content.ID is read without a
				// null check.
				profilestats.AddStartEntry(content.ID);
				profilestats.Save();
			}

			// Unscaled time keeps the measured play time independent of Time.timeScale, for
			// example when the game is paused.
			_startTime = Time.unscaledTime;

			base.OnStateEnter();
		}

		/// <summary>
		/// Called when the state is leaving.
		/// </summary>
		public override void OnStateExit()
		{
			Content content = Content;
			// Measured before base.OnStateExit, while _content is still set.
			float elapsedTime = Time.unscaledTime - _startTime;
			ProfileStats profilestats = ProfileStats;

			if (profilestats != null)
			{
				Debug.LogFormat("The content {0} played for {1} seconds.", content.ID, elapsedTime);

				// Rounded up to whole seconds, so 12.2 s is recorded as 13.
				profilestats.AddTimeSpent(content.ID, Mathf.CeilToInt(elapsedTime));
				profilestats.Save();
			}

			// Reset after the stats use _content, so the next run starts unconfigured and
			// downloads again.
			_stateIsActive = false;
			_contentIsConfigured = false;
			_content = null;

			_startedFileDownloading = false;
			_currentDownloads = null;

			base.OnStateExit();
		}

		/// <summary>
		/// Called when the state should start loading.
		/// </summary>
		/// <returns><c>true</c>, if loading is done, <c>false</c> if the state
		/// is not loaded.</returns>
		public override bool OnStateLoading()
		{
			// Marked active before base loading, so SetContent is refused from the first loading
			// call on.
			_stateIsActive = true;

			return base.OnStateLoading();
		}

		/// <summary>
		/// Called when the state should start unloading.
		/// </summary>
		/// <returns><c>true</c>, if unloading is done, <c>false</c> if the state
		/// is not yet done unloading.</returns>
		public override bool OnStateUnloading()
		{
			// Clears any earlier cancel request before unloading starts.
			CancelStateChange = false;

			return base.OnStateUnloading();
		}

		/// <summary>
		/// Called whenever the state is updated, after loading and before
		/// unloading.
		/// </summary>
		public override void OnStateUpdate()
		{
			base.OnStateUpdate();
		}

		/// <summary>
		/// Called whenever the current state is cancelled, e.g. if loading is
		/// interrupted by another state cancelling it.
		/// </summary>
		public override void OnStateCancel()
		{
			base.OnStateCancel();
			// Clearing _startedFileDownloading makes the next PrepareBackendFiles call start its
			// downloads over.
			_stateIsActive = false;
			_contentIsConfigured = false;

			_startedFileDownloading = false;
		}

		/// <summary>
		/// Cancels the state loading if the state is interrupted.
		/// </summary>
		protected void CancelStateLoading()
		{
			// When the channel and user exist, cancellation goes out as a "LoadingError"
			// broadcast. Otherwise the state machine is asked to cancel directly.
			if (exerciseLoadingChannel != null && courseContentStateUser != null)
			{
				exerciseLoadingChannel.Broadcast(courseContentStateUser, "LoadingError");
			}
			else
			{
				StateMachine states = AppSystem.AppSystem.Application.States;
				states.RequestCancelStateChange();
			}
		}

		/// <summary>
		/// Initiates the download process of the backend files necessary for
		/// an exercise.
		/// </summary>
		/// <param name="prepareError">Prepare error.</param>
		protected bool PrepareBackendFiles(out bool prepareError)
		{
			// Called once per loading pass. It returns false while downloads are running, and true
			// once finished, with prepareError set. Without network or backend it hands over to
			// the offline cache check. The two conditions are opposite, so they hand over at most
			// once.
			if (!AppStateVariables.NetworkAccessAvailable || !AppStateVariables.BackendAccessAvailable)
			{
				return PrepareOfflineFiles(out prepareError);
			}
			loadingScreenController = ContentLoadingScreenProgress.Instance;

			prepareError = false;

			// Initialize downloads if they have not yet been started.
			if (!_startedFileDownloading)
			{
				// No downloads have started - initalize default variables. 
				_hadDownloadError = false;
				_startedFileDownloading = true;

				// If there isn't content nothing should be downloaded.
				if (_content == null)
				{
					// Returning here leaves _currentDownloads null, so later calls return true
					// through the else-if branch below.
					return true;
				}

				AssetFile[] assetFiles = _content.GetAssetFiles();

				if (assetFiles == null || assetFiles.Length == 0)
				{
					return true;
				}

				// Start download for content
				loadingScreenController.ScenesFinishedLoading = false;
				// The loading screen tracks this state's download starting from 0 progress.
				loadingScreenController.AddContentSceneDownload(this, 0);
				
				
				loadingScreenController.ExpectingResourceLoading = false;
				
				if (_content != null)
				{

					// Quiz questions and interactive object matching content also load resources
					// after downloading.
					loadingScreenController.ExpectingResourceLoading =	_content.MediaType == MediaType.QuizQuestion || _content.MediaType == MediaType.ContentInteractiveObjectMatching;
					Debug.LogFormat("Expecting Resources: {0}", loadingScreenController.ExpectingResourceLoading);
				}

				// Create download list and downloader classes.
				_currentDownloads = new List<ContentAssetFileDownloader.DownloadRequest>();

				ContentAssetFileDownloader downloader = ContentApplication.AssetDownloader;
				ContentCache cache = ContentApplication.ContentCache;

				for (int i = 0; i < assetFiles.Length; i++)
				{
					AssetFile assetFile = assetFiles[i];

					if (!cache.AssetIsAvailable(assetFile))
					{
						// A null request marks an error but the loop continues, so the other files
						// still start downloading.
						ContentAssetFileDownloader.DownloadRequest request = downloader.DownloadAsset(assetFile, null);

						if (request != null)
						{
							_currentDownloads.Add(request);
						}
						else
						{
							_hadDownloadError = true;
						}
					}
				}

				// Dependencies are only requested when every main asset file could be queued.
				if (!_hadDownloadError)
				{
					AssetFile[] assetFileDependencies = ContentDependencyManager.GetAllAssetFileDependencies(_content);

					if (assetFileDependencies != null)
					{
						for (int i = 0; i < assetFileDependencies.Length; i++)
						{
							AssetFile assetFile = assetFileDependencies[i];

							if (!cache.AssetIsAvailable(assetFile))
							{
								ContentAssetFileDownloader.DownloadRequest request = downloader.DownloadAsset(assetFile, null);

								if (request != null)
								{
									_currentDownloads.Add(request);
								}
								else
								{
									_hadDownloadError = true;
								}
							}
						}
					}
				}
			}
			else if (_currentDownloads == null)
			{
				// No downloads needed, was either all loaded already or are loading in previous state.
				return true;
			}

				// All the files are downloaded, check for error or do a progress update and return.
				bool allFilesDoneDownloading = true;

				// This also runs in the same pass that started the downloads, so progress is
				// reported right away.
				int totalDownloads = _currentDownloads.Count;
				long totalBytes = 0;
				long totalDownloadSize = 0;

				for (int i = 0; i < totalDownloads; i++)
				{
					ContentAssetFileDownloader.DownloadRequest request = _currentDownloads[i];
					totalBytes += request.DownloadedBytes;

					totalDownloadSize += request.DownloadSize;

					if (!request.IsDone)
					{
						allFilesDoneDownloading = false;
					}
				}

				// Bytes are summed over all requests. For example, 300 of 400 bytes gives 0.75.
				// Clamp01 keeps the bar within 0..1.
				float progress = Mathf.Clamp01((float) totalBytes/(float) totalDownloadSize);
				loadingScreenController.UpdateDownload(this, progress);

				if (!allFilesDoneDownloading)
				{
					// Not finished. The caller is expected to call again on a later pass.
					return false;
				}

				// Check for errors.
				for (int i = 0; i < totalDownloads; i++)
				{
					ContentAssetFileDownloader.DownloadRequest request = _currentDownloads[i];

					// Errors are checked only after every request is done, and every failed file
					// is logged, not just the first.
					if (!request.IsSuccessful)
					{
						_hadDownloadError = true;
						string errorID = request.ErrorID;

						if (request.Exception != null)
						{
							Debug.LogException(request.Exception);

							if (string.IsNullOrEmpty(errorID))
							{
								// A request that failed with an exception but no error ID is
								// reported as CLIENT_EXCEPTION.
								errorID = "CLIENT_EXCEPTION";
							}
						}

						Debug.LogErrorFormat("Failed to download content: {0} (id: {1}   file: {2}   error: {3})",
							_content.Name, _content.ID, request.AssetFile.ID, errorID);
						DebugResourcesPost.PostResourceDebugMessage(_content.Name, _content.ID, request.AssetFile.ID, errorID);
					}
				}

				// Downloads are done
				_currentDownloads = null;

				loadingScreenController.RemoveDownload(this);
				loadingScreenController.ScenesFinishedLoading = true;


			// Covers both requests that could not be created and downloads that failed.
			prepareError = _hadDownloadError;
			return true;
		}

		protected bool PrepareOfflineFiles(out bool prepareError)
		{


			// The mirror of the check in PrepareBackendFiles: online, the backend path is used
			// instead.
			if (AppStateVariables.NetworkAccessAvailable && AppStateVariables.BackendAccessAvailable)
			{
				return PrepareBackendFiles(out prepareError);
			}

			loadingScreenController = ContentLoadingScreenProgress.Instance;

			prepareError = false;

			// Initialize checks if they have not yet been started or backend downloads are unfinished.
			if (!_startedFileDownloading || _currentDownloads != null)
			{
				// No checks have started - initalize default variables. 
				_hadDownloadError = false;
				_startedFileDownloading = true;
				_currentDownloads = null;

				// If there isn't content nothing should be checked.
				if (_content == null)
				{
					return true;
				}

				AssetFile[] assetFiles = _content.GetAssetFiles();

				if (assetFiles == null || assetFiles.Length == 0)
				{
					return true;
				}

				loadingScreenController.ScenesFinishedLoading = false;
				loadingScreenController.AddContentSceneDownload(this, 0);

				ContentCache cache = ContentApplication.ContentCache;


				for (int i = 0; i < assetFiles.Length; i++)
				{
					AssetFile assetFile = assetFiles[i];

					// Offline, any asset missing from the cache is an error. The loop stops at the
					// first one.
					if (!cache.AssetIsAvailable(assetFile))
					{
						_hadDownloadError = true;
						break;
					}
				}


				// Dependencies are only checked when every main asset file is cached.
				if (!_hadDownloadError)
				{
					AssetFile[] assetFileDependencies = ContentDependencyManager.GetAllAssetFileDependencies(_content);

					if (assetFileDependencies != null)
					{
						for (int i = 0; i < assetFileDependencies.Length; i++)
						{
							AssetFile assetFile = assetFileDependencies[i];

							if (!cache.AssetIsAvailable(assetFile))
							{
								_hadDownloadError = true;
								break;
							}
						}
					}
				}
			}

			// The offline check finishes in one call, so the loading screen entry is removed right
			// away.
			loadingScreenController.RemoveDownload(this);
			loadingScreenController.ScenesFinishedLoading = true;

			prepareError = _hadDownloadError;
			return true;
		}
	}
}
