/*
 * Assigns the scaleFactor port value to the supplied Canvas Scaler and marks the action done; a
 * missing scaler turns the node into a no-op.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Set/Set CanvasScaler ScaleFactor", "Sets the scale factor on a Canvas Scaler.")]
	internal sealed class CanvasScalerSetScaleFactor : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("scaleFactor", "The scale factor value to set for the Canvas Scaler.")]
		private InputPort<float> scaleFactor = new InputPort<float>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			if (canvasScaler != null)
			{
				// The float is forwarded without any range check in this node.
				canvasScaler.scaleFactor = scaleFactor.GetValue();
			}
			this.SetAsDone();
		}
	}
}
