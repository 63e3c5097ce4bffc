/*
 * Script action node that reads ContentApplication.BookPageLoadType and exposes it as a
 * BookPageLoadTypes value on its output port, then completes.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentApplication/Get/Get ContentApplication BookPageLoadType", "Gets the book page load type from a Content Application.")]
	internal sealed class ContentApplicationGetBookPageLoadType : ScriptAction
	{
        [ScriptPort("bookPageLoadType", "The resulting book page load type from the Content Application.")] private OutputPort<BookPageLoadTypes> result = new OutputPort<BookPageLoadTypes>();
        
		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// The property is read fresh on every execution, so each run reflects its current
			// value.
			result.Value = ContentApplication.BookPageLoadType;
            SetAsDone();
		}
	}
}
