/*
 * Reads a Canvas Scaler from its input port and publishes its defaultSpriteDPI as a float on the
 * output port, then marks the action done.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Get/Get CanvasScaler DefaultSpriteDPI", "Gets the default sprite dpi from a Canvas Scaler.")]
	internal sealed class CanvasScalerGetDefaultSpriteDPI : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("defaultSpriteDPI", "The resulting default sprite dpi from the Canvas Scaler.")]
		private OutputPort<float> result = new OutputPort<float>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			// Unity's overloaded null check also treats a destroyed scaler as null, and in that
			// case the output is reset to 0.
			if (canvasScaler != null)
			{
				result.Value = canvasScaler.defaultSpriteDPI;
			}
			else
			{
				result.Value = 0f;
			}
			this.SetAsDone();
		}
	}
}
