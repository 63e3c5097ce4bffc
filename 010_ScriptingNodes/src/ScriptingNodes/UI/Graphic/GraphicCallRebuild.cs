/*
 * Script action that calls Rebuild on a Graphic with the CanvasUpdate stage from its update port,
 * skipping the call for a null Graphic and completing either way.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "GraphicRebuild" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Graphic Rebuild", "Rebuilds the graphic geometry and its material on the PreRender cycle.")]
	internal sealed class GraphicCallRebuild : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();
		[ScriptPortAttribute("update", "The update parameter.")]
		private InputPort<CanvasUpdate> update = new InputPort<CanvasUpdate>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			// The stage is read before the null check, so it is fetched even when no rebuild
			// happens.
			CanvasUpdate _update = this.update.GetValue();
			if (_graphic != null) _graphic.Rebuild(_update);
			base.SetAsDone();
		}
	}
}
