using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "Set Graphic Color" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Set/Set Graphic Color", "Sets the color on a Graphic.")]
	internal sealed class GraphicSetColor : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();
		[ScriptPortAttribute("color", "The color value to set for the Graphic.")]
		private InputPort<Color> color = new InputPort<Color>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			if (_graphic != null) _graphic.color = this.color.GetValue();
			base.SetAsDone();
		}
	}
}
