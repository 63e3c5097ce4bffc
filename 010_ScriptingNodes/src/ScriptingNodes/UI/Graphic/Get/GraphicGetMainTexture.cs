/*
 * Script action that outputs the mainTexture of a Graphic read from its input port and then
 * completes.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "Get Graphic MainTexture" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Get/Get Graphic MainTexture", "Gets the main texture from a Graphic.")]
	internal sealed class GraphicGetMainTexture : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();
		[ScriptPortAttribute("mainTexture", "The resulting main texture from the Graphic.")]
		private OutputPort<Texture> result = new OutputPort<Texture>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			// The else branch writes null, so the output never keeps a texture from a previous run
			// when the Graphic input is null.
			if (_graphic != null) this.result.Value = _graphic.mainTexture; else this.result.Value = default(Texture);
			base.SetAsDone();
		}
	}
}
