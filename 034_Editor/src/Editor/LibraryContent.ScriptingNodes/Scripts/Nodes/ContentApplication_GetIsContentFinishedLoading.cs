/*
 * Script action node that reads the ContentApplication.IsContentFinishedLoading flag and exposes
 * it as a bool output, then completes.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentApplication/Get/Get ContentApplication IsContentFinishedLoading", "Gets the is content finished loading from a Content Application.")]
	internal sealed class ContentApplicationGetIsContentFinishedLoading : ScriptAction
	{
        [ScriptPort("isContentFinishedLoading", "The resulting is content finished loading from the Content Application.")] private OutputPort<bool> result = new OutputPort<bool>();
        
		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// The flag is read each time the node runs. The Set IsContentFinishedLoading node
			// changes the same static property.
			result.Value = ContentApplication.IsContentFinishedLoading;
            SetAsDone();
		}
	}
}
