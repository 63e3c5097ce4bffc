/*
 * Script action node that writes its bool input into the static
 * ContentApplication.IsContentFinishedLoading property and then completes.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentApplication/Set/Set ContentApplication IsContentFinishedLoading", "Sets the is content finished loading on a Content Application.")]
	internal sealed class ContentApplicationSetIsContentFinishedLoading : ScriptAction
	{
        [ScriptPort("isContentFinishedLoading", "The is content finished loading value to set for the Content Application.")]private InputPort<bool> isContentFinishedLoading = new InputPort<bool>();
        
		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// This is the same property the Get IsContentFinishedLoading node reads, so later
			// reads see the value written here.
			ContentApplication.IsContentFinishedLoading = isContentFinishedLoading.GetValue();
            SetAsDone();
		}
	}
}
