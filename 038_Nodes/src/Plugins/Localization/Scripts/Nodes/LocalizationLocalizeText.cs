/*
 * A script action node that turns a string ID into display text. It looks the ID up with
 * Localization.LT, passing the multi-line flag. When the current language is right to left, it
 * then converts the result with ConvertToRTL followed by ConvertArabic. A null or empty ID yields
 * an empty string with no lookup, and the node completes in the same execution.
 */
using CalmScript;

namespace Localization.Nodes
{
    [ScriptNode("Actions/Localization/Localization Localize Text", "Translates a string ID into a localized text.")]
	public sealed class LocalizationLocalizeText : ScriptAction
	{
		[ScriptPort("stringID", "The string ID to localize.")]
        InputPort<string> stringID = new InputPort<string>();

		[ScriptPort("isMultiLine", "If the string is a multi-line text.")]
        InputPort<bool> isMultiLine = new InputPort<bool>(false);

        [ScriptPort("localizedString", "The output localized string.")]
        OutputPort<string> result = new OutputPort<string>();

        protected override void OnExecuted()
        {
            string stringID = this.stringID.GetValue();
            bool isMultiLine = this.isMultiLine.GetValue();
            // A null or empty ID skips the lookup entirely, so LT and the converters are never
            // called with it.
            if (!string.IsNullOrEmpty(stringID))
            {
                //Get Localized String
                string localizedText = Localization.LT(stringID, isMultiLine);

                //Convert RTL & ArabicToUTF (if necessary)
                if (Localization.IsRTL())
                {
                    localizedText = Localization.ConvertToRTL(localizedText);
                    localizedText = Localization.ConvertArabic(localizedText);
                }

                //Result
                this.result.Value = localizedText;
            }
            else
            {
                this.result.Value = string.Empty;
            }
            this.SetAsDone();
        }
    }
}
