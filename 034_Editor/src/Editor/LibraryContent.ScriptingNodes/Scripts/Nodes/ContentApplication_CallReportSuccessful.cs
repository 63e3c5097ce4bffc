/*
 * Script action node that reports to ContentApplication that the content finished successfully and
 * then completes, with no ports.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentApplication/ContentApplication Report Successful", "Report content was finished successfully.")]
	internal sealed class ContentApplicationCallReportSuccessful : ScriptAction
	{
		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// There is no matching failure call here; failure is reported by a separate node.
			ContentApplication.ReportSuccessful();
            SetAsDone();
		}
	}
}
