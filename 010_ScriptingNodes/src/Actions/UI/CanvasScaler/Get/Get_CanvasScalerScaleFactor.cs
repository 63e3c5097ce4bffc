/*
 * Reads scaleFactor from the Canvas Scaler on the input port and writes it to a float output, or 0
 * if the scaler is null or destroyed.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Get/Get CanvasScaler ScaleFactor", "Gets the scale factor from a Canvas Scaler.")]
	internal sealed class CanvasScalerGetScaleFactor : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("scaleFactor", "The resulting scale factor from the Canvas Scaler.")]
		private OutputPort<float> result = new OutputPort<float>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			if (canvasScaler != null)
			{
				result.Value = canvasScaler.scaleFactor;
			}
			else
			{
				result.Value = 0f;
			}
			// Called after the output is written, so the output already holds its value when the
			// action is marked done.
			this.SetAsDone();
		}
	}
}
