/*
 * Script action that sets the rawPointerPress GameObject on a PointerEventData read from its input
 * port, skipping the assignment for null event data and finishing the node on every run.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CalmScript;

namespace CalmScript
{
	/// <summary>
	/// Represents the "Set PointerEventData RawPointerPress" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/EventSystems/PointerEventData/Set/Set PointerEventData RawPointerPress", "Sets the raw pointer press on a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-rawPointerPress")]
	internal sealed class PointerEventDataSetRawPointerPress : ScriptAction
	{
		[ScriptPortAttribute("pointerEventData", "The Pointer Event Data.")]
		private InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();

		[ScriptPortAttribute("rawPointerPress", "The raw pointer press value to set for the Pointer Event Data.")]
		private InputPort<GameObject> rawPointerPress = new InputPort<GameObject>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			var _pointerEventData = this.pointerEventData.GetValue();
			// This writes rawPointerPress only and leaves pointerPress as it was; the Set
			// PointerEventData PointerPress node handles that field.
			if (_pointerEventData != null) _pointerEventData.rawPointerPress = this.rawPointerPress.GetValue();
			base.SetAsDone();
		}
	}
}
