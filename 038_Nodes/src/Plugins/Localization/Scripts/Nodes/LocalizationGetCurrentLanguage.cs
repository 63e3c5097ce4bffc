/*
 * A script action node that copies LanguageLoader.CurrentLanguage into its languageCode output
 * port and then marks itself done in the same execution.
 */
using CalmScript;

namespace Localization.Nodes
{
    [ScriptNode("Actions/Localization/Get/Localization Get Current Language", "Returns the currently set language.")]
	public sealed class LocalizationGetCurrentLanguage : ScriptAction
	{
		[ScriptPort("languageCode", "The language code for the currently set language.")]
		OutputPort<string> languageCode = new OutputPort<string>();

		protected override void OnExecuted()
		{
			this.languageCode.Value = LanguageLoader.CurrentLanguage;
			this.SetAsDone();
		}
	}
}
