/*
 * Declares the script node that outputs a Sign's image material; Sign.SignImageMaterial builds the
 * sign first and stays null while no GfxData instance exists.
 */
using UnityEngine;
using CalmScript;

namespace Effects.ScriptingNodes {
    using Effects.Sign;

    [ScriptNode("Actions/Effects/Sign/Get SignImageMaterial", "Gets the material of the image on a Sign.")]
    internal sealed partial class SignGetSignImageMaterial {
        [ScriptPort("sign", "The Sign.")]
        private readonly InputPort<Sign> sign;

        [ScriptPort("result", "The image material.")]
        private readonly OutputPort<Material> result;
    }
}
