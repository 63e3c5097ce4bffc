/*
 * Sets a VideoPlayer's waitForFirstFrame flag from the boolean port and completes. Setting the
 * flag does not make this node wait; it finishes in the same call. A missing player logs an error
 * and leaves the flag unchanged.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer WaitForFirstFrame", "Sets the wait for first frame on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-waitForFirstFrame")]
	internal sealed class VideoPlayerSetWaitForFirstFrame : ScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		[ScriptPort("waitForFirstFrame", "The wait for first frame value to set for the Video Player.")]
		private InputPort<bool> waitForFirstFrame = new InputPort<bool>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			if (cachedVideoPlayer != null)
			{
				cachedVideoPlayer.waitForFirstFrame = waitForFirstFrame.GetValue();
			}
			else
			{
				LogError("Instance 'videoPlayer' is null!");
			}

			SetAsDone();
		}
	}
}
