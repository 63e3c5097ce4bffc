/*
 * Script action that outputs the defaultMaterial of the Graphic given on its input port, writing
 * null when there is no Graphic, and then completes.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "Get Graphic DefaultMaterial" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Get/Get Graphic DefaultMaterial", "Gets the default material from a Graphic.")]
	internal sealed class GraphicGetDefaultMaterial : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();
		[ScriptPortAttribute("defaultMaterial", "The resulting default material from the Graphic.")]
		private OutputPort<Material> result = new OutputPort<Material>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			// This reads the instance property defaultMaterial, unlike the node that reads the
			// static Graphic.defaultGraphicMaterial and takes no input.
			if (_graphic != null) this.result.Value = _graphic.defaultMaterial; else this.result.Value = default(Material);
			base.SetAsDone();
		}
	}
}
