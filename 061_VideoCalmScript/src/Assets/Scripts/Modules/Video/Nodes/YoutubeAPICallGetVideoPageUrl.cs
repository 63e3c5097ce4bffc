/*
 * Builds the page URL for a Youtube video ID through YoutubeAPI.GetVideoPageUrl, writes it to the
 * output port and completes at once. The ID port object is passed to the helper directly.
 */
using CalmScript;
using Video.Youtube;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/YoutubeAPI/YoutubeAPI Get Video Page Url", "Fixes and returns the page URL for a Youtube video with a specific ID.")]
	internal sealed class YoutubeAPICallGetVideoPageUrl : ScriptAction
	{
		[ScriptPort("videoID", "The Youtube video ID.")]
		private InputPort<string> videoID = new InputPort<string>();

		[ScriptPort("videoPageUrl", "The video page URL.")]
		private OutputPort<string> videoPageUrl = new OutputPort<string>();

		protected override void OnExecuted()
		{
			videoPageUrl.Value = YoutubeAPI.GetVideoPageUrl(videoID);

			SetAsDone();
		}
	}
}
