/*
 * Script action that reads a Graphic and outputs its color, then marks the node done.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "Get Graphic Color" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Get/Get Graphic Color", "Gets the color from a Graphic.")]
	internal sealed class GraphicGetColor : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();
		[ScriptPortAttribute("color", "The resulting color from the Graphic.")]
		private OutputPort<Color> result = new OutputPort<Color>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			// Color is a struct, so the null case outputs default(Color), which is 0,0,0,0
			// (transparent black), rather than null.
			if (_graphic != null) this.result.Value = _graphic.color; else this.result.Value = default(Color);
			base.SetAsDone();
		}
	}
}
