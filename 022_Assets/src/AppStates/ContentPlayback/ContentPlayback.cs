using System.IO;
using Accounts;
using AppSystem;
using Audio;
using LearningPath;
using LibraryContent;
using LibraryContent.Database;
using LibraryContent.Dependencies;
using LibraryProgression;
using LibraryStats;
using ResourceManager;
using Profiles;
using UnityEngine;
using Screens;

namespace LearningLibrary
{
	/// <summary>
	/// Content playback.
	/// This class is responsible for registering content playback states.
	/// </summary>
	public class ContentPlayback : MonoBehaviour
	{
		private const string SystemBundlesLocation = "Bundles/System";

		// Storybook playback.
		StorybookPlaybackState storybookPlaybackState;

		// Video playback.
		VideoPlaybackState videoPlaybackState;

		// Content playback.
		ContentPlaybackState contentPlaybackState;

		// Welvetro
		WelvetroPlaybackState welvetroPlaybackState;


		// The asset bundle for exercise content playback.
		[SerializeField]
		[Tooltip("The asset bundle used for exercise content playback.")]
		string contentPlaybackBundle = "application_playback_content";

		// The asset bundle for video playback.
		[SerializeField]
		[Tooltip("The asset bundle used for video content playback.")]
		string videoPlaybackBundle = "application_playback_video";

		// The asset bundle for storybook playback.
		[SerializeField]
		[Tooltip("The asset bundle used for storybook content playback.")]
		string storybookPlaybackBundle = "application_playback_storybook";



		// ID for storybook playback state.
		int storybookPlaybackStateID = -1;

		// ID for video playback state.
		int videoPlaybackStateID = -1;

		// ID for content playback state.
		int contentPlaybackStateID = -1;

		// ID for welvetro playback.
		int welvetroPlaybackStateID = -1;
			

		#region Unity Monobehaviour
        private void Start()
        {
			// Add storybook playback bundle.
			string resourceBundleLocation = Path.Combine(SystemBundlesLocation, this.storybookPlaybackBundle);
			string streamingPath = AppSystem.AppSystem.CreateStreamingAssetsPath(resourceBundleLocation);
			this.storybookPlaybackState = new StorybookPlaybackState(streamingPath, false);

			// Add video playback bundle.
			resourceBundleLocation = Path.Combine(SystemBundlesLocation, this.videoPlaybackBundle);
			streamingPath = AppSystem.AppSystem.CreateStreamingAssetsPath(resourceBundleLocation);
			this.videoPlaybackState = new VideoPlaybackState(streamingPath, false);

			// Add content playback bundle.
			resourceBundleLocation = Path.Combine(SystemBundlesLocation, this.contentPlaybackBundle);
			streamingPath = AppSystem.AppSystem.CreateStreamingAssetsPath(resourceBundleLocation);
			this.contentPlaybackState = new ContentPlaybackState(streamingPath, false);

			this.welvetroPlaybackState = new WelvetroPlaybackState(streamingPath, false);

			AppSystem.StateMachine stateManager = AppSystem.AppSystem.Application.States;
			AppSystem.UserStates userStates = stateManager.UserStates;

			this.storybookPlaybackStateID = userStates.RegisterUserState("StorybookPlaybackState");
			this.videoPlaybackStateID = userStates.RegisterUserState("VideoPlaybackState");
			this.contentPlaybackStateID = userStates.RegisterUserState("ContentPlaybackState");
			this.welvetroPlaybackStateID = userStates.RegisterUserState("WelvetroPlaybackState");
			

			stateManager.RegisterSystemState(this.storybookPlaybackStateID, this.storybookPlaybackState);
			stateManager.RegisterSystemState(this.videoPlaybackStateID, this.videoPlaybackState);
			stateManager.RegisterSystemState(this.contentPlaybackStateID, this.contentPlaybackState);
			stateManager.RegisterSystemState(this.welvetroPlaybackStateID, this.welvetroPlaybackState);


			LibraryContent.ContentPlaybackRequest.OnContentPlaybackRequest += ContentPlaybackRequest_OnContentPlaybackRequest;
			LibraryContent.ContentPlaybackRequest.OnContentExitRequest += ContentPlaybackRequest_OnContentExitRequest;

            BackendResourceBundleSource backendSource = new BackendResourceBundleSource();
            ResourceDatabase.RegisterExternalSource(backendSource);
        }


