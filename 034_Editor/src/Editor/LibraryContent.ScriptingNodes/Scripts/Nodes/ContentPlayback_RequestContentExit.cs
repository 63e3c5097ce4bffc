/*
 * Script action node that issues a content exit request through ContentPlaybackRequest and then
 * completes. It has no ports.
 */
using UnityEngine;
using LibraryContent;
using LibraryContent.Database;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentPlayback/ContentPlayback Request Content Exit", "Request the application to exit a content playback.")]
	internal class ContentPlaybackRequestContentExit : ScriptAction
	{
		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// SetAsDone runs right after the request is issued, not after playback has actually
			// exited.
			ContentPlaybackRequest.IssueContentExitRequest();
			SetAsDone();
		}
	}
}
