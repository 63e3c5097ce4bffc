/*
 * Script action that writes a Vector2 into a PointerEventData's pressPosition; the event data is
 * null-checked first, and SetAsDone runs on both paths, so the node completes even with no target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CalmScript;

namespace CalmScript
{
	/// <summary>
	/// Represents the "Set PointerEventData PressPosition" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/EventSystems/PointerEventData/Set/Set PointerEventData PressPosition", "Sets the press position on a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-pressPosition")]
	internal sealed class PointerEventDataSetPressPosition : ScriptAction
	{
		[ScriptPortAttribute("pointerEventData", "The Pointer Event Data.")]
		private InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();

		[ScriptPortAttribute("pressPosition", "The press position value to set for the Pointer Event Data.")]
		private InputPort<Vector2> pressPosition = new InputPort<Vector2>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			var _pointerEventData = this.pointerEventData.GetValue();
			// The vector is assigned unchanged, with no clamping or conversion applied here.
			if (_pointerEventData != null) _pointerEventData.pressPosition = this.pressPosition.GetValue();
			base.SetAsDone();
		}
	}
}
