/*
 * A course content state that plays one video. OnStateLoading returns false until the player is
 * prepared: it first shows the content playback screen and broadcasts LoadingStarted, then waits
 * for backend files, then points the VideoPlayer of the scene's DefaultVideoPlayback at the first
 * asset file's path. OnStateEnter ends the loading screen and plays; OnStateExit records a finish
 * and progression, stops the player and restores the system camera and event system.
 */
using LibraryContent.Database;
using LibraryProgression;
using LibraryStats;
using Screens;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Video playback state.
/// </summary>
namespace LearningLibrary
{
	/// <summary>
	/// Plays video content: loads the video playback bundle's scene and plays the content's video file from the
	/// content cache on the scene's video player (its DefaultVideoPlayback exits at the end).
	/// </summary>
	public class VideoPlaybackState : CourseContentState
	{
		// The video player of the video playback scene.
		private VideoPlayer videoPlayer;

		private bool screenPrepared;
		private bool sentLoadingMessage;


		public VideoPlaybackState(string bundleOrSceneName, bool isScene) : base(bundleOrSceneName, isScene)
		{
		}


		#region Standard State Overrides

		public override bool OnStateLoading()
		{
			if (!base.OnStateLoading())
			{
				return false;
			}

			if (!screenPrepared)
			{
				screenPrepared = true;
				ScreenManager.Global.SetActiveScreen("screen_ContentPlayback");

				exerciseLoadingChannel.Broadcast(courseContentStateUser, "LoadingStarted");
				sentLoadingMessage = true;
			}

			bool backendFileError = false;
			// False here means the files are not ready yet, so loading goes on; a failure shows
			// only through backendFileError.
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

			// A non-null videoPlayer marks that setup is done, so later calls only wait for
			// isPrepared.
			if (videoPlayer == null)
			{
				AssetFile[] assetFiles = Content.GetAssetFiles();
				string videoPath;

				// Only the first asset file is played.
				if (assetFiles == null || assetFiles.Length == 0 || !ContentPlayback.GetAssetFilePath(assetFiles[0], out videoPath))
				{
					CancelStateLoading();
					Debug.LogErrorFormat("VideoPlayback: No video file for content {0}.", Content.ID);
					return false;
				}

				DefaultVideoPlayback playback = Object.FindObjectOfType<DefaultVideoPlayback>();
				if (playback == null)
				{
					CancelStateLoading();
					Debug.LogError("VideoPlayback: Couldn't find the video player.");
					return false;
				}

				videoPlayer = playback.GetComponent<VideoPlayer>();
				videoPlayer.source = VideoSource.Url;
				videoPlayer.url = videoPath;
				videoPlayer.Prepare();
			}

			return videoPlayer.isPrepared;
		}

		public override void OnStateEnter()
		{
			base.OnStateEnter();

			AppSystem.AppSystem.Application.ToggleSystemCamera(false);
			exerciseLoadingChannel.Broadcast(courseContentStateUser, "LoadingShowBack");

			// FinishLoading runs only when this load sent LoadingStarted, and clearing the flag
			// keeps it to once.
			if (sentLoadingMessage)
			{
				loadingScreenController.FinishLoading();
				sentLoadingMessage = false;
			}

			videoPlayer.Play();
		}

		public override void OnStateExit()
		{
			Content content = Content;

			ProfileStats profileStats = ProfileStats;
			if (profileStats != null)
			{
				profileStats.AddFinishEntry(content.ID);
			}

			ProfileProgression profileProgression = ProfileProgression;
			if (profileProgression != null)
			{
				ContentPlayback.IncreaseContentProgression(profileProgression, content);
			}

			if (videoPlayer != null)
			{
				videoPlayer.Stop();
				videoPlayer = null;
			}

			screenPrepared = false;
			sentLoadingMessage = false;

			AppSystem.AppSystem.Application.ToggleSystemCameraAndEventSystem(true);

			base.OnStateExit();
		}

		public override void OnStateCancel()
		{
			base.OnStateCancel();

			// Clearing these makes the next OnStateLoading set up the screen and the player again.
			videoPlayer = null;
			screenPrepared = false;
		}

		#endregion
	}
}
