/*
 * Sets referenceResolution on the given Canvas Scaler from a Vector2 input port; with no scaler
 * the node writes nothing and simply finishes.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Set/Set CanvasScaler ReferenceResolution", "Sets the reference resolution on a Canvas Scaler.")]
	internal sealed class CanvasScalerSetReferenceResolution : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("referenceResolution", "The reference resolution value to set for the Canvas Scaler.")]
		private InputPort<global::UnityEngine.Vector2> referenceResolution = new InputPort<global::UnityEngine.Vector2>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			if (canvasScaler != null)
			{
				// Vector2 is a struct, so the scaler receives its own copy of both components, for
				// example (1920, 1080).
				canvasScaler.referenceResolution = referenceResolution.GetValue();
			}
			this.SetAsDone();
		}
	}
}