        void OnDestroy()
        {
			LibraryContent.ContentPlaybackRequest.OnContentPlaybackRequest -= ContentPlaybackRequest_OnContentPlaybackRequest;
			LibraryContent.ContentPlaybackRequest.OnContentExitRequest -= ContentPlaybackRequest_OnContentExitRequest;

            // Unregister the state system resources.
            AppSystem.AppSystem appsystem = AppSystem.AppSystem.Application;

            if (appsystem != null)
            {
				AppSystem.StateMachine statemanager = appsystem.States;
				statemanager.UnregisterSystemState(this.storybookPlaybackStateID, this.storybookPlaybackState);
				statemanager.UnregisterSystemState(this.videoPlaybackStateID, this.videoPlaybackState);
				statemanager.UnregisterSystemState(this.contentPlaybackStateID, this.contentPlaybackState);
				statemanager.UnregisterSystemState(this.welvetroPlaybackStateID, this.welvetroPlaybackState);
            }
        }
		#endregion

		#region Helpers

		private void ContentPlaybackRequest_OnContentPlaybackRequest (Content content)
		{
			IssueContentPlaybackRequest(content);
		}


		private void ContentPlaybackRequest_OnContentExitRequest ()
		{
			ExitContent();
		}


		private void IssueContentPlaybackRequest(Content content)
		{
			DynamicBundleLoader loader = DynamicBundleLoader.BundleLoaderInstance;
			loader.PushCurrentBundlesToContextual();

			// Can it start playback now?
			if (this.EnterContent(content))
			{
				SetMusicPaused(true);
			}
			else
			{
				loader.ClearContextualBundles();
				SetMusicPaused(false);
			}
		}

		private static void SetMusicPaused(bool paused)
		{
			// Discontinue playing background music.
			MusicPlayer musicPlayer = MusicPlayer.Instance;
			if (musicPlayer != null)
			{
				musicPlayer.SetPause(paused, 1.0f);
			}
		}

		private static bool HasFullyCachedContent(LibraryContent.Database.Content content, bool checkDependencies = true)
		{
			if (content == null)
			{
				return false;
			}

			bool isFullyAvailable = true;
			ContentCache contentCache = LibraryContent.ContentApplication.ContentCache;

			// Check all assets.
            foreach (AssetFile asset in content.GetAssetFiles())
            {
				if (!contentCache.AssetIsAvailable(asset))
				{
					isFullyAvailable = false;
					break;
				}
            }

			// Check content dependencies as well.
			if (isFullyAvailable && checkDependencies)
			{
				AssetFile[] dependencyAssets = ContentDependencyManager.GetAllAssetFileDependencies(content);
				if (dependencyAssets != null)
				{
					for(int i = 0; i < dependencyAssets.Length; i++)
					{
						AssetFile asset = dependencyAssets[i];
						if (!contentCache.AssetIsAvailable(asset))
						{
							isFullyAvailable = false;
							break;
						}
					}
				}
			}

			return isFullyAvailable;
		}


		/// <summary>
		/// Gets the profile progression and stat information for the currently selected profile. This will use
		/// the global account information to grab progression and stat information for a specific account.
		/// 
		/// This can return null if the progression or stats instances do not exist.
		/// </summary>
		/// <param name="profileProgression">Profile progression.</param>
		/// <param name="profileStats">Profile stats.</param>
		private void GetProfileProgressionStats(out ProfileProgression profileProgression, out ProfileStats profileStats)
		{
			AccountManager accountManager = AccountManager.Instance();
			ProfilesManager profileManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);

			if (accountManager.Information.AccountInformation != null && profileManager.Selection.HasSelectedProfile == true)
			{
				long accountID = accountManager.Information.AccountInformation.ID;
				int profileID = profileManager.Selection.SelectedProfile;

				profileProgression = ProgressionManager.GetProfileProgression(accountID, profileID);
				profileStats	   = StatsManager.GetProfileStats(accountID, profileID);
			}
			// Use an anonymous key for guest access. Any progression and stats
			// info collected as guest will not be syncronized to account.
			else if (profileManager.Selection.HasSelectedProfile == true)
			{
				int profileID = profileManager.Selection.SelectedProfile;

				profileProgression = ProgressionManager.GetProfileProgression(0L, profileID);
				profileStats	   = StatsManager.GetProfileStats(0L, profileID);
			}
			else
			{
				profileProgression = null;
				profileStats = null;
			}
		}


