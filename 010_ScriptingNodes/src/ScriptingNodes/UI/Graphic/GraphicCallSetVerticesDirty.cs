using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "GraphicSetVerticesDirty" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Graphic Set Vertices Dirty", "Mark the vertices in a graphic as dirty.")]
	internal sealed class GraphicCallSetVerticesDirty : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			if (_graphic != null) _graphic.SetVerticesDirty();
			base.SetAsDone();
		}
	}
}
