/*
 * Script action that calls GetPixelAdjustedRect on a Graphic and outputs the resulting Rect,
 * marking the node done afterwards.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "GraphicGetPixelAdjustedRect" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Graphic Get Pixel Adjusted Rect", "Returns a pixel perfect Rect closest to the Graphic RectTransform.")]
	internal sealed class GraphicCallGetPixelAdjustedRect : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();
		[ScriptPortAttribute("result", "The return value.")]
		private OutputPort<Rect> result = new OutputPort<Rect>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			if (_graphic != null)
			{
				var _result = _graphic.GetPixelAdjustedRect();
				this.result.Value = _result;
			}
			else
			{
				// Rect is a struct, so a null Graphic produces an all-zero rect at position 0,0
				// with size 0 by 0, not null.
				this.result.Value = default(Rect);
			}
			base.SetAsDone();
		}
	}
}
