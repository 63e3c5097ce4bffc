/*
 * Applies the CanvasScaler.Unit enum from its input port to physicalUnit on the given Canvas
 * Scaler, doing nothing to the scene when the scaler is null.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Set/Set CanvasScaler PhysicalUnit", "Sets the physical unit on a Canvas Scaler.")]
	internal sealed class CanvasScalerSetPhysicalUnit : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("physicalUnit", "The physical unit value to set for the Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler.Unit> physicalUnit = new InputPort<global::UnityEngine.UI.CanvasScaler.Unit>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			if (canvasScaler != null)
			{
				// The unit port is read only after the scaler has passed the null check, within
				// this same execution.
				canvasScaler.physicalUnit = physicalUnit.GetValue();
			}
			this.SetAsDone();
		}
	}
}
