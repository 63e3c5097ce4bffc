using System.Collections.Generic;
using AppSystem;
using GaldeVio;
using ResourceManager;

namespace LearningLibrary
{
	/// <summary>
	/// Content loading screen progress.
	/// Keeps the downloads of the content being loaded (the asset files of the content states and the resource
	/// bundles its scenes load) and tells the loading screen how far they are on the exercise loading channel.
	/// </summary>
	public class ContentLoadingScreenProgress
	{
		private static readonly string ExerciseLoadingChannel = "Application.ExerciseLoadingChannel";

		private static ContentLoadingScreenProgress instance;

		// Download progress of each state downloading its files.
		private readonly Dictionary<IAppState, float> contentDownloads = new Dictionary<IAppState, float>();

		// Resource bundles loaded for the content.
		private readonly List<ResourceBundleLoadRequest> resourceDownloads = new List<ResourceBundleLoadRequest>();

		// Content downloads finished since loading started.
		private int finishedContentDownloads;

		private readonly ComChannel loadingChannel;
		private readonly ComUser loadingUser;


		private ContentLoadingScreenProgress()
		{
			this.loadingUser = Communicator.FindUserByName("ContentLoadingScreenProgress");
			if (this.loadingUser == null)
			{
				this.loadingUser = Communicator.RegisterUser("ContentLoadingScreenProgress", null);
			}
			this.loadingChannel = Communicator.FindOrCreateChannel(ExerciseLoadingChannel);
		}


		/// <summary>
		/// Gets the loading screen progress.
		/// </summary>
		public static ContentLoadingScreenProgress Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ContentLoadingScreenProgress();
				}
				return instance;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the content's files are loaded.
		/// </summary>
		public bool ScenesFinishedLoading { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the content loads resources once its scenes are loaded.
		/// </summary>
		public bool ExpectingResourceLoading { get; set; }


		/// <summary>
		/// Adds the download of a state's files.
		/// </summary>
		public void AddContentSceneDownload(IAppState state, float progress)
		{
			if (this.contentDownloads.Count == 0 && this.resourceDownloads.Count == 0)
			{
				// A new loading starts: a storybook's loading is never finished here, so it must not count in the next one.
				this.finishedContentDownloads = 0;
			}
			this.contentDownloads[state] = progress;
			ReportProgress();
		}

		/// <summary>
		/// Updates the progress of a state's download.
		/// </summary>
		public void UpdateDownload(IAppState state, float progress)
		{
			if (this.contentDownloads.ContainsKey(state))
			{
				this.contentDownloads[state] = progress;
				ReportProgress();
			}
		}

		/// <summary>
		/// Removes a state's download once it is done.
		/// </summary>
		public void RemoveDownload(IAppState state)
		{
			if (this.contentDownloads.Remove(state))
			{
				this.finishedContentDownloads++;
				ReportProgress();
			}
		}

		/// <summary>
		/// Adds the loading of a resource bundle.
		/// </summary>
		public void AddResourceBundleDownload(ResourceBundleLoadRequest request)
		{
			this.resourceDownloads.Add(request);
			ReportProgress();
		}

		/// <summary>
		/// The content has finished loading: the loading screen can go.
		/// </summary>
		public void FinishLoading()
		{
			this.contentDownloads.Clear();
			this.resourceDownloads.Clear();
			this.finishedContentDownloads = 0;

			this.loadingChannel.Broadcast(this.loadingUser, "LoadingFinished");
		}


		/// <summary>
		/// Sends the number of finished downloads and their progress to the loading screen.
		/// </summary>
		private void ReportProgress()
		{
			int total = this.finishedContentDownloads + this.contentDownloads.Count + this.resourceDownloads.Count;
			int finished = this.finishedContentDownloads;
			float progress = this.finishedContentDownloads;

			foreach (float downloadProgress in this.contentDownloads.Values)
			{
				progress += downloadProgress;
			}

			foreach (ResourceBundleLoadRequest request in this.resourceDownloads)
			{
				progress += request.IsDone ? 1f : request.Progress;
				finished += request.IsDone ? 1 : 0;
			}

			this.loadingChannel.Broadcast(this.loadingUser, "LoadingCount", finished, total);
			this.loadingChannel.Broadcast(this.loadingUser, "LoadingProgress", total > 0 ? progress / total : 1f);
		}
	}
}
