/*
 * Script action that writes a Vector2 from its scrollDelta port into a PointerEventData's
 * scrollDelta, guarding only against null event data and always calling SetAsDone afterwards.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CalmScript;

namespace CalmScript
{
	/// <summary>
	/// Represents the "Set PointerEventData ScrollDelta" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/EventSystems/PointerEventData/Set/Set PointerEventData ScrollDelta", "Sets the scroll delta on a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-scrollDelta")]
	internal sealed class PointerEventDataSetScrollDelta : ScriptAction
	{
		[ScriptPortAttribute("pointerEventData", "The Pointer Event Data.")]
		private InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();

		[ScriptPortAttribute("scrollDelta", "The scroll delta value to set for the Pointer Event Data.")]
		private InputPort<Vector2> scrollDelta = new InputPort<Vector2>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			var _pointerEventData = this.pointerEventData.GetValue();
			// Any vector the port yields, zero included, replaces the earlier delta on that shared
			// event data object.
			if (_pointerEventData != null) _pointerEventData.scrollDelta = this.scrollDelta.GetValue();
			base.SetAsDone();
		}
	}
}
