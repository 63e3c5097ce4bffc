using UnityEngine;
using CalmScript;

namespace Effects.ScriptingNodes {
    using Effects.Sign;

	/// <summary>
	/// Action Node Declaration
	/// </summary>
    public sealed partial class SignCallSettingsUpdateText : ScriptAction {

		/// <summary>
		/// Initializes Input and Output data.
		/// </summary>
        public SignCallSettingsUpdateText() {
            this.sign = new InputPort<Sign>();
            this.text = new InputPort<string>();
        }

		/// <summary>
		/// Logics to be executed in play mode.
		/// </summary>
        protected override void OnExecuted() {
            Sign targetSign = sign.GetValue();
            string targetText = text.GetValue();

            if (targetSign != null)
                targetSign.SettingsUpdateText(targetText);
            
            SetAsDone();
        }
    }
}
