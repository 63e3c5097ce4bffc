/*
 * Script action node that asks ContentApplication to hide its overlay. Whether the request was
 * accepted is published as a bool on the result port, and the node then completes.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentApplication/ContentApplication Hide Overlay", "Requests that the content application hides it's overlay (if hidden). This request will return false if the request was denied, true if it was accepted.")]
	internal sealed class ContentApplicationCallHideOverlay : ScriptAction
	{
        [ScriptPort("result", "If the request was accepted.")]private OutputPort<bool> result = new OutputPort<bool>();

		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// The flag reports whether the request was accepted or denied. It is copied to the
			// output without further checks.
			bool resultV = ContentApplication.HideOverlay();
			result.Value = resultV;
            SetAsDone();
		}
	}
}
