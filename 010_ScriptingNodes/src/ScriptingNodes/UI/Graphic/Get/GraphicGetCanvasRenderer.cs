/*
 * Script action that publishes a Graphic's canvasRenderer on its output port and completes; the
 * port is labelled "canvasRenderer" although the field is named result.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "Get Graphic CanvasRenderer" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Get/Get Graphic CanvasRenderer", "Gets the canvas renderer from a Graphic.")]
	internal sealed class GraphicGetCanvasRenderer : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();
		[ScriptPortAttribute("canvasRenderer", "The resulting canvas renderer from the Graphic.")]
		private OutputPort<CanvasRenderer> result = new OutputPort<CanvasRenderer>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			// Both branches set the output, so a null Graphic yields null rather than the renderer
			// from a previous execution.
			if (_graphic != null) this.result.Value = _graphic.canvasRenderer; else this.result.Value = default(CanvasRenderer);
			base.SetAsDone();
		}
	}
}
