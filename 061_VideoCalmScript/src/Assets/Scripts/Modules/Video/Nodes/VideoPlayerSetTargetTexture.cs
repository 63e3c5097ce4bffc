/*
 * Assigns a RenderTexture to a VideoPlayer's targetTexture and completes. The texture port is
 * marked AllowNull, so null is an accepted input and is assigned as is. A missing player logs an
 * error and leaves nothing changed.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/Set/Set VideoPlayer TargetTexture", "Sets the target texture on a Video Player.", UnityDocsFunction = "Video.VideoPlayer-targetTexture")]
	internal sealed class VideoPlayerSetTargetTexture : ScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		[AllowNull]
		[ScriptPort("targetTexture", "The target texture value to set for the Video Player.")]
		private InputPort<UnityEngine.RenderTexture> targetTexture = new InputPort<UnityEngine.RenderTexture>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			if (cachedVideoPlayer != null)
			{
				cachedVideoPlayer.targetTexture = targetTexture.GetValue();
			}
			else
			{
				LogError("Instance 'videoPlayer' is null!");
			}

			SetAsDone();
		}
	}
}
