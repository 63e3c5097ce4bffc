using System;
using UnityEngine;

namespace ResourceManager
{
	/// <summary>
	/// The loading of a resource bundle's asset bundle: the bundle source may first download the file, then loads it
	/// with <see cref="StartLoadingBundle"/>, or reports that it can't with <see cref="SetFailed"/>.
	/// A coroutine can yield it to wait until it is done.
	/// </summary>
	public sealed class ResourceBundleLoadRequest : CustomYieldInstruction
	{
		#region Variables
		private readonly ResourceBundle resourceBundle;
		private AssetBundleCreateRequest createRequest;
		private string error;
		#endregion

		#region Construction
		public ResourceBundleLoadRequest(ResourceBundle resourceBundle) : this(resourceBundle, null)
		{
		}

		public ResourceBundleLoadRequest(ResourceBundle resourceBundle, AssetBundleCreateRequest createRequest)
		{
			if (resourceBundle == null)
			{
				throw new ArgumentNullException("resourceBundle");
			}
			this.resourceBundle = resourceBundle;
			this.createRequest = createRequest;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the progress of downloading the bundle file, from zero to one.
		/// </summary>
		public float DownloadProgress { get; set; }

		/// <summary>
		/// Gets the progress of downloading and loading the bundle, from zero to one.
		/// </summary>
		public float Progress
		{
			get
			{
				if (IsDone)
				{
					return 1f;
				}
				return createRequest != null ? 0.5f + 0.5f * createRequest.progress : 0.5f * DownloadProgress;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the bundle is loaded or failed to load.
		/// </summary>
		public bool IsDone
		{
			get
			{
				return error != null || (createRequest != null && createRequest.isDone);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the bundle failed to load.
		/// </summary>
		public bool HasError
		{
			get
			{
				return error != null || (createRequest != null && createRequest.isDone && createRequest.assetBundle == null);
			}
		}

		/// <summary>
		/// Gets why the bundle failed to load, or <c>null</c>.
		/// </summary>
		public string Error
		{
			get
			{
				if (error == null && HasError)
				{
					return string.Format("The asset bundle file of {0} could not be loaded.", resourceBundle.AssetBundleID);
				}
				return error;
			}
		}

		/// <summary>
		/// Gets the loaded asset bundle, or <c>null</c>.
		/// </summary>
		public AssetBundle AssetBundle
		{
			get
			{
				return error == null && createRequest != null && createRequest.isDone ? createRequest.assetBundle : null;
			}
		}

		public override bool keepWaiting
		{
			get
			{
				return !IsDone;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Marks the loading as failed.
		/// </summary>
		public void SetFailed(string error)
		{
			this.error = error ?? "Failed to load the asset bundle.";
		}

		/// <summary>
		/// Starts loading the asset bundle from the file.
		/// </summary>
		public void StartLoadingBundle(string path, uint crc)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			DownloadProgress = 1f;
			createRequest = AssetBundleLoader.LoadFromFileAsync(path, crc);
		}
		#endregion
	}
}