		public bool EnterContent(Content content)
		{
			Debug.LogFormat("ContentPlayback: Request to start content {0} of type {1}.", content.Name, content.MediaType);

			// Abort playback and return false if the backend isn't available and we don't have the content loaded.
			if (AppStateVariables.BackendAccessAvailable == false && HasFullyCachedContent(content, true) == false)
			{
				Debug.LogError("ContentPlayback: Assets for content doesn't exist in cache and backend access is not available.");
				return false;
			}

			ProfileProgression profileProgression;
			ProfileStats profileStats;

			GetProfileProgressionStats(out profileProgression, out profileStats);


			// Set the progression and stats state then enter playback state.
			if (content.MediaType == MediaType.Video)
			{
				this.videoPlaybackState.SetContent(content);
				this.videoPlaybackState.SetProfileProgression(profileProgression);
				this.videoPlaybackState.SetProfileStats(profileStats);

				// Push game state.
				// We want the exit from content always end up in GameIdle if at all possible.
				AppSystem.StateMachine stateMachine = AppSystem.AppSystem.Application.States;
				stateMachine.ChangeState(this.videoPlaybackStateID, true);
			}
			else if (content.MediaType == MediaType.Story)
			{
				if (content.MediaSubType == MediaSubType.Welvetro)
				{
					this.welvetroPlaybackState.SetContent(content);
					this.welvetroPlaybackState.SetProfileProgression(profileProgression);
					this.welvetroPlaybackState.SetProfileStats(profileStats);

					// Push game state.
					// We want the exit from content always end up in GameIdle if at all possible.
					AppSystem.StateMachine stateMachine = AppSystem.AppSystem.Application.States;
					stateMachine.ChangeState(this.welvetroPlaybackStateID, true);
				}
				else
				{
					this.storybookPlaybackState.SetContent(content);
					this.storybookPlaybackState.SetProfileProgression(profileProgression);
					this.storybookPlaybackState.SetProfileStats(profileStats);

					// Push game state.
					// We want the exit from content always end up in GameIdle if at all possible.
					AppSystem.StateMachine stateMachine = AppSystem.AppSystem.Application.States;
					stateMachine.ChangeState(this.storybookPlaybackStateID, true);
				}
			}
			else
			{
				
				this.contentPlaybackState.SetContent(content);
				this.contentPlaybackState.SetProfileProgression(profileProgression);
				this.contentPlaybackState.SetProfileStats(profileStats);

				// Push game state.
				// We want the exit from content always end up in GameIdle if at all possible.
				AppSystem.StateMachine stateMachine = AppSystem.AppSystem.Application.States;
				stateMachine.ChangeState(this.contentPlaybackStateID, true);
			}

			return true;
		}

		public static void ExitContent()
		{
			SetMusicPaused(false);

			AppSystem.StateMachine stateMachine = AppSystem.AppSystem.Application.States;
			int gameIdleID = stateMachine.UserStates.GetDefaultStateID(UserStates.DefaultStates.ApplicationRunning);

			if (stateMachine.PeekTopState() == gameIdleID)
			{
				return;
			}

			// Pop the playback state off the stack.
			stateMachine.ChangeState(gameIdleID, false);

			// Set the screen direction.
			ScreenManager screenManager = ScreenManager.Global;
			screenManager.SetPreviousScreen();
		}

