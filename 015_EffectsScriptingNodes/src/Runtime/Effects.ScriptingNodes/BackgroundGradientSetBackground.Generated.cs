/*
 * Declares the script node that sets a Background Gradient's background, with one input port for
 * the component and one for the BackgroundEnum value to show.
 */
using CalmScript;

namespace Effects.Background {
    [ScriptNode("Actions/Effects/BackgroundGradient/Set Background", "Sets the background of a Background Gradient.")]
    public sealed partial class BackgroundGradientSetBackground {
        [ScriptPort("backgroundGradient", "The Background Gradient.")]
        private readonly InputPort<BackgroundGradient> backgroundGradient;

        [ScriptPort("background", "The background to show.")]
        private readonly InputPort<BackgroundGradient.BackgroundEnum> background;
    }
}
