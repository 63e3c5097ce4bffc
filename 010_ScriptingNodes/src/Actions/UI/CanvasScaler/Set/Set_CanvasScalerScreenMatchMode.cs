/*
 * Writes the ScreenMatchMode enum from its port into screenMatchMode on the given Canvas Scaler,
 * skipping the write but still completing when the scaler is null.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Set/Set CanvasScaler ScreenMatchMode", "Sets the screen match mode on a Canvas Scaler.")]
	internal sealed class CanvasScalerSetScreenMatchMode : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("screenMatchMode", "The screen match mode value to set for the Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler.ScreenMatchMode> screenMatchMode = new InputPort<global::UnityEngine.UI.CanvasScaler.ScreenMatchMode>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			// Guarding here also avoids touching the screenMatchMode port at all when there is
			// nothing to apply it to.
			if (canvasScaler != null)
			{
				canvasScaler.screenMatchMode = screenMatchMode.GetValue();
			}
			this.SetAsDone();
		}
	}
}
