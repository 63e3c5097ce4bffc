/*
 * Script action that reads a Graphic from its input port, publishes its canvas on the output port
 * and marks the node done.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "Get Graphic Canvas" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Get/Get Graphic Canvas", "Gets the canvas from a Graphic.")]
	internal sealed class GraphicGetCanvas : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();
		[ScriptPortAttribute("canvas", "The resulting canvas from the Graphic.")]
		private OutputPort<Canvas> result = new OutputPort<Canvas>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			// Writing null on the else branch overwrites the output, so a canvas from an earlier
			// run cannot linger on it.
			if (_graphic != null) this.result.Value = _graphic.canvas; else this.result.Value = default(Canvas);
			base.SetAsDone();
		}
	}
}
