using System;
using UnityEngine;

namespace ResourceManager
{
	/// <summary>
	/// The loading of a resource's asset: it waits for the resource's bundle, then loads the asset from it.
	/// A coroutine can yield it to wait until it is done.
	/// </summary>
	public sealed class ResourceLoadRequest : CustomYieldInstruction
	{
		#region Variables
		private readonly Resource resource;
		private readonly Type assetType;
		private AssetBundleRequest assetRequest;
		private UnityEngine.Object asset;
		private string error;
		private bool isDone;
		private bool isAborted;
		#endregion

		#region Construction
		internal ResourceLoadRequest(Resource resource, Type assetType)
		{
			this.resource = resource;
			this.assetType = assetType;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the resource being loaded.
		/// </summary>
		public Resource Resource
		{
			get
			{
				return resource;
			}
		}

		internal Type AssetType
		{
			get
			{
				return assetType;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the loading has finished, loaded or failed.
		/// </summary>
		public bool IsDone
		{
			get
			{
				Update();
				return isDone;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the loading was aborted.
		/// </summary>
		public bool IsAborted
		{
			get
			{
				return isAborted;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the loading failed.
		/// </summary>
		public bool HasError
		{
			get
			{
				return error != null;
			}
		}

		/// <summary>
		/// Gets the reason the loading failed, or <c>null</c>.
		/// </summary>
		public string Error
		{
			get
			{
				return error;
			}
		}

		/// <summary>
		/// Gets the loaded asset, or <c>null</c> until it is loaded.
		/// </summary>
		public UnityEngine.Object Asset
		{
			get
			{
				return asset;
			}
		}

		/// <summary>
		/// Gets the progress of the loading, from zero to one.
		/// </summary>
		public float Progress
		{
			get
			{
				if (isDone)
				{
					return 1f;
				}
				if (assetRequest != null)
				{
					return 0.9f + 0.1f * assetRequest.progress;
				}
				var bundleRequest = resource.Bundle.LoadRequest;
				return bundleRequest != null ? 0.9f * bundleRequest.Progress : 0f;
			}
		}

		public override bool keepWaiting
		{
			get
			{
				return !IsDone && !isAborted;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Stops waiting for the asset; the request will not complete.
		/// </summary>
		public void Abort()
		{
			if (isDone || isAborted)
			{
				return;
			}
			isAborted = true;
			resource.OnLoadAborted(this);
		}

		/// <summary>
		/// Moves the loading on: once the bundle is loaded, the asset loads from it.
		/// </summary>
		internal void Update()
		{
			if (isDone || isAborted)
			{
				return;
			}

			if (assetRequest == null)
			{
				var bundle = resource.Bundle;
				if (bundle.IsLoading)
				{
					return;
				}
				if (!bundle.IsLoaded)
				{
					resource.OnLoadFailed(this, bundle.Error ?? string.Format("The asset bundle {0} is not loaded.", bundle.AssetBundleID));
					return;
				}
				assetRequest = bundle.AssetBundle.LoadAssetAsync(resource.AssetPath, assetType);
			}

			if (assetRequest.isDone)
			{
				resource.OnAssetLoaded(this, assetRequest.asset);
			}
		}

		internal void Complete(UnityEngine.Object asset)
		{
			this.asset = asset;
			isDone = true;
		}

		internal void SetFailed(string error)
		{
			this.error = error;
			isDone = true;
		}
		#endregion
	}
}
