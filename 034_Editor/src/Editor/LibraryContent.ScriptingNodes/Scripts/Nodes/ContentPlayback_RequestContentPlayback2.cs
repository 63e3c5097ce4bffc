/*
 * Script action node that issues a content playback request for an integer content ID and then
 * completes. It shares its node path and description with the Content-based variant, which differs
 * only in its input type.
 */
using UnityEngine;
using LibraryContent;
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentPlayback/ContentPlayback Request Content Playback", "Request the application to start a content.")]
	internal class ContentPlaybackRequestContentPlayback2 : ScriptAction
	{
		/* Ports */

		[ScriptPort("contentID", "The content ID.")]InputPort<int> contentID = new InputPort<int>();

		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// As in the Content-based variant, the second argument is always true.
			ContentPlaybackRequest.IssueContentPlaybackRequest(contentID, true);
			SetAsDone();
		}
	}
}
