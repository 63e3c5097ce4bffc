using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "GraphicSetLayoutDirty" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Graphic Set Layout Dirty", "Mark the layout in a graphic as dirty.")]
	internal sealed class GraphicCallSetLayoutDirty : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			if (_graphic != null) _graphic.SetLayoutDirty();
			base.SetAsDone();
		}
	}
}
