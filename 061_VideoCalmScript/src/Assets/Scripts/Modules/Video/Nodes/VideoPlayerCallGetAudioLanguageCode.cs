/*
 * Looks up the language code of one VideoPlayer audio track and writes it to the string result
 * port before completing. A null player logs an error and yields a null result, so consumers of
 * the port must handle null.
 */
using CalmScript;
using UnityEngine.Video;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/VideoPlayer/VideoPlayer Get Audio Language Code", "Returns the language code, if any, for the specified track.", UnityDocsFunction = "Video.VideoPlayer.GetAudioLanguageCode")]
	internal sealed class VideoPlayerCallGetAudioLanguageCode : ScriptAction
	{
		[ScriptPort("videoPlayer", "The Video Player.")]
		private InputPort<VideoPlayer> videoPlayer = new InputPort<VideoPlayer>();

		[AllowOnlyPositive]
		[ScriptPort("trackIndex", "Index of the audio track to query.")]
		private InputPort<int> trackIndex = new InputPort<int>();

		[ScriptPort("result", "Language code.")]
		private OutputPort<string> result = new OutputPort<string>();

		protected override void OnExecuted()
		{
			VideoPlayer cachedVideoPlayer = videoPlayer.GetValue();
			// Same ushort narrowing as the other track-index nodes: inputs above 65535 wrap
			// around.
			ushort cachedTrackIndex = (ushort)trackIndex.GetValue();
			if (cachedVideoPlayer != null)
			{
				result.Value = cachedVideoPlayer.GetAudioLanguageCode(cachedTrackIndex);
			}
			else
			{
				LogError("Instance 'videoPlayer' is null!");
				result.Value = null;
			}

			SetAsDone();
		}
	}
}
