/*
 * Script action that sets the position of a PointerEventData from a Vector2 input, doing nothing
 * when the event data is null and then marking itself done.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CalmScript;

namespace CalmScript
{
	/// <summary>
	/// Represents the "Set PointerEventData Position" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/EventSystems/PointerEventData/Set/Set PointerEventData Position", "Sets the position on a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-position")]
	internal sealed class PointerEventDataSetPosition : ScriptAction
	{
		[ScriptPortAttribute("pointerEventData", "The Pointer Event Data.")]
		private InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();

		/// <summary>
		/// The attribute exposes this port to the graph as "position"; the field name position_2 is
		/// used only inside this class.
		/// </summary>
		[ScriptPortAttribute("position", "The position value to set for the Pointer Event Data.")]
		private InputPort<Vector2> position_2 = new InputPort<Vector2>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			var _pointerEventData = this.pointerEventData.GetValue();
			if (_pointerEventData != null) _pointerEventData.position = this.position_2.GetValue();
			base.SetAsDone();
		}
	}
}
