/*
 * Script node that gathers each game object's transform in input order and passes them, with the
 * optional camera, to ScreenDistribution.DistributeEvenlyOnScreen, then completes.
 */
using CalmScript;
using UnityEngine;
using Utils.Unity.ScreenDistribution;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/ScreenDistribution/Distribute Transforms Evenly", "Distributes the given transforms' positions evenly on the camera's screen." + "Does not take the object's widths into account.")]
	internal sealed class DistributeTransformsEvenlyScriptAction : ScriptAction
	{
		[ScriptPort("objects", "The objects to distribute.")]
		private InputPort<GameObject[]> objects = new InputPort<GameObject[]>();
		[AllowNull]
		[ScriptPort("camera", "The optional camera's screen to use. If no camera is given, Camera.main will be used first and Camera.current second.")]
		private InputPort<Camera> camera = new InputPort<Camera>();

		protected override void OnExecuted()
		{
			GameObject[] objects = this.objects.GetValue();
			// The transform array is sized to match the object array and filled by index, so every
			// object is included and the array passed on keeps the input order.
			Transform[] objectTransforms = new Transform[objects.Length];

			for (int i = 0; i < objectTransforms.Length; i++)
			{
				objectTransforms[i] = objects[i].transform;
			}

			ScreenDistribution.DistributeEvenlyOnScreen(objectTransforms, this.camera.GetValue());
			base.SetAsDone();
		}
	}
}
