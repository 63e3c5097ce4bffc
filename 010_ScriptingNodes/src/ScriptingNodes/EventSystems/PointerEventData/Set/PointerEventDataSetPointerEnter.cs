/*
 * Script action that stores a GameObject in the pointerEnter field of a PointerEventData taken
 * from its input port, skipping the write when the event data is null and marking the node done in
 * both cases.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CalmScript;

namespace CalmScript
{
	/// <summary>
	/// Represents the "Set PointerEventData PointerEnter" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/EventSystems/PointerEventData/Set/Set PointerEventData PointerEnter", "Sets the pointer enter on a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-pointerEnter")]
	internal sealed class PointerEventDataSetPointerEnter : ScriptAction
	{
		[ScriptPortAttribute("pointerEventData", "The Pointer Event Data.")]
		private InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();

		[ScriptPortAttribute("pointerEnter", "The pointer enter value to set for the Pointer Event Data.")]
		private InputPort<GameObject> pointerEnter = new InputPort<GameObject>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			var _pointerEventData = this.pointerEventData.GetValue();
			// PointerEventData is a reference type, so this changes the object every other holder
			// of it sees; the value port is read only when the target exists.
			if (_pointerEventData != null) _pointerEventData.pointerEnter = this.pointerEnter.GetValue();
			base.SetAsDone();
		}
	}
}
