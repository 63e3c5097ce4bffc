/*
 * Reports the uiScaleMode of a Canvas Scaler through a CanvasScaler.ScaleMode output port,
 * completing the action in every case.
 */
namespace CalmScript
{
	[ScriptNode("Actions/UI/CanvasScaler/Get/Get CanvasScaler UiScaleMode", "Gets the ui scale mode from a Canvas Scaler.")]
	internal sealed class CanvasScalerGetUiScaleMode : ScriptAction
	{
		[ScriptPort("canvasScaler", "The Canvas Scaler.")]
		private InputPort<global::UnityEngine.UI.CanvasScaler> canvasScaler = new InputPort<global::UnityEngine.UI.CanvasScaler>();

		[ScriptPort("uiScaleMode", "The resulting ui scale mode from the Canvas Scaler.")]
		private OutputPort<global::UnityEngine.UI.CanvasScaler.ScaleMode> result = new OutputPort<global::UnityEngine.UI.CanvasScaler.ScaleMode>();

		protected override void OnExecuted()
		{
			global::UnityEngine.UI.CanvasScaler canvasScaler = this.canvasScaler.GetValue();
			if (canvasScaler != null)
			{
				result.Value = canvasScaler.uiScaleMode;
			}
			else
			{
				// The constant 0 is implicitly an enum value here, so the null case emits the
				// ScaleMode member numbered zero instead of throwing.
				result.Value = 0;
			}
			this.SetAsDone();
		}
	}
}
