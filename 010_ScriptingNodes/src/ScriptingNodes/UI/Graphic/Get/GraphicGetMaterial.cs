/*
 * Script action that publishes the material property of a Graphic on its output port, or null when
 * no Graphic is given, and marks the node done.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "Get Graphic Material" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Get/Get Graphic Material", "Gets the material from a Graphic.")]
	internal sealed class GraphicGetMaterial : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();
		[ScriptPortAttribute("material", "The resulting material from the Graphic.")]
		private OutputPort<Material> result = new OutputPort<Material>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			// This is the material property, not materialForRendering, which the Get Graphic
			// MaterialForRendering node reads.
			if (_graphic != null) this.result.Value = _graphic.material; else this.result.Value = default(Material);
			base.SetAsDone();
		}
	}
}
