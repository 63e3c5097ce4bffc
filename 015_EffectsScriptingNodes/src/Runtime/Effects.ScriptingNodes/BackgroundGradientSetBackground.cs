using CalmScript;
using Effects.Background;

namespace Effects.Background {
    /// <summary>
    /// Action Node Declaration
    /// </summary>
    public sealed partial class BackgroundGradientSetBackground : ScriptAction {
        /// <summary>
        /// Initializes Input and Output data.
        /// </summary>
        public BackgroundGradientSetBackground() {
            this.backgroundGradient = new InputPort<BackgroundGradient>();
            this.background = new InputPort<BackgroundGradient.BackgroundEnum>();
        }

        /// <summary>
        /// Logics to be executed in play mode.
        /// </summary>
        protected override void OnExecuted() {
            BackgroundGradient instance = backgroundGradient.GetValue();

            if (instance != null)
                instance.Background = background.GetValue();
            else
                LogError("Instance 'backgroundGradient' is null!");
            SetAsDone();
        }
    }
}
