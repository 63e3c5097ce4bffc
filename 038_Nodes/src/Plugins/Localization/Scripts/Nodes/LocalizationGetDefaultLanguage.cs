/*
 * A script action node that writes the code returned by LanguageLoader.GetDefaultLanguage to its
 * languageCode output port, then marks itself done in the same execution.
 */
using CalmScript;

namespace Localization.Nodes
{
	[ScriptNode("Actions/Localization/Get/Localization Get Default Language", "Returns the default OS/Device language or the saved language.")]
	public sealed class LocalizationGetDefaultLanguage : ScriptAction
	{
		[ScriptPort("languageCode", "The language code for the default language.")]
		OutputPort<string> languageCode = new OutputPort<string>();

		protected override void OnExecuted()
		{
			this.languageCode.Value = LanguageLoader.GetDefaultLanguage();
			this.SetAsDone();
		}
	}
}
