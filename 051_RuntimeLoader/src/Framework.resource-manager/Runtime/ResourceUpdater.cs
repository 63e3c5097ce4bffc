using System.Collections;
using ResourceManager.Network;
using UnityEngine;

namespace ResourceManager
{
	/// <summary>
	/// The hidden object that runs the resource manager's coroutines, moves the web requests on every frame,
	/// reports the loading progress, and stops the web requests when the application quits.
	/// </summary>
	[AddComponentMenu("")]
	internal sealed class ResourceUpdater : MonoBehaviour
	{
		private const string UpdaterName = "_ResourceUpdater_";

		private static ResourceUpdater instance;

		internal static void CreateIfNotExisting()
		{
			if (instance != null)
			{
				return;
			}

			var updaterObject = new GameObject(UpdaterName);
			updaterObject.hideFlags = HideFlags.HideAndDontSave;
			DontDestroyOnLoad(updaterObject);
			instance = updaterObject.AddComponent<ResourceUpdater>();
		}

		internal static Coroutine RunCoroutine(IEnumerator routine)
		{
			CreateIfNotExisting();
			return instance.StartCoroutine(routine);
		}

		private void Update()
		{
			WebRequest.UpdateRequests();
			ResourceStatus.Update();
		}

		private void OnApplicationQuit()
		{
			WebRequest.StopRequests();
		}
	}
}
