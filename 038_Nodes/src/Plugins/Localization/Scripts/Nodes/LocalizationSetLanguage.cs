/*
 * A script action node that passes its languageCode input port itself, not a value read with
 * GetValue, to LanguageLoader.SetLanguage. It publishes the returned boolean as its result and
 * finishes in the same execution.
 */
using CalmScript;

namespace Localization.Nodes
{
    [ScriptNode("Actions/Localization/Set/Localization Set Language", "Sets the current localization language.")]
	public sealed class LocalizationSetLanguage : ScriptAction
	{
		[ScriptPort("languageCode", "The language code of the language.")]
		InputPort<string> languageCode = new InputPort<string>();

		[ScriptPort("result", "If successful.")]
        OutputPort<bool> result = new OutputPort<bool>();

		protected override void OnExecuted()
		{
			this.result.Value = LanguageLoader.SetLanguage(this.languageCode);
			this.SetAsDone();
		}
	}
}
