/*
 * Declares the script node that switches whether a Sign turns to face the main camera, from a bool
 * input port.
 */
using UnityEngine;
using CalmScript;

namespace Effects.ScriptingNodes {
    using Effects.Sign;

    [ScriptNode("Actions/Effects/Sign/Set IsLookingAtCamera", "Sets whether a Sign turns to face the main camera.")]
    public sealed partial class SignSetIsLookingAtCamera {
        [ScriptPort("sign", "The Sign.")]
        private readonly InputPort<Sign> sign;

        [ScriptPort("isLookingAtCamera", "Whether the sign faces the main camera.")]
        private readonly InputPort<bool> isLookingAtCamera;
    }
}
