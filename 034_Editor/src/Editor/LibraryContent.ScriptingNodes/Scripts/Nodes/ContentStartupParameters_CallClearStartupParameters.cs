using UnityEngine;
using LibraryContent;
using CalmScript;

namespace LibraryContent.ScriptingNodes
{
	/// <summary>
	/// Script action node that removes the startup parameters matching one key. It reads the key
	/// from its input port, calls ClearStartupParameters on ContentApplication's
	/// ContentStartupParameters, and then completes. The parameters object is looked up on first
	/// execution and cached in a field.
	/// </summary>
	[ScriptNodeAttribute("Actions/LibraryContent/Startup Parameters/ContentStartupParameters Clear Startup Parameters", "Clear all startup parameter with specific key.")]
	internal sealed class ContentStartupParametersCallClearStartupParameters : ScriptAction
	{
		/* Ports */

		[ScriptPort("parameterKey", "The key of which parameters to remove.")]InputPort<string> parameterKeyPort = new InputPort<string>();

		/* Member variables. */

		private ContentStartupParameters startupParameters = null;

		/* Overrides. */

		/// <summary>
		/// Called when this ScriptAction has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// The object is fetched only while the field is null, so later runs reuse the first
			// instance that was found.
			if(startupParameters == null)
				startupParameters = ContentApplication.ContentStartupParameters;

			// The key is read fresh on every run and passed on unchanged. Matching is up to
			// ClearStartupParameters.
			string parameterKey = parameterKeyPort.GetValue();
			startupParameters.ClearStartupParameters(parameterKey);

			SetAsDone();
		}
	}
}
