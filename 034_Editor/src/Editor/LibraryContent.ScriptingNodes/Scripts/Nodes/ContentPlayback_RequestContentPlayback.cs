/*
 * Script action node that issues a content playback request for a Content object taken from its
 * input port, then completes. It shares its node path and description with the ID-based variant,
 * which differs only in its input type.
 */
using UnityEngine;
using LibraryContent;
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentPlayback/ContentPlayback Request Content Playback", "Request the application to start a content.")]
	internal class ContentPlaybackRequestContentPlayback1 : ScriptAction
	{
		/* Ports */

		[ScriptPort("content", "The content.")]InputPort<Content> content = new InputPort<Content>();

		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// The second argument is always true for requests issued by this node.
			ContentPlaybackRequest.IssueContentPlaybackRequest(content, true);
			SetAsDone();
		}
	}
}
