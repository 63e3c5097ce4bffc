/*
 * Script action that outputs a Graphic's materialForRendering, writing null when the Graphic input
 * is null, and then completes.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "Get Graphic MaterialForRendering" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Get/Get Graphic MaterialForRendering", "Gets the material for rendering from a Graphic.")]
	internal sealed class GraphicGetMaterialForRendering : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();
		[ScriptPortAttribute("materialForRendering", "The resulting material for rendering from the Graphic.")]
		private OutputPort<Material> result = new OutputPort<Material>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			// This reads materialForRendering, a separate property from material, which the Get
			// Graphic Material node returns instead.
			if (_graphic != null) this.result.Value = _graphic.materialForRendering; else this.result.Value = default(Material);
			base.SetAsDone();
		}
	}
}
