/*
 * Script action node that outputs the image material of the sign on its input port, or logs an
 * error and outputs null when no sign is given.
 */
using UnityEngine;
using CalmScript;

namespace Effects.ScriptingNodes {
    using Effects.Sign;

    internal sealed partial class SignGetSignImageMaterial : ScriptAction {

        public SignGetSignImageMaterial() {
            this.sign = new InputPort<Sign>();
            this.result = new OutputPort<Material>();
        }

        protected override void OnExecuted() {
            Sign targetSign = sign.GetValue();
            if (targetSign != null) {
                result.Value = targetSign.SignImageMaterial;
            }
            else {
                LogError("Instance 'sign' is null!");
                result.Value = null;
            }
            // Runs after either branch, so the node completes even on error.
            SetAsDone();
        }
    }
}
