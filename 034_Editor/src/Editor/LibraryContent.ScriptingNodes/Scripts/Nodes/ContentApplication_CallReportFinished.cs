/*
 * Script action node that tells ContentApplication the content has finished playing and then
 * completes. It takes no inputs and writes no outputs.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentApplication/ContentApplication Report Finished", "Call this function when content has finished playing and should be unloaded.")]
	internal sealed class ContentApplicationCallReportFinished : ScriptAction
	{
		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			ContentApplication.ReportFinished();
            // SetAsDone is called right after ReportFinished returns.
            SetAsDone();
		}
	}
}
