/*
 * Script node that collects one collider per game object and passes them, with the optional
 * camera, to ScreenDistribution.DistributeEvenlyOnScreen, so the spacing can use collider bounds.
 * Objects with no collider are logged and left out of the array that is passed on.
 */
using System.Collections.Generic;
using CalmScript;
using UnityEngine;
using Utils.Unity.ScreenDistribution;

namespace Utils.ScriptingNodes
{
	[ScriptNode("Actions/Utils/ScreenDistribution/Distribute Colliders Evenly", "Distributes the given colliders' positions evenly on the camera's screen." + "Takes the object's widths into account with help from the colliders' bounds.")]
	internal sealed class DistributeCollidersEvenlyScriptAction : ScriptAction
	{
		[ScriptPort("objects", "The objects to distribute.")]
		private InputPort<GameObject[]> objects = new InputPort<GameObject[]>();
		[AllowNull]
		[ScriptPort("camera", "The optional camera's screen to use. If no camera is given, Camera.main will be used first and Camera.current second.")]
		private InputPort<Camera> camera = new InputPort<Camera>();

		protected override void OnExecuted()
		{
			GameObject[] objects = this.objects.GetValue();
			var objectColliders = new List<Collider>();

			// A collider on the object itself is preferred. Only when it has none is
			// GetComponentInChildren used, so at most one collider is added per object.
			for (int i = 0; i < objects.Length; i++)
			{
				Collider objectCollider = objects[i].GetComponent<Collider>();

				if (objectCollider != null)
				{
					objectColliders.Add(objectCollider);
				}
				else
				{
					objectCollider = objects[i].GetComponentInChildren<Collider>();

					if (objectCollider != null)
					{
						objectColliders.Add(objectCollider);
					}
					else
					{
						// A skipped object makes the array shorter: for example, three objects
						// where one lacks a collider distribute only two.
						this.LogError(string.Format("Can't distribute objects evenly on screen properly with help from colliders, object {0} has no collider.", objects[i].name));
					}
				}
			}

			ScreenDistribution.DistributeEvenlyOnScreen(objectColliders.ToArray(), this.camera.GetValue());
			base.SetAsDone();
		}
	}
}
