using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "Get Graphic DefaultGraphicMaterial" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Get/Get Graphic DefaultGraphicMaterial", "Gets the default graphic material from a Graphic.")]
	internal sealed class GraphicGetDefaultGraphicMaterial : ScriptAction
	{
		[ScriptPortAttribute("defaultGraphicMaterial", "The resulting default graphic material from the Graphic.")]
		private OutputPort<Material> result = new OutputPort<Material>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			this.result.Value = Graphic.defaultGraphicMaterial;
			base.SetAsDone();
		}
	}
}
