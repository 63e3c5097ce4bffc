using UnityEngine;
using CalmScript;

namespace Effects.ScriptingNodes {
    using Effects.Sign;

	/// <summary>
	/// Action Node Declaration
	/// </summary>
    public sealed partial class SignCallSettingsUpdateColors : ScriptAction {
		/// <summary>
		/// Initializes Input and Output data.
		/// </summary>
        public SignCallSettingsUpdateColors() {
            this.sign = new InputPort<Sign>();
            this.textColor = new InputPort<Color>(Color.white);
            this.outlineColor = new InputPort<Color>(new Color32(26, 88, 151, 255));
        }

		/// <summary>
		/// Logics to be executed in play mode.
		/// </summary>
        protected override void OnExecuted() {
            Sign targetSign = sign.GetValue();

            if (targetSign != null)
                targetSign.SettingsUpdateColors((Color)textColor, (Color)outlineColor);
            
            SetAsDone();
        }
    }
}
