/*
 * Seeks a VideoPlayer by assigning its time property from the float time port, then completes. A
 * missing player logs an error, and nothing is assigned.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer Time", "Sets the time on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-time")]
	internal sealed class VideoPlayerSetTime : ScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		[AllowOnlyPositive]
		[ScriptPort("time", "The time value to set for the Video Player.")]
		private InputPort<float> time = new InputPort<float>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			if (cachedVideoPlayer != null)
			{
				// The float widens to the property's double without loss, so an input of 2.5 is
				// stored as 2.5 seconds.
				cachedVideoPlayer.time = time.GetValue();
			}
			else
			{
				LogError("Instance 'videoPlayer' is null!");
			}

			SetAsDone();
		}
	}
}
