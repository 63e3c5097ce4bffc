/*
 * Declares the script node that sets a Sign's text from a string input port.
 */
using UnityEngine;
using CalmScript;

namespace Effects.ScriptingNodes {
    using Effects.Sign;

    [ScriptNode("Actions/Effects/Sign/Call SettingsUpdateText", "Sets the text of a Sign.")]
    public sealed partial class SignCallSettingsUpdateText {
        [ScriptPort("sign", "The Sign.")]
        private readonly InputPort<Sign> sign;

        [ScriptPort("text", "The text.")]
        private readonly InputPort<string> text;
    }
}
