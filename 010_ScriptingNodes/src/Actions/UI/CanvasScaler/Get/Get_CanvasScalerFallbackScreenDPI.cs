/*
 * Copies the fallbackScreenDPI of the Canvas Scaler on its input port to a float output, writing 0
 * when no scaler is connected or it has been destroyed.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Get/Get CanvasScaler FallbackScreenDPI", "Gets the fallback screen dpi from a Canvas Scaler.")]
	internal sealed class CanvasScalerGetFallbackScreenDPI : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("fallbackScreenDPI", "The resulting fallback screen dpi from the Canvas Scaler.")]
		private OutputPort<float> result = new OutputPort<float>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			if (canvasScaler != null)
			{
				result.Value = canvasScaler.fallbackScreenDPI;
			}
			else
			{
				result.Value = 0f;
			}
			// Reached on both branches, so the node completes whether or not a scaler was
			// supplied.
			this.SetAsDone();
		}
	}
}
