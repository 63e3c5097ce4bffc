/*
 * Publishes the referencePixelsPerUnit of the input Canvas Scaler as a float, falling back to 0
 * when the port yields null.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Get/Get CanvasScaler ReferencePixelsPerUnit", "Gets the reference pixels per unit from a Canvas Scaler.")]
	internal sealed class CanvasScalerGetReferencePixelsPerUnit : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("referencePixelsPerUnit", "The resulting reference pixels per unit from the Canvas Scaler.")]
		private OutputPort<float> result = new OutputPort<float>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			// Checked before the property read so a null or destroyed scaler never reaches the
			// getter; SetAsDone still runs afterwards.
			if (canvasScaler != null)
			{
				result.Value = canvasScaler.referencePixelsPerUnit;
			}
			else
			{
				result.Value = 0f;
			}
			this.SetAsDone();
		}
	}
}
