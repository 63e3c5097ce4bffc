/*
 * Outputs the matchWidthOrHeight blend value of the given Canvas Scaler as a float and completes
 * the action.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Get/Get CanvasScaler MatchWidthOrHeight", "Gets the match width or height from a Canvas Scaler.")]
	internal sealed class CanvasScalerGetMatchWidthOrHeight : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("matchWidthOrHeight", "The resulting match width or height from the Canvas Scaler.")]
		private OutputPort<float> result = new OutputPort<float>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			if (canvasScaler != null)
			{
				result.Value = canvasScaler.matchWidthOrHeight;
			}
			else
			{
				// A missing scaler yields 0, which is also a valid stored value, so this output
				// alone cannot show whether a scaler was present.
				result.Value = 0f;
			}
			this.SetAsDone();
		}
	}
}
