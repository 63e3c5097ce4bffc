/*
 * Exposes the referenceResolution of a Canvas Scaler as a Vector2 output; the action always
 * finishes after writing either the real resolution or a zero vector.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Get/Get CanvasScaler ReferenceResolution", "Gets the reference resolution from a Canvas Scaler.")]
	internal sealed class CanvasScalerGetReferenceResolution : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("referenceResolution", "The resulting reference resolution from the Canvas Scaler.")]
		private OutputPort<global::UnityEngine.Vector2> result = new OutputPort<global::UnityEngine.Vector2>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			if (canvasScaler != null)
			{
				result.Value = canvasScaler.referenceResolution;
			}
			else
			{
				// Vector2.zero is (0, 0), the vector counterpart of the 0f fallback used by the
				// float getters.
				result.Value = global::UnityEngine.Vector2.zero;
			}
			this.SetAsDone();
		}
	}
}
