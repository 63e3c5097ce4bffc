using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentApplication/ContentApplication Report Failure", "Report content was finished unsuccessfully.")]
	internal sealed class ContentApplicationCallReportFailure : ScriptAction
	{
		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			ContentApplication.ReportFailure();
            SetAsDone();
		}
	}
}
