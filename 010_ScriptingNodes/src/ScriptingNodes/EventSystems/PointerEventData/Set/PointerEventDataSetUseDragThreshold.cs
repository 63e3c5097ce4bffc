/*
 * Script action that sets the useDragThreshold flag on a PointerEventData supplied through its
 * input port; a null event data means no write, and the node is marked done either way.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CalmScript;

namespace CalmScript
{
	/// <summary>
	/// Represents the "Set PointerEventData UseDragThreshold" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/EventSystems/PointerEventData/Set/Set PointerEventData UseDragThreshold", "Sets the use drag threshold on a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-useDragThreshold")]
	internal sealed class PointerEventDataSetUseDragThreshold : ScriptAction
	{
		[ScriptPortAttribute("pointerEventData", "The Pointer Event Data.")]
		private InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();

		[ScriptPortAttribute("useDragThreshold", "The use drag threshold value to set for the Pointer Event Data.")]
		private InputPort<bool> useDragThreshold = new InputPort<bool>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			var _pointerEventData = this.pointerEventData.GetValue();
			// The bool is read after the null check, so with no event data this port's value is
			// never fetched.
			if (_pointerEventData != null) _pointerEventData.useDragThreshold = this.useDragThreshold.GetValue();
			base.SetAsDone();
		}
	}
}
