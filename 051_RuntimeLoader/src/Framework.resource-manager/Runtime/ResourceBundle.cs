using System;
using System.Collections.Generic;
using ResourceManager.Internal;
using UnityEngine;

namespace ResourceManager
{
	/// <summary>
	/// An asset bundle of the resource database and the resources it holds.
	///
	/// The bundle is loaded, after the bundles it depends on, while resources or dependent bundles
	/// reference it, and unloaded with its assets when the last reference is released.
	/// </summary>
	public sealed class ResourceBundle : IResourceBundleReference
	{
		#region Variables
		private static readonly ResourceBundle[] NoBundles = new ResourceBundle[0];

		private readonly string assetBundleID;
		private readonly List<Resource> resources = new List<Resource>();
		private readonly ReferenceList<IResourceBundleReference> references = new ReferenceList<IResourceBundleReference>();
		private ResourceBundle[] dependencies = NoBundles;
		private ResourceBundleLoadRequest loadRequest;
		private AssetBundle assetBundle;
		private string error;
		#endregion

		#region Construction
		internal ResourceBundle(string bundleID)
		{
			if (bundleID == null)
			{
				throw new ArgumentNullException("bundleID");
			}
			assetBundleID = bundleID;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the asset bundle identifier.
		/// </summary>
		public string AssetBundleID
		{
			get
			{
				return assetBundleID;
			}
		}

		string IResourceBundleReference.Name
		{
			get
			{
				return assetBundleID;
			}
		}

		/// <summary>
		/// Gets the loaded asset bundle, or <c>null</c> if it isn't loaded.
		/// </summary>
		public AssetBundle AssetBundle
		{
			get
			{
				Update();
				return assetBundle;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the bundle, or a bundle it depends on, is being loaded.
		/// </summary>
		public bool IsLoading
		{
			get
			{
				Update();
				return loadRequest != null;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the bundle is loaded.
		/// </summary>
		public bool IsLoaded
		{
			get
			{
				Update();
				return assetBundle != null;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the bundle is no longer referenced and will be unloaded when it has finished loading.
		/// </summary>
		public bool IsUnloading
		{
			get
			{
				return IsLoading && references.Count == 0;
			}
		}

		/// <summary>
		/// Gets the current load request, or <c>null</c> if the bundle isn't loading.
		/// </summary>
		internal ResourceBundleLoadRequest LoadRequest
		{
			get
			{
				return loadRequest;
			}
		}

		/// <summary>
		/// Gets why the last loading failed, or <c>null</c>.
		/// </summary>
		internal string Error
		{
			get
			{
				return error;
			}
		}
		#endregion

		#region Resources
		/// <summary>
		/// Gets the resource with the asset path in this bundle, or creates and registers it.
		/// Tags of an existing resource that it doesn't have yet are added to it.
		/// </summary>
		public Resource GetOrCreateResource(string assetPath, string[] tags, Dictionary<string, string> metaData, Type[] types, out bool created)
		{
			if (assetPath == null)
			{
				throw new ArgumentNullException("assetPath");
			}

			for (int i = 0; i < resources.Count; i++)
			{
				var resource = resources[i];
				if (string.Equals(resource.AssetPath, assetPath, StringComparison.OrdinalIgnoreCase))
				{
					created = false;
					if (resource.AddTags(tags))
					{
						ResourceDatabase.RegisterResourceTags(resource);
					}
					return resource;
				}
			}

			var newResource = new Resource(this, assetPath, tags, metaData, types);
			resources.Add(newResource);
			ResourceDatabase.RegisterResource(newResource);
			created = true;
			return newResource;
		}

		/// <summary>
		/// Removes the resource from this bundle and from the database.
		/// </summary>
		public void RemoveResource(Resource resource)
		{
			if (resource == null)
			{
				throw new ArgumentNullException("resource");
			}
			if (resources.Remove(resource))
			{
				ResourceDatabase.UnregisterResource(resource);
			}
		}
		#endregion

		#region Loading
		internal void AddReference(IResourceBundleReference reference)
		{
			references.Add(reference);
		}

		internal void ReleaseReference(IResourceBundleReference reference)
		{
			if (references.Remove(reference) && !IsLoading)
			{
				Unload();
			}
		}

		/// <summary>
		/// Starts loading the bundle, and the bundles it depends on, unless it is loaded or loading.
		/// </summary>
		internal void Load()
		{
			if (IsLoading || IsLoaded)
			{
				return;
			}

			error = null;
			string[] dependencyIDs;
			loadRequest = ResourceLoader.LoadBundle(this, out dependencyIDs);

			if (dependencyIDs != null && dependencyIDs.Length > 0)
			{
				dependencies = new ResourceBundle[dependencyIDs.Length];
				for (int i = 0; i < dependencyIDs.Length; i++)
				{
					var dependency = ResourceDatabase.GetOrCreateBundle(dependencyIDs[i]);
					dependency.AddReference(this);
					dependency.Load();
					dependencies[i] = dependency;
				}
			}
		}

		/// <summary>
		/// Finishes the loading once the bundle and the bundles it depends on are done.
		/// </summary>
		private void Update()
		{
			if (loadRequest == null || !loadRequest.IsDone)
			{
				return;
			}
			for (int i = 0; i < dependencies.Length; i++)
			{
				if (dependencies[i].IsLoading)
				{
					return;
				}
			}

			var request = loadRequest;
			loadRequest = null;
			if (request.HasError)
			{
				error = request.Error;
				Debug.LogErrorFormat("Unable to load the resource bundle {0}: {1}", assetBundleID, error);
			}
			else
			{
				assetBundle = request.AssetBundle;
			}

			if (references.Count == 0 || assetBundle == null)
			{
				Unload();
			}
		}

		private void Unload()
		{
			if (assetBundle != null)
			{
				assetBundle.Unload(true);
				assetBundle = null;
			}

			var oldDependencies = dependencies;
			dependencies = NoBundles;
			for (int i = 0; i < oldDependencies.Length; i++)
			{
				oldDependencies[i].ReleaseReference(this);
			}
		}
		#endregion

		public override string ToString()
		{
			return assetBundleID;
		}
	}
}
