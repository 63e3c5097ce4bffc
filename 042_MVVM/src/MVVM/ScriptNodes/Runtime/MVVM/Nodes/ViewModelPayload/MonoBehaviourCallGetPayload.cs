/*
 * Reads the payload stored under an id on a MonoBehaviour through PayloadHelper and places it on
 * the result port. The node marks itself done on both the success and error paths.
 */
using UnityEngine;
using MVVM.Actions;
using MVVM.ScriptNodes.Attributes;
using MVVM.ViewModel;
using CalmScript;

namespace MVVM.ScriptNodes
{
	[ScriptNode("Actions/MVVM/ViewModelPayload/MonoBehaviour Get Payload", "An action for retrieving payload data from MonoBehaviour. Payload data can be anything and is referenced using an unique string identifier. If no data with the requested ID exists the node will return null.")]
	internal sealed class MonoBehaviourCallGetPayload : ScriptAction
	{
		[ScriptPort("monoBehaviour", "Reference to GameObject to get payload (data) from.")]
		private InputPort<UnityEngine.MonoBehaviour> monoBehaviour = new InputPort<UnityEngine.MonoBehaviour>();

        [ScriptPort("id", "The unique payload ID.")]
		private InputPort<string> payloadID = new InputPort<string>();

		[ScriptPort("result", "The retrieved payload (data).")]
		private OutputPort<object> payloadData = new OutputPort<object>();

		protected override void OnExecuted ()
		{
			UnityEngine.MonoBehaviour monoBehaviour = this.monoBehaviour.GetValue ();
			string id = payloadID.GetValue ();

			// With a null component, the node logs and finishes without writing the result port,
			// so any earlier value on that port stays in place.
			if (monoBehaviour == null)
			{
				LogError("monoBehaviour is null.");

				SetAsDone();

				return;
			}

			// Uses the PayloadHelper overload taking a MonoBehaviour, and the id is forwarded
			// unchecked.
			object payload = PayloadHelper.GetPayload (monoBehaviour, id);

			payloadData.Value = payload;

			SetAsDone ();
		}
	}
}
