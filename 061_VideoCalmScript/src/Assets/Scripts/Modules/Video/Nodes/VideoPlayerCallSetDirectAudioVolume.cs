/*
 * Writes a direct-output volume to one VideoPlayer audio track and completes. The port text gives
 * 0 to 1 as the range, but the node forwards the float exactly as read. Without a player it does
 * nothing and still finishes.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/VideoPlayer Set Direct Audio Volume", "Set the direct-output audio volume for the specified track.", UnityDocsFunction = "Video.VideoPlayer.SetDirectAudioVolume")]
	internal sealed class VideoPlayerCallSetDirectAudioVolume : ScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		[AllowOnlyPositive]
		[ScriptPort("trackIndex", "Track index for which the volume is set.")]
		private InputPort<int> trackIndex = new InputPort<int>();

		[ScriptPort("volume", "New volume, between 0 and 1.")]
		private InputPort<float> volume = new InputPort<float>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			// Narrowed to ushort for the VideoPlayer API; values above 65535 wrap around.
			ushort cachedTrackIndex = (ushort)trackIndex.GetValue();
			float cachedVolume = volume.GetValue();
			if (cachedVideoPlayer != null)
			{
				cachedVideoPlayer.SetDirectAudioVolume(cachedTrackIndex, cachedVolume);
			}

			SetAsDone();
		}
	}
}
