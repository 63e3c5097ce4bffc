/*
 * Script action node that clears every startup parameter held by ContentApplication's
 * ContentStartupParameters and then completes. The parameters object is looked up once and kept in
 * a field for later runs.
 */
using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
	[ScriptNodeAttribute("Actions/LibraryContent/Startup Parameters/ContentStartupParameters Clear All Startup Parameters", "Clear all startup parameters.")]
	internal sealed class ContentStartupParametersCallClearAllStartupParameters : ScriptAction
	{
		/* Member variables. */

		private ContentStartupParameters startupParameters = null;

		/* Overrides. */

		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// The lookup happens only while the field is null. After the first execution this node
			// keeps using the same instance, even if ContentApplication.ContentStartupParameters
			// later returns a different one.
			if(startupParameters == null)
				startupParameters = ContentApplication.ContentStartupParameters;

			startupParameters.ClearAllStartupParameters();
			SetAsDone();
		}
	}
}
