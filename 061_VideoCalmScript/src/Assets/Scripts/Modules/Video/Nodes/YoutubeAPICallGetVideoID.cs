/*
 * Extracts the video ID from a Youtube URL through YoutubeAPI.GetVideoID, publishes it on the
 * output port and completes in the same call. The input port object itself is handed to the
 * helper.
 */
using CalmScript;
using Video.Youtube;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/YoutubeAPI/YoutubeAPI Get Video ID", "Returns the ID of a specific Youtube video URL.")]
	internal sealed class YoutubeAPICallGetVideoID : ScriptAction
	{
		[ScriptPort("videoUrl", "The Youtube video URL.")]
		private InputPort<string> videoUrl = new InputPort<string>();

		[ScriptPort("videoID", "The Youtube video ID, or null if invalid URL.")]
		private OutputPort<string> videoID = new OutputPort<string>();

		protected override void OnExecuted()
		{
			videoID.Value = YoutubeAPI.GetVideoID(videoUrl);

			SetAsDone();
		}
	}
}
