/*
 * Starts VideoPlayer playback and completes at once, without waiting for preparation or the first
 * frame. A null player is skipped silently, whereas the property setter nodes log an error.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/VideoPlayer Play", "Starts playback.", UnityDocsFunction = "Video.VideoPlayer.Play")]
	internal sealed class VideoPlayerCallPlay : ScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			if (cachedVideoPlayer != null)
			{
				cachedVideoPlayer.Play();
			}

			SetAsDone();
		}
	}
}
