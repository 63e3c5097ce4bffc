/*
 * Stops a VideoPlayer, which per the node text pauses it and resets the time to 0, then completes.
 * No error is logged when the player is null.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/VideoPlayer Stop", "Pauses the playback and sets the current time to 0.", UnityDocsFunction = "Video.VideoPlayer.Stop")]
	internal sealed class VideoPlayerCallStop : ScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			if (cachedVideoPlayer != null)
			{
				cachedVideoPlayer.Stop();
			}

			SetAsDone();
		}
	}
}
