/*
 * Reads how many audio channels a VideoPlayer track has, publishes the count on the result port
 * and completes. With no player it logs an error and outputs 0, so downstream nodes always get a
 * defined number.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/VideoPlayer Get Audio Channel Count", "The number of audio channels in the specified audio track.", UnityDocsFunction = "Video.VideoPlayer.GetAudioChannelCount")]
	internal sealed class VideoPlayerCallGetAudioChannelCount : ScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		[AllowOnlyPositive]
		[ScriptPort("trackIndex", "Index for the audio track being queried.")]
		private InputPort<int> trackIndex = new InputPort<int>();

		[ScriptPort("result", "Number of audio channels.")]
		private OutputPort<int> result = new OutputPort<int>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			ushort cachedTrackIndex = (ushort)trackIndex.GetValue();
			if (cachedVideoPlayer != null)
			{
				// The cast widens the player's unsigned count to the int type of the output port.
				result.Value = (int)cachedVideoPlayer.GetAudioChannelCount(cachedTrackIndex);
			}
			else
			{
				LogError("Instance 'videoPlayer' is null!");
				result.Value = 0;
			}

			SetAsDone();
		}
	}
}
