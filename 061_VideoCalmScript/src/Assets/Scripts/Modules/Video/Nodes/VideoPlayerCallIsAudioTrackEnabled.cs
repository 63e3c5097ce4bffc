/*
 * Branches on whether decoding of one VideoPlayer audio track is enabled, as set by the
 * enable-audio-track node. An enabled track follows the true path and a disabled one the false
 * path. Completion comes only from the branch that executes, not from SetAsDone.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/VideoPlayer Is Audio Track Enabled", "Returns whether decoding for the specified audio track is enabled.", UnityDocsFunction = "Video.VideoPlayer.IsAudioTrackEnabled")]
	internal sealed class VideoPlayerCallIsAudioTrackEnabled : BranchScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		[AllowOnlyPositive]
		[ScriptPort("trackIndex", "Index of the audio track being queried.")]
		private InputPort<int> trackIndex = new InputPort<int>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			ushort cachedTrackIndex = (ushort)trackIndex.GetValue();
			if (cachedVideoPlayer != null)
			{
				if (cachedVideoPlayer.IsAudioTrackEnabled(cachedTrackIndex))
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
