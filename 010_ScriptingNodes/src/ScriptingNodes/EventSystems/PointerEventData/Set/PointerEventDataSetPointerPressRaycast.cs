/*
 * Script action that copies a RaycastResult from its input port into the pointerPressRaycast field
 * of a PointerEventData, skipping the write when the event data is null and completing the node
 * regardless.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CalmScript;

namespace CalmScript
{
	/// <summary>
	/// Represents the "Set PointerEventData PointerPressRaycast" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/EventSystems/PointerEventData/Set/Set PointerEventData PointerPressRaycast", "Sets the pointer press raycast on a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-pointerPressRaycast")]
	internal sealed class PointerEventDataSetPointerPressRaycast : ScriptAction
	{
		[ScriptPortAttribute("pointerEventData", "The Pointer Event Data.")]
		private InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();

		/// <summary>
		/// RaycastResult is a struct, so the event data receives its own copy, and later changes to
		/// the source value do not reach it.
		/// </summary>
		[ScriptPortAttribute("pointerPressRaycast", "The pointer press raycast value to set for the Pointer Event Data.")]
		private InputPort<RaycastResult> pointerPressRaycast = new InputPort<RaycastResult>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			var _pointerEventData = this.pointerEventData.GetValue();
			if (_pointerEventData != null) _pointerEventData.pointerPressRaycast = this.pointerPressRaycast.GetValue();
			base.SetAsDone();
		}
	}
}
