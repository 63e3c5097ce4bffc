/*
 * Script action node that reports one correct interaction to ContentAnalytics and then completes.
 * It reads an interaction ID and an object from its two input ports and passes both to
 * ContentAnalytics.ReportCorrectInteraction. The node writes no outputs.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentApplication/ContentAnalytics Report Correct Interaction", "Report interaction with object and ID which was correct.")]
	internal sealed class ContentAnalyticsCallReportCorrectInteraction : ScriptAction
	{
		/* Ports */
		
		[ScriptPort("id", "The ID of the interaction.")]
		private InputPort<string> idPort = new InputPort<string>();

		/// <summary>
		/// The context port is typed as object, so any value can be wired in as the interacted
		/// object.
		/// </summary>
		[ScriptPort("context", "The object which was interacted.")]
		private InputPort<object> contextPort = new InputPort<object>();
		
		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			object context = contextPort.GetValue();
			// The ID is passed first and the context second. SetAsDone runs only after the report
			// call returns.
			ContentAnalytics.ReportCorrectInteraction(idPort.GetValue(), context);
            SetAsDone();
		}
	}
}
