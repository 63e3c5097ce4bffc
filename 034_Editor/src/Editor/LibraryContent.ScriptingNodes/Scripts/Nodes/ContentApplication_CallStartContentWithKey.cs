/*
 * Script action node that asks ContentApplication to start, or download, the content with a given
 * key. It exposes whether that request went ahead as a bool output and then completes.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/ContentApplication/ContentApplication Start Content With Key", "Start or download content with key.")]
	internal sealed class ContentApplicationCallStartContentWithKey : ScriptAction
	{
		/* Member variables. */

		[ScriptPort("contentKey", "The content key.")]private InputPort<string> contentKey = new InputPort<string>();
		[ScriptPort("result", "True if content is about to be downloaded or started, false if content doesn't exist in cache.")]private OutputPort<bool> result = new OutputPort<bool>();

		/* Overrides. */
		
		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
            string key = contentKey.GetValue();
            // According to the port description, true means the content is about to be downloaded
            // or started, and false means it does not exist in cache.
            bool val = ContentApplication.StartContentWithKey(key);
            result.Value = val;

            // Completion is signalled as soon as the call returns. The node does not wait for the
            // download or the start to finish.
            SetAsDone();
		}
	}
}
