/*
 * Script action that assigns the Material from its input port to a Graphic's material property,
 * doing nothing when the Graphic is null and then marking the node done.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "Set Graphic Material" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Set/Set Graphic Material", "Sets the material on a Graphic.")]
	internal sealed class GraphicSetMaterial : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();
		[ScriptPortAttribute("material", "The material value to set for the Graphic.")]
		private InputPort<Material> material = new InputPort<Material>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			// The material port is read only after the Graphic passes the null check.
			if (_graphic != null) _graphic.material = this.material.GetValue();
			base.SetAsDone();
		}
	}
}
