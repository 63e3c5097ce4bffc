/*
 * Script action node that asks ContentApplication to restart the content and then completes, with
 * no ports.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentApplication/ContentApplication Report Restart", "Call this function when content should be restarted.")]
	internal sealed class ContentApplicationCallReportRestart : ScriptAction
	{
		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// SetAsDone follows directly after ReportRestart returns.
			ContentApplication.ReportRestart();
            SetAsDone();
		}
	}
}
