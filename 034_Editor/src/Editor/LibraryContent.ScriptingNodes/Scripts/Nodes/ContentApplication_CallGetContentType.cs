/*
 * Script action node that asks ContentApplication for the content type name of a content key. It
 * publishes that name on its result output port and then completes.
 */
using System;
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentApplication/ContentApplication Get Content Type", "Get the text representation of content type.")]
	internal sealed class ContentApplicationCallGetContentType : ScriptAction
	{
		/* Member variables. */
		
		[ScriptPort("contentKey", "The content key.")]private InputPort<string> contentKey = new InputPort<string>();
		[ScriptPort("result", "String with content type name.")]private OutputPort<string> result = new OutputPort<string>();
		
		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// The returned string goes to the output exactly as received. This node neither checks
			// it nor replaces a null.
			string val = ContentApplication.GetContentType(contentKey.GetValue());
			result.Value = val;
            SetAsDone();
		}
	}
}
