/*
 * Applies the ScaleMode value from its input port to uiScaleMode on the supplied Canvas Scaler and
 * then completes the action, with no output.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Set/Set CanvasScaler UiScaleMode", "Sets the ui scale mode on a Canvas Scaler.")]
	internal sealed class CanvasScalerSetUiScaleMode : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("uiScaleMode", "The ui scale mode value to set for the Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler.ScaleMode> uiScaleMode = new InputPort<global::UnityEngine.UI.CanvasScaler.ScaleMode>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			if (canvasScaler != null)
			{
				canvasScaler.uiScaleMode = uiScaleMode.GetValue();
			}
			// Unconditional, so a null or destroyed scaler ends the action the same way a
			// successful assignment does.
			this.SetAsDone();
		}
	}
}
