using UnityEngine;
using CalmScript;

namespace Effects.ScriptingNodes {
    using Effects.Sign;

	/// <summary>
	/// Action Node Declaration
	/// </summary>
    public sealed partial class SignSetIsLookingAtCamera : ScriptAction {

		/// <summary>
		/// Initializes Input and Output data.
		/// </summary>
        public SignSetIsLookingAtCamera() {
            this.sign = new InputPort<Sign>();
            this.isLookingAtCamera = new InputPort<bool>();
        }

		/// <summary>
		/// Logics to be executed in play mode.
		/// </summary>
        protected override void OnExecuted() {
            Sign targetSign = sign.GetValue();

            if (targetSign != null)
                targetSign.IsLookingAtCamera = isLookingAtCamera.GetValue();
            
            SetAsDone();
        }
    }
}
