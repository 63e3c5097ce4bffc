/*
 * Sets fallbackScreenDPI on the input Canvas Scaler to the value from the second port; a null or
 * destroyed scaler leaves nothing changed.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Set/Set CanvasScaler FallbackScreenDPI", "Sets the fallback screen dpi on a Canvas Scaler.")]
	internal sealed class CanvasScalerSetFallbackScreenDPI : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("fallbackScreenDPI", "The fallback screen dpi value to set for the Canvas Scaler.")]
		private InputPort<float> fallbackScreenDPI = new InputPort<float>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			if (canvasScaler != null)
			{
				// The input value is passed through unchanged; this node applies no range check of
				// its own.
				canvasScaler.fallbackScreenDPI = fallbackScreenDPI.GetValue();
			}
			this.SetAsDone();
		}
	}
}
