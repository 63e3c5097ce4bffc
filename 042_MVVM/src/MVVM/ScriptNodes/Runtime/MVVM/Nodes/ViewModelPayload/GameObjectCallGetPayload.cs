/*
 * Reads the payload stored under an id on a game object through PayloadHelper and puts it on the
 * result port. The node marks itself done in every case.
 */
using UnityEngine;
using MVVM.Actions;
using MVVM.ScriptNodes.Attributes;
using MVVM.ViewModel;
using CalmScript;

namespace MVVM.ScriptNodes
{
	[ScriptNode("Actions/MVVM/ViewModelPayload/GameObject Get Payload", "An action for retrieving payload data from GameObject. Payload data can be anything and is referenced using an unique string identifier. If no data with the requested ID exists the node will return null.")]
	internal sealed class GameObjectCallGetPayload : ScriptAction
	{
		[ScriptPort("gameObject", "Reference to GameObject to get payload (data) from.")]
		private InputPort<UnityEngine.GameObject> gameObject = new InputPort<UnityEngine.GameObject>();

        [ScriptPort("id", "The unique payload ID.")]
		private InputPort<string> payloadID = new InputPort<string>();

		[ScriptPort("result", "The retrieved payload (data).")]
		private OutputPort<object> payloadData = new OutputPort<object>();

		protected override void OnExecuted ()
		{
			UnityEngine.GameObject gameObject = this.gameObject.GetValue ();
			string id = payloadID.GetValue ();

			// With a null object, the node logs, finishes, and returns without writing the result
			// port, so the port keeps whatever value it held before.
			if (gameObject == null)
			{
				LogError("gameObject is null.");

				SetAsDone();

				return;
			}

			// The id is passed through unchecked, including null or empty values.
			object payload = PayloadHelper.GetPayload (gameObject, id);

			payloadData.Value = payload;

			SetAsDone ();
		}
	}
}
