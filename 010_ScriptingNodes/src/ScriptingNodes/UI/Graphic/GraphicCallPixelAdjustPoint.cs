/*
 * Script action that passes a Vector2 point to a Graphic's PixelAdjustPoint and publishes the
 * adjusted point, or a zero vector when no Graphic is given, before completing.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "GraphicPixelAdjustPoint" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Graphic Pixel Adjust Point", "Adjusts the given pixel to be pixel perfect.")]
	internal sealed class GraphicCallPixelAdjustPoint : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();
		[ScriptPortAttribute("point", "The point parameter.")]
		private InputPort<Vector2> point = new InputPort<Vector2>();
		[ScriptPortAttribute("result", "The return value.")]
		private OutputPort<Vector2> result = new OutputPort<Vector2>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			// The point is read before the null check, so it is fetched even when the result will
			// be the zero fallback.
			Vector2 _point = this.point.GetValue();
			if (_graphic != null)
			{
				var _result = _graphic.PixelAdjustPoint(_point);
				this.result.Value = _result;
			}
			else
			{
				this.result.Value = default(Vector2);
			}
			base.SetAsDone();
		}
	}
}
