/*
 * Outputs the screenMatchMode enum of the given Canvas Scaler and then marks the action complete.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Get/Get CanvasScaler ScreenMatchMode", "Gets the screen match mode from a Canvas Scaler.")]
	internal sealed class CanvasScalerGetScreenMatchMode : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("screenMatchMode", "The resulting screen match mode from the Canvas Scaler.")]
		private OutputPort<global::UnityEngine.UI.CanvasScaler.ScreenMatchMode> result = new OutputPort<global::UnityEngine.UI.CanvasScaler.ScreenMatchMode>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			if (canvasScaler != null)
			{
				result.Value = canvasScaler.screenMatchMode;
			}
			else
			{
				// With no scaler, the zero constant is converted to ScreenMatchMode, giving
				// whichever member has value 0; a scaler really set to that member produces the
				// same output.
				result.Value = 0;
			}
			this.SetAsDone();
		}
	}
}
