/*
 * Script action node that turns a local file path into a full persistent data path through
 * ContentApplication. It writes the result to its output port and then completes.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentApplication/ContentApplication Get Persistent Data Path", "Returns a full persistent data path from a local file path.")]
	internal sealed class ContentApplicationCallGetPersistentDataPath : ScriptAction
	{
		/* Member variables. */

		[ScriptPort("filePath", "The local file path.")]private InputPort<string> filePath = new InputPort<string>();
		[ScriptPort("result", "The full persistent data path.")]private OutputPort<string> result = new OutputPort<string>();

		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
            // The input path is handed over unmodified. Building the full path is left entirely to
            // ContentApplication.GetPersistentDataPath.
            string val = ContentApplication.GetPersistentDataPath(filePath.GetValue());
            // The output is assigned before SetAsDone, so it already holds the new path when the
            // node completes.
            result.Value = val;
            SetAsDone();
		}
	}
}
