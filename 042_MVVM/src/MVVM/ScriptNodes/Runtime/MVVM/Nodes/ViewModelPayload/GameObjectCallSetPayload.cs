/*
 * Stores the data input under an id on a game object through PayloadHelper. When no object is
 * given it logs an error instead. Either way it marks itself done.
 */
using UnityEngine;
using MVVM.Actions;
using MVVM.ScriptNodes.Attributes;
using MVVM.ViewModel;
using CalmScript;

namespace MVVM.ScriptNodes
{
	[ScriptNode("Actions/MVVM/ViewModelPayload/GameObject Set Payload", "An action for setting payload data on a GameObject. Payload data can be anything and is referenced using an unique ID string.")]
	internal sealed class GameObjectCallSetPayload : ScriptAction
	{
		[ScriptPort("gameObject", "Reference to GameObject which the payload (data) should be set for.")]
		private InputPort<UnityEngine.GameObject> gameObject = new InputPort<UnityEngine.GameObject>();

        [ScriptPort("id", "The unique payload ID.")]
		private InputPort<string> payloadID = new InputPort<string>();

		[ScriptPort("data", "The payload (data) to set.")]
		private InputPort<object> payloadData = new InputPort<object>();

		protected override void OnExecuted()
		{
			UnityEngine.GameObject gameObject = this.gameObject.GetValue ();
			string id = payloadID.GetValue ();
			object data = payloadData.GetValue();

			// Returns before PayloadHelper is called, so nothing is stored, but the node still
			// completes like the normal path.
			if (gameObject == null)
			{
				LogError("gameObject is null.");

				SetAsDone();

				return;
			}

			PayloadHelper.SetPayload (gameObject, id, data);

			SetAsDone();		
		}
	}
}
