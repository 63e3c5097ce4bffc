/*
 * Sets the direct-output mute flag of one VideoPlayer audio track from the mute port and completes
 * at once. All inputs are read before the null check; a null player skips the call silently. The
 * get-direct-audio-mute node can branch on the resulting state.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/VideoPlayer Set Direct Audio Mute", "Set the direct-output audio mute status for the specified track.", UnityDocsFunction = "Video.VideoPlayer.SetDirectAudioMute")]
	internal sealed class VideoPlayerCallSetDirectAudioMute : ScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		[AllowOnlyPositive]
		[ScriptPort("trackIndex", "Track index for which the mute is set.")]
		private InputPort<int> trackIndex = new InputPort<int>();

		[ScriptPort("mute", "Mute on/off.")]
		private InputPort<bool> mute = new InputPort<bool>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			// Narrowed to ushort for the API; in an unchecked context an input of 65537 addresses
			// track 1.
			ushort cachedTrackIndex = (ushort)trackIndex.GetValue();
			bool cachedMute = mute.GetValue();
			if (cachedVideoPlayer != null)
			{
				cachedVideoPlayer.SetDirectAudioMute(cachedTrackIndex, cachedMute);
			}

			SetAsDone();
		}
	}
}
