/*
 * Pauses a VideoPlayer from a script graph and completes at once; per the node text, the player
 * keeps its current time. A null player is skipped without logging an error.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/VideoPlayer Pause", "Pauses the playback and leaves the current time intact.", UnityDocsFunction = "Video.VideoPlayer.Pause")]
	internal sealed class VideoPlayerCallPause : ScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			if (cachedVideoPlayer != null)
			{
				cachedVideoPlayer.Pause();
			}

			SetAsDone();
		}
	}
}
