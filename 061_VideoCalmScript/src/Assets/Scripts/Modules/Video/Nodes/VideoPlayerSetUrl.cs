/*
 * Assigns a VideoPlayer's URL from the url port and completes, logging an error when the player is
 * missing.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer Url", "Sets the URL on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-url")]
	internal sealed class VideoPlayerSetUrl : ScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		[AllowNull]
		[ScriptPort("url", "The URL value to set for the Video Player.")]
		private InputPort<string> url = new InputPort<string>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			if (cachedVideoPlayer != null)
			{
				// The port allows null, but null is turned into string.Empty here, so the player
				// is never handed a null URL.
				cachedVideoPlayer.url = url.GetValue() ?? string.Empty;
			}
			else
			{
				LogError("Instance 'videoPlayer' is null!");
			}

			SetAsDone();
		}
	}
}