		public static void IncreaseContentProgression(ProfileProgression profileProgression, Content content)
		{
			Content recentlyStartedContent = LearningPathContentInformation.RecentlyStartedContent;
			if (recentlyStartedContent == null)
			{
				return;
			}

			if (recentlyStartedContent == content)
			{
				LibraryContent.Database.LearningPath learningPath = content.Parent;
				if (learningPath != null)
				{
					LibraryContent.Database.Course course = learningPath.Parent;
					if (course != null)
					{
						int courseID = course.ID;
						int learningPathIndex = learningPath.Index;
						int nodeIndex = content.NodeIndex;

						profileProgression.AddProgression(courseID, learningPathIndex, nodeIndex, content.ID);

						// Check if progression made it to next node.
						LibraryContent.Database.LearningPathNode nodeWeOutTo = learningPath.GetNode(nodeIndex);
						ProfileProgression.CourseProgression courseProgression = profileProgression.GetCourseProgression(courseID);
						if (nodeWeOutTo != null && HasUnlockedEntireNode(courseProgression, courseID, learningPathIndex, nodeIndex, nodeWeOutTo))
						{
							profileProgression.AddProgression(courseID, learningPathIndex, nodeIndex + 1);
						}

						// Check if progression made it to next learning path.
						if (courseProgression.NodeIndex >= learningPath.NodeCount)
						{
							profileProgression.AddProgression(courseID, learningPathIndex + 1, 0);
						}

						profileProgression.SaveAndSynchronize();
					}
					else
					{
						Debug.LogErrorFormat("Unable to add progression because of content missing course: {0} (learning path: {1})", content.ID, learningPath.ID);
					}
				}
				else
				{
					Debug.LogErrorFormat("Unable to add progression because of content missing learning path: {0}", content.ID);
				}

				// Update the learning path progression.
				LearningPathProgression learningPathProgression = GameObject.FindObjectOfType<LearningPathProgression>();
				if (learningPathProgression != null)
				{
					learningPathProgression.SetProfileProgression(profileProgression);
					learningPathProgression.UpdateLearningPathProgress();
				}
				else
				{
					Debug.LogErrorFormat("Couldn't update learning path progression because LearningPathProgression instance doesn't exist.");
				}

				// Reset affected content
				LearningPathContentInformation.ResetRecentlyStartedContent();
			}
			else
			{
				Debug.LogErrorFormat("Can't increase path progression because recently started content doesn't match content ({0}){1} != ({2}){3}.", content.MediaSubType, recentlyStartedContent.ID, content.MediaType, content.ID);
			}
		}

		private static bool HasUnlockedEntireNode(ProfileProgression.CourseProgression courseProgression, int courseID, int learningPathIndex, int nodeIndex, LibraryContent.Database.LearningPathNode node)
		{
			Content[] nodeContents = node.Contents;
			int[] nodeContentIDs = new int[nodeContents.Length];
			for (int i = 0; i < nodeContents.Length; i++)
			{
				nodeContentIDs[i] = nodeContents[i].ID;
			}

			return courseProgression.HasCompletedNode(learningPathIndex, nodeIndex, nodeContentIDs);
		}

		public static void ReportExamResults(ProfileProgression profileProgression, Content content, int[] answers)
		{
			LibraryContent.Database.LearningPath learningPath = content.Parent;
			if (learningPath != null)
			{
				LibraryContent.Database.Course course = learningPath.Parent;
				if (course != null)
				{
					profileProgression.ReportExamResults(course.ID, learningPath.Index, content.ID, answers);
				}
				else
				{
					Debug.LogErrorFormat("Unable to add progression because of content missing course: {0} (learning path: {1})", content.ID, learningPath.ID);
				}
			}
			else
			{
				Debug.LogErrorFormat("Unable to add progression because of content missing learning path: {0}", content.ID);
			}
		}

        /// <summary>
        /// Gets the asset file path.
        /// This will retrieve the asset's file path if the asset is available
        /// in the content cache, otherwise false is returned.
        /// </summary>
        /// <returns><c>true</c>, if asset was obtained <c>false</c> otherwise.</returns>
        /// <param name="assetFile">Asset file.</param>
        /// <param name="assetPath">Asset path.</param>
		public static bool GetAssetFilePath(AssetFile assetFile, out string assetPath)
		{
			assetPath = string.Empty;
			ContentCache contentCache = LibraryContent.ContentApplication.ContentCache;

			if (contentCache.AssetIsAvailable(assetFile) == false)
			{
				Debug.LogErrorFormat("ContentPlayback: Asset file {0} is not available.", assetFile.ID);
				return false;
			}

			assetPath = contentCache.GetAssetFile(assetFile);
			return true;
		}
		#endregion
	}
}
