/*
 * Script action that assigns a GameObject to the pointerPress field of an incoming
 * PointerEventData; when the event data is null it does nothing but still calls SetAsDone, so the
 * node completes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CalmScript;

namespace CalmScript
{
	/// <summary>
	/// Represents the "Set PointerEventData PointerPress" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/EventSystems/PointerEventData/Set/Set PointerEventData PointerPress", "Sets the pointer press on a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-pointerPress")]
	internal sealed class PointerEventDataSetPointerPress : ScriptAction
	{
		[ScriptPortAttribute("pointerEventData", "The Pointer Event Data.")]
		private InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();

		[ScriptPortAttribute("pointerPress", "The pointer press value to set for the Pointer Event Data.")]
		private InputPort<GameObject> pointerPress = new InputPort<GameObject>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			var _pointerEventData = this.pointerEventData.GetValue();
			// Only the event data is null-checked; whatever the pointerPress port yields, null
			// included, is assigned as is.
			if (_pointerEventData != null) _pointerEventData.pointerPress = this.pointerPress.GetValue();
			base.SetAsDone();
		}
	}
}
