using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "GraphicSetAllDirty" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Graphic Set All Dirty", "Mark the Graphic as dirty.")]
	internal sealed class GraphicCallSetAllDirty : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			if (_graphic != null) _graphic.SetAllDirty();
			base.SetAsDone();
		}
	}
}
