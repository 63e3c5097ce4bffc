/*
 * Writes the float from the defaultSpriteDPI port into the defaultSpriteDPI of the given Canvas
 * Scaler, skipping the write when the scaler is null or destroyed.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Set/Set CanvasScaler DefaultSpriteDPI", "Sets the default sprite dpi on a Canvas Scaler.")]
	internal sealed class CanvasScalerSetDefaultSpriteDPI : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("defaultSpriteDPI", "The default sprite dpi value to set for the Canvas Scaler.")]
		private InputPort<float> defaultSpriteDPI = new InputPort<float>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			if (canvasScaler != null)
			{
				// The value port is read only here, so with no scaler it is never queried.
				canvasScaler.defaultSpriteDPI = defaultSpriteDPI.GetValue();
			}
			this.SetAsDone();
		}
	}
}
