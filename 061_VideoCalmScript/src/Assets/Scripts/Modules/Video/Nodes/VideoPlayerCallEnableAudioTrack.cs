/*
 * Switches decoding of one VideoPlayer audio track on or off, using the player, track index and
 * flag read from input ports, and completes in the same call. With a null player it does nothing
 * but still finishes.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/VideoPlayer Enable Audio Track", "Enable/disable audio track decoding.", UnityDocsFunction = "Video.VideoPlayer.EnableAudioTrack")]
	internal sealed class VideoPlayerCallEnableAudioTrack : ScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		[AllowOnlyPositive]
		[ScriptPort("trackIndex", "Index of the audio track to enable/disable.")]
		private InputPort<int> trackIndex = new InputPort<int>();

		[ScriptPort("enabled", "True for enabling the track.")]
		private InputPort<bool> enabled = new InputPort<bool>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			// The int port is narrowed to ushort for the VideoPlayer API; in an unchecked context
			// an input of 65537 wraps to track 1.
			ushort cachedTrackIndex = (ushort)trackIndex.GetValue();
			bool cachedEnabled = enabled.GetValue();
			if (cachedVideoPlayer != null)
			{
				cachedVideoPlayer.EnableAudioTrack(cachedTrackIndex, cachedEnabled);
			}

			SetAsDone();
		}
	}
}
