using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "GraphicSetNativeSize" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Graphic Set Native Size", "Adjusts the graphic size to make it pixel-perfect.")]
	internal sealed class GraphicCallSetNativeSize : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			if (_graphic != null) _graphic.SetNativeSize();
			base.SetAsDone();
		}
	}
}
