using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
	/// <summary>
	/// Reads the direct-output volume of one VideoPlayer audio track into the float result port and
	/// completes. The port text gives 0 to 1 as the range, but the value is passed through
	/// unchanged. A null player logs an error and writes 0, which downstream reads the same as a
	/// silent track.
	/// </summary>
	[ScriptNode("Actions/Video/VideoPlayer/VideoPlayer Get Direct Audio Volume", "Return the direct-output volume for specified track.", UnityDocsFunction = "Video.VideoPlayer.GetDirectAudioVolume")]
	internal sealed class VideoPlayerCallGetDirectAudioVolume : ScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		[AllowOnlyPositive]
		[ScriptPort("trackIndex", "Track index for which the volume is queried.")]
		private InputPort<int> trackIndex = new InputPort<int>();

		[ScriptPort("result", "Volume, between 0 and 1.")]
		private OutputPort<float> result = new OutputPort<float>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			ushort cachedTrackIndex = (ushort)trackIndex.GetValue();
			if (cachedVideoPlayer != null)
			{
				result.Value = cachedVideoPlayer.GetDirectAudioVolume(cachedTrackIndex);
			}
			else
			{
				LogError("Instance 'videoPlayer' is null!");
				result.Value = 0f;
			}

			SetAsDone();
		}
	}
}
