/*
 * Pushes the matchWidthOrHeight port value onto the given Canvas Scaler, then marks the action
 * done regardless of whether a scaler was present.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Set/Set CanvasScaler MatchWidthOrHeight", "Sets the match width or height on a Canvas Scaler.")]
	internal sealed class CanvasScalerSetMatchWidthOrHeight : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("matchWidthOrHeight", "The match width or height value to set for the Canvas Scaler.")]
		private InputPort<float> matchWidthOrHeight = new InputPort<float>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			if (canvasScaler != null)
			{
				// Any float, including negatives or values above 1, is forwarded without clamping
				// by this node.
				canvasScaler.matchWidthOrHeight = matchWidthOrHeight.GetValue();
			}
			this.SetAsDone();
		}
	}
}
