/*
 * Stores the data input under an id on a ViewModelPayload component by calling the component
 * directly. The node marks itself done whether or not a component was given.
 */
using UnityEngine;
using MVVM.Actions;
using MVVM.ScriptNodes.Attributes;
using MVVM.ViewModel;
using CalmScript;

namespace MVVM.ScriptNodes
{
	[ScriptNode("Actions/MVVM/ViewModelPayload/ViewModelPayload Set Payload", "An action for setting payload data on a ViewModelPayload component. Payload data can be anything and is referenced using an unique ID string.")]
	internal sealed class ViewModelPayloadCallSetPayload : ScriptAction
	{
		[ScriptPort("viewModelPayload", "Reference to ViewModelPayload component which the payload (data) should be set for.")]
		private InputPort<MVVM.ViewModel.ViewModelPayload> viewModelPayload = new InputPort<MVVM.ViewModel.ViewModelPayload>();

        [ScriptPort("id", "The unique payload ID.")]
		private InputPort<string> payloadID = new InputPort<string>();

		[ScriptPort("data", "The payload (data) to set.")]
		private InputPort<object> payloadData = new InputPort<object>();

		protected override void OnExecuted()
		{
			MVVM.ViewModel.ViewModelPayload component = viewModelPayload.GetValue ();
			string id = payloadID.GetValue ();
			object data = payloadData.GetValue();

			// A null component skips the store without logging anything, and the node still
			// completes.
			if (component != null)
			{
				component.SetPayload(id, data);
			}

			SetAsDone();		
		}
	}
}
