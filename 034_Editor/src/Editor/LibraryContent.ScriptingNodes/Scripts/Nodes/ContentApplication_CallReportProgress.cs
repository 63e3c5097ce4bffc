/*
 * Script action node that reports user progress to ContentApplication as a pair of integers. It
 * reads a current count and a maximum count from its inputs and forwards both, then completes.
 */
using System;
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentApplication/ContentApplication Report Progress", "Call this function to report the user progress for content. This could be the amount of pages finished of book or the amount of samples played in a video.")]
	internal sealed class ContentApplicationCallReportProgress : ScriptAction
	{
		/* Member variables. */
		
		[ScriptPort("progress", "The progress that the user has made.")]private InputPort<int> progress = new InputPort<int>();
		[ScriptPort("maxProgress", "The maximum progress available.")]private InputPort<int> maxProgress = new InputPort<int>();
		
		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// Both ports are read into locals before the call, so each value is read exactly once.
			int prog = progress.GetValue();
			int maxProg = maxProgress.GetValue();
			// The values are sent as raw counts, not as a ratio; for example, page 3 of 10 is sent
			// as (3, 10). This node does not check that progress stays at or below maxProgress or
			// that maxProgress is above zero.
			ContentApplication.ReportProgress(prog, maxProg);
            SetAsDone();
		}
	}
}
