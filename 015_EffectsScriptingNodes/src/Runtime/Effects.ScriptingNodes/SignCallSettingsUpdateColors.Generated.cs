/*
 * Declares the script node that sets a Sign's text and outline colors, with input ports for the
 * Sign and both colors.
 */
using UnityEngine;
using CalmScript;

namespace Effects.ScriptingNodes {
    using Effects.Sign;

    [ScriptNode("Actions/Effects/Sign/Call SettingsUpdateColors", "Sets the text and outline colors of a Sign.")]
    public sealed partial class SignCallSettingsUpdateColors {
        [ScriptPort("sign", "The Sign.")]
        private readonly InputPort<Sign> sign;

        [ScriptPort("textColor", "The text color.")]
        private readonly InputPort<Color> textColor;

        [ScriptPort("outlineColor", "The outline color.")]
        private readonly InputPort<Color> outlineColor;
    }
}
