/*
 * Assigns the float input to dynamicPixelsPerUnit on the supplied Canvas Scaler and then
 * completes; nothing is produced on any output.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Set/Set CanvasScaler DynamicPixelsPerUnit", "Sets the dynamic pixels per unit on a Canvas Scaler.")]
	internal sealed class CanvasScalerSetDynamicPixelsPerUnit : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("dynamicPixelsPerUnit", "The dynamic pixels per unit value to set for the Canvas Scaler.")]
		private InputPort<float> dynamicPixelsPerUnit = new InputPort<float>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			if (canvasScaler != null)
			{
				canvasScaler.dynamicPixelsPerUnit = dynamicPixelsPerUnit.GetValue();
			}
			// Runs even when the scaler was null, so a missing target is silently ignored rather
			// than stopping the action.
			this.SetAsDone();
		}
	}
}
