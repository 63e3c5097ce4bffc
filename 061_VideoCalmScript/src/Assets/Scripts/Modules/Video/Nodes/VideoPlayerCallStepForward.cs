/*
 * Advances a VideoPlayer by one frame through StepForward and completes without waiting for the
 * new frame to appear. A null player is skipped silently.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/VideoPlayer Step Forward", "Advances the current time by one frame immediately.", UnityDocsFunction = "Video.VideoPlayer.StepForward")]
	internal sealed class VideoPlayerCallStepForward : ScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			if (cachedVideoPlayer != null)
			{
				cachedVideoPlayer.StepForward();
			}

			SetAsDone();
		}
	}
}
