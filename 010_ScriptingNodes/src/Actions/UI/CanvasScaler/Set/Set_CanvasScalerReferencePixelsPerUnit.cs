/*
 * Copies the referencePixelsPerUnit float from its port onto the input Canvas Scaler, then always
 * completes, whether or not the assignment happened.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Set/Set CanvasScaler ReferencePixelsPerUnit", "Sets the reference pixels per unit on a Canvas Scaler.")]
	internal sealed class CanvasScalerSetReferencePixelsPerUnit : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("referencePixelsPerUnit", "The reference pixels per unit value to set for the Canvas Scaler.")]
		private InputPort<float> referencePixelsPerUnit = new InputPort<float>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			// Unity's overloaded inequality also rejects scalers whose component has been
			// destroyed, not just null references.
			if (canvasScaler != null)
			{
				canvasScaler.referencePixelsPerUnit = referencePixelsPerUnit.GetValue();
			}
			this.SetAsDone();
		}
	}
}
