/*
 * Script action that outputs the depth int of a Graphic and marks itself done.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "Get Graphic Depth" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Get/Get Graphic Depth", "Gets the depth from a Graphic.")]
	internal sealed class GraphicGetDepth : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();
		[ScriptPortAttribute("depth", "The resulting depth from the Graphic.")]
		private OutputPort<int> result = new OutputPort<int>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			// With a null Graphic the output is 0 from default(int), so downstream nodes see 0
			// both for a missing Graphic and for any Graphic whose depth is 0.
			if (_graphic != null) this.result.Value = _graphic.depth; else this.result.Value = default(int);
			base.SetAsDone();
		}
	}
}
