/*
 * Script action node that forwards a float performance value to
 * ContentApplication.ReportPerformance and then completes.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentApplication/ContentApplication Report Performance", "Call this function to report the user performance for the content. The performance should be used by games or content where the user can perform differently each playthrough. The performance value should be between 0.0 (worst) and 1.0 (best).")]
	internal sealed class ContentApplicationCallReportPerformance : ScriptAction
	{
		/* Member variables. */
		
		[ScriptPort("performance", "The performance value.")]private InputPort<float> performance = new InputPort<float>();
		
		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// The value is passed exactly as read from the port. This node does nothing to keep it
			// within the 0.0 to 1.0 range the description asks for, so 0.75 goes through as 0.75
			// and 1.5 would go through as 1.5.
			ContentApplication.ReportPerformance(performance.GetValue());
            SetAsDone();
		}
	}
}
