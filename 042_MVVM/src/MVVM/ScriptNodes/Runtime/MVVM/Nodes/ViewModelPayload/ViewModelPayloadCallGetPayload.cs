/*
 * Reads a payload by id directly from a ViewModelPayload component into the result port and then
 * marks itself done. Unlike the GameObject and MonoBehaviour getters, it clears the result when
 * the component is missing.
 */
using UnityEngine;
using MVVM.Actions;
using MVVM.ScriptNodes.Attributes;
using MVVM.ViewModel;
using CalmScript;

namespace MVVM.ScriptNodes
{
	[ScriptNode("Actions/MVVM/ViewModelPayload/ViewModelPayload Get Payload", "An action for retrieving payload data from ViewModelPayload component. Payload data can be anything and is referenced using an unique string identifier. If no data with the requested ID exists the node will return null.")]
	internal sealed class ViewModelPayloadCallGetPayload : ScriptAction
	{
		[ScriptPort("viewModelPayload", "Reference to ViewModelPayload component to get payload (data) from.")]
		private InputPort<MVVM.ViewModel.ViewModelPayload> viewModelPayload = new InputPort<MVVM.ViewModel.ViewModelPayload>();

		[ScriptPort("id", "The unique payload ID.")]
		private InputPort<string> payloadID = new InputPort<string>();

		[ScriptPort("result", "The retrieved payload (data).")]
		private OutputPort<object> payloadData = new OutputPort<object>();

		protected override void OnExecuted ()
		{
			MVVM.ViewModel.ViewModelPayload component = viewModelPayload.GetValue ();
			string id = payloadID.GetValue ();

			// Asks the component itself rather than PayloadHelper, and the id is forwarded
			// unchecked.
			if (component != null) 
			{
				object payload = component.GetPayload (id);

				payloadData.Value = payload;
			} 
			else 
			{
				// Logs the error and also writes null to the result, so a missing component never
				// leaves an earlier payload on the port.
				LogError("Can't get payload because viewModelPayload is null.");

				payloadData.Value = null;
			}

			SetAsDone ();
		}
	}
}
