using System.Collections.Generic;
using ResourceManager.Components;
using ResourceManager.Events;

namespace ResourceManager
{
	/// <summary>
	/// The loading state of all resource behaviours: whether any is loading and their overall progress.
	/// While they load, the progress is reported to the resource event subscribers when it changes, and
	/// "all resources loaded" when the last one is done.
	/// </summary>
	public static class ResourceStatus
	{
		#region Variables
		private static readonly List<ResourceBehaviour> loadingBehaviours = new List<ResourceBehaviour>();
		private static float reportedProgress = -1f;
		#endregion

		#region Properties
		/// <summary>
		/// Gets a value indicating whether any resource behaviour is loading resources.
		/// </summary>
		public static bool IsLoading
		{
			get
			{
				return loadingBehaviours.Count > 0;
			}
		}

		/// <summary>
		/// Gets the loading progress of the loading resource behaviours together, from zero to one; one when none is loading.
		/// </summary>
		public static float LoadingProgress
		{
			get
			{
				int count = loadingBehaviours.Count;
				if (count == 0)
				{
					return 1f;
				}

				float sum = 0f;
				for (int i = 0; i < count; i++)
				{
					sum += loadingBehaviours[i].Progress;
				}
				return sum / count;
			}
		}
		#endregion

		#region Methods
		internal static void AddLoadingBehaviour(ResourceBehaviour behaviour)
		{
			if (!loadingBehaviours.Contains(behaviour))
			{
				loadingBehaviours.Add(behaviour);
				ResourceUpdater.CreateIfNotExisting();
			}
		}

		internal static void RemoveLoadingBehaviour(ResourceBehaviour behaviour)
		{
			if (loadingBehaviours.Remove(behaviour) && loadingBehaviours.Count == 0)
			{
				reportedProgress = -1f;
				ResourceEventManager.OnResourcesLoadingProgress(1f);
				ResourceEventManager.OnAllResourcesLoaded();
			}
		}

		/// <summary>
		/// Reports the loading progress if it has changed since it was last reported.
		/// </summary>
		internal static void Update()
		{
			if (loadingBehaviours.Count == 0)
			{
				return;
			}

			float progress = LoadingProgress;
			if (progress != reportedProgress)
			{
				reportedProgress = progress;
				ResourceEventManager.OnResourcesLoadingProgress(progress);
			}
		}
		#endregion
	}
}
