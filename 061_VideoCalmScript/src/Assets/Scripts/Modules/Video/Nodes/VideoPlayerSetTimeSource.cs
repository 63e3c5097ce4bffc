/*
 * Sets where a VideoPlayer takes its playback clock from by copying the VideoTimeSource enum value
 * from the port, then completes. A missing player logs an error and leaves the setting unchanged.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer TimeSource", "Sets the time source on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-timeSource")]
	internal sealed class VideoPlayerSetTimeSource : ScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		[ScriptPort("timeSource", "The time source value to set for the Video Player.")]
		private InputPort<VideoTimeSource> timeSource = new InputPort<VideoTimeSource>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			if (cachedVideoPlayer != null)
			{
				cachedVideoPlayer.timeSource = timeSource.GetValue();
			}
			else
			{
				LogError("Instance 'videoPlayer' is null!");
			}

			SetAsDone();
		}
	}
}
