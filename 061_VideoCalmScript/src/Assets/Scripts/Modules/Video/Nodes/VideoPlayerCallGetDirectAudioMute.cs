/*
 * Branches a script graph on the direct-output mute state of one VideoPlayer audio track. A muted
 * track continues down the true path and an unmuted one down the false path. There is no SetAsDone
 * call here; control moves on only through the branch that executes.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/VideoPlayer Get Direct Audio Mute", "Get the direct-output audio mute status for the specified track.", UnityDocsFunction = "Video.VideoPlayer.GetDirectAudioMute")]
	internal sealed class VideoPlayerCallGetDirectAudioMute : BranchScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		[AllowOnlyPositive]
		[ScriptPort("trackIndex", "The track index.")]
		private InputPort<int> trackIndex = new InputPort<int>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			ushort cachedTrackIndex = (ushort)trackIndex.GetValue();
			if (cachedVideoPlayer != null)
			{
				if (cachedVideoPlayer.GetDirectAudioMute(cachedTrackIndex))
				{
					ExecuteOnTrue();
				}
				else
				{
					ExecuteOnFalse();
				}
			}
		}
	}
}
