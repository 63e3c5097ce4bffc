/*
 * Script action that outputs the RectTransform of a Graphic read from its input port, or null if
 * the Graphic is null, and marks the node done.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "Get Graphic RectTransform" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Get/Get Graphic RectTransform", "Gets the rect transform from a Graphic.")]
	internal sealed class GraphicGetRectTransform : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();
		[ScriptPortAttribute("rectTransform", "The resulting rect transform from the Graphic.")]
		private OutputPort<RectTransform> result = new OutputPort<RectTransform>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			// Both branches assign the output, so a stale RectTransform from an earlier execution
			// is never left on it.
			if (_graphic != null) this.result.Value = _graphic.rectTransform; else this.result.Value = default(RectTransform);
			base.SetAsDone();
		}
	}
}
