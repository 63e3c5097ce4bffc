/*
 * Script action node that reads ContentApplication.IsOverlayShown and exposes it as a bool output,
 * then completes.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentApplication/Get/Get ContentApplication IsOverlayShown", "Gets the is overlay shown from a Content Application.")]
	internal sealed class ContentApplicationGetIsOverlayShown : ScriptAction
	{
        [ScriptPort("isOverlayShown", "The resulting is overlay shown from the Content Application.")] private OutputPort<bool> result = new OutputPort<bool>();
        
		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// The current value is read on each execution and is not cached between runs.
			result.Value = ContentApplication.IsOverlayShown;
            SetAsDone();
		}
	}
}
