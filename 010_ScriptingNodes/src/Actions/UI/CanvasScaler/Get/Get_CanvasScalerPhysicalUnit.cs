/*
 * Reads the physicalUnit enum of the supplied Canvas Scaler into an output port of type
 * CanvasScaler.Unit, then signals completion.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Get/Get CanvasScaler PhysicalUnit", "Gets the physical unit from a Canvas Scaler.")]
	internal sealed class CanvasScalerGetPhysicalUnit : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("physicalUnit", "The resulting physical unit from the Canvas Scaler.")]
		private OutputPort<global::UnityEngine.UI.CanvasScaler.Unit> result = new OutputPort<global::UnityEngine.UI.CanvasScaler.Unit>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			if (canvasScaler != null)
			{
				result.Value = canvasScaler.physicalUnit;
			}
			else
			{
				// The literal 0 converts implicitly to any enum, so a null scaler produces the
				// Unit member numbered zero rather than an error.
				result.Value = 0;
			}
			this.SetAsDone();
		}
	}
}
