/*
 * Stores the data input under an id on a MonoBehaviour through PayloadHelper. With no component it
 * logs an error and stores nothing. It marks itself done in both cases.
 */
using UnityEngine;
using MVVM.Actions;
using MVVM.ScriptNodes.Attributes;
using MVVM.ViewModel;
using CalmScript;

namespace MVVM.ScriptNodes
{
	[ScriptNode("Actions/MVVM/ViewModelPayload/MonoBehaviour Set Payload", "An action for setting payload data on a MonoBehaviour. Payload data can be anything and is referenced using an unique ID string.")]
	internal sealed class MonoBehaviourCallSetPayload : ScriptAction
	{
		[ScriptPort("monoBehaviour", "Reference to MonoBehaviour which the payload (data) should be set for.")]
		private InputPort<UnityEngine.MonoBehaviour> monoBehaviour = new InputPort<UnityEngine.MonoBehaviour>();

        [ScriptPort("id", "The unique payload ID.")]
		private InputPort<string> payloadID = new InputPort<string>();

		[ScriptPort("data", "The payload (data) to set.")]
		private InputPort<object> payloadData = new InputPort<object>();

		protected override void OnExecuted()
		{
			UnityEngine.MonoBehaviour monoBehaviour = this.monoBehaviour.GetValue ();
			string id = payloadID.GetValue ();
			object data = payloadData.GetValue();

			// Returns before the store, so the data input is read but unused on this path, and the
			// node still completes.
			if (monoBehaviour == null)
			{
				LogError("monoBehaviour is null.");

				SetAsDone();

				return;
			}

			PayloadHelper.SetPayload (monoBehaviour, id, data);

			SetAsDone();		
		}
	}
}
