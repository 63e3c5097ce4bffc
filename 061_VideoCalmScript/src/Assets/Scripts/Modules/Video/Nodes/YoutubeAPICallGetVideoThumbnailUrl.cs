/*
 * Turns a Youtube video ID into a thumbnail URL through YoutubeAPI.GetVideoThumbnailUrl, publishes
 * it and completes in the same call. Placing it after the get-video-ID node produces a thumbnail
 * URL from a full video URL.
 */
using CalmScript;
using Video.Youtube;

namespace Video.CalmScript
{
	[ScriptNode("Actions/Video/YoutubeAPI/YoutubeAPI Get Video Thumbnail Url", "Returns the URL to the thumbnail for a Youtube video with a specific ID.")]
	internal sealed class YoutubeAPICallGetVideoThumbnailUrl : ScriptAction
	{
		[ScriptPort("videoID", "The Youtube video ID.")]
		private InputPort<string> videoID = new InputPort<string>();

		[ScriptPort("thumbnailUrl", "The thumbnail URL.")]
		private OutputPort<string> thumbnailUrl = new OutputPort<string>();

		protected override void OnExecuted()
		{
			thumbnailUrl.Value = YoutubeAPI.GetVideoThumbnailUrl(videoID);

			SetAsDone();
		}
	}
}
