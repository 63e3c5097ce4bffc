/*
 * Script action that writes an int from its pointerId port into a PointerEventData's pointerId,
 * leaving a null event data untouched and always finishing the node.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CalmScript;

namespace CalmScript
{
	/// <summary>
	/// Represents the "Set PointerEventData PointerId" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/EventSystems/PointerEventData/Set/Set PointerEventData PointerId", "Sets the pointer id on a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-pointerId")]
	internal sealed class PointerEventDataSetPointerId : ScriptAction
	{
		[ScriptPortAttribute("pointerEventData", "The Pointer Event Data.")]
		private InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();

		[ScriptPortAttribute("pointerId", "The pointer id value to set for the Pointer Event Data.")]
		private InputPort<int> pointerId = new InputPort<int>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			var _pointerEventData = this.pointerEventData.GetValue();
			// The int is read only after the null check passes, and it is copied as given with no
			// range check here.
			if (_pointerEventData != null) _pointerEventData.pointerId = this.pointerId.GetValue();
			base.SetAsDone();
		}
	}
}
