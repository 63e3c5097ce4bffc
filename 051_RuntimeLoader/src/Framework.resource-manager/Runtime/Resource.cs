using System;
using System.Collections.Generic;
using ResourceManager.Internal;
using UnityEngine;

namespace ResourceManager
{
	/// <summary>
	/// A cataloged asset: its path, its types, tags and meta-data, and the bundle that holds it.
	///
	/// The asset is loaded from its bundle on request, and it stays loaded, with its bundle, until
	/// the last of its references is released.
	/// </summary>
	public sealed class Resource : IResourceEntry, IResourceBundleReference, IComparable<Resource>
	{
		#region Variables
		private readonly ResourceBundle bundle;
		private readonly string assetPath;
		private readonly string name;
		private readonly string fileName;
		private readonly string extension;
		private string[] tags;
		private Dictionary<string, string> metaData;
		private Type[] types;
		private readonly ReferenceList<IResourceReference> references = new ReferenceList<IResourceReference>();
		/// <summary>
		/// Requests still waiting on the bundle. While any remain, Unload keeps the bundle
		/// reference so they can finish.
		/// </summary>
		private readonly List<ResourceLoadRequest> loadRequests = new List<ResourceLoadRequest>();
		private UnityEngine.Object mainAsset;
		/// <summary>
		/// True while this resource holds its one reference on the bundle. It keeps
		/// bundle.AddReference and bundle.ReleaseReference paired, one each, however many loads are
		/// started.
		/// </summary>
		private bool holdsBundle;
		/// <summary>
		/// Starts at negative infinity so that a resource never selected reports an infinite
		/// TimeSinceLastSelection (Time.time minus negative infinity).
		/// </summary>
		private float lastSelectionTime = float.NegativeInfinity;
		#endregion

		#region Construction
		internal Resource(ResourceBundle bundle, string assetPath, string[] tags, Dictionary<string, string> metaData, Type[] types)
		{
			this.bundle = bundle;
			this.assetPath = assetPath;
			// Null tags or types become empty arrays, so the loops in HasTag, AddTags and
			// MatchType need no null check. metaData may stay null and is checked wherever it is
			// read.
			this.tags = tags ?? new string[0];
			this.metaData = metaData;
			this.types = types ?? new Type[0];
			// For "Assets/Art/Oak.png" this gives Name "Oak", FileName "Oak.png" and Extension
			// ".png".
			name = System.IO.Path.GetFileNameWithoutExtension(assetPath);
			fileName = System.IO.Path.GetFileName(assetPath);
			extension = System.IO.Path.GetExtension(assetPath);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the resource name: its file name without the extension.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// Gets the file name, with the extension.
		/// </summary>
		public string FileName
		{
			get
			{
				return fileName;
			}
		}

		/// <summary>
		/// Gets the file extension, with its dot.
		/// </summary>
		public string Extension
		{
			get
			{
				return extension;
			}
		}

		/// <summary>
		/// Gets the full path of the asset in the project; it identifies the resource in the database.
		/// </summary>
		public string Path
		{
			get
			{
				return assetPath;
			}
		}

		/// <summary>
		/// Gets the full path of the asset in the project.
		/// </summary>
		public string AssetPath
		{
			get
			{
				return assetPath;
			}
		}

		/// <summary>
		/// Gets the tags.
		/// </summary>
		public string[] Tags
		{
			get
			{
				return tags;
			}
		}

		/// <summary>
		/// Gets the bundle that holds the asset.
		/// </summary>
		public ResourceBundle Bundle
		{
			get
			{
				return bundle;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the asset is loaded.
		/// </summary>
		public bool IsLoaded
		{
			get
			{
				// Unity's equality treats a destroyed object as null, so this turns false if the
				// loaded asset is destroyed, even without Unload.
				return mainAsset != null;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the asset is being loaded.
		/// </summary>
		public bool IsLoading
		{
			get
			{
				// This getter also advances every pending request. It walks a copy so that a
				// request leaving loadRequests during its Update does not break the enumeration;
				// OnAssetLoaded, OnLoadFailed and OnLoadAborted all remove it.
				foreach (var loadRequest in loadRequests.ToArray())
				{
					loadRequest.Update();
				}
				return loadRequests.Count > 0;
			}
		}

		/// <summary>
		/// Gets the loaded asset, or <c>null</c> if it is not loaded.
		/// </summary>
		public UnityEngine.Object MainAsset
		{
			get
			{
				return mainAsset;
			}
		}

		/// <summary>
		/// Gets the number of references held on the resource.
		/// </summary>
		public int ReferenceCount
		{
			get
			{
				return references.Count;
			}
		}

		/// <summary>
		/// Gets the seconds of game time since the resource was last chosen at random.
		/// </summary>
		public float TimeSinceLastSelection
		{
			get
			{
				// At Time.time 12.5, after a selection at 10, this gives 2.5.
				return Time.time - lastSelectionTime;
			}
		}
		#endregion

		#region Queries
		/// <summary>
		/// Gets a value indicating whether the asset is of the type, or of a type derived from it.
		/// </summary>
		public bool MatchType(Type type)
		{
			for (int i = 0; i < types.Length; i++)
			{
				if (TypeHelper.IsTypeMatch(types[i], type))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Gets a value indicating whether the resource has the tag; tags are not case sensitive.
		/// </summary>
		public bool HasTag(string tag)
		{
			for (int i = 0; i < tags.Length; i++)
			{
				// A null tag matches only a null entry.
				if (string.Equals(tags[i], tag, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Gets a value indicating whether the resource is in the group: the group's folders are folders of the asset's path.
		/// </summary>
		public bool IsInGroup(string group)
		{
			if (string.IsNullOrEmpty(group))
			{
				return false;
			}

			// Slashes on both sides make the group match whole folder names at any depth. For
			// "Assets/Art/Trees/Oak.png" the folder is "/Assets/Art/Trees/", so group "Art",
			// "art/trees" or "\Trees\" matches, but "Tree" does not.
			string folder = "/" + System.IO.Path.GetDirectoryName(assetPath).Replace('\\', '/') + "/";
			return folder.IndexOf("/" + group.Replace('\\', '/').Trim('/') + "/", StringComparison.OrdinalIgnoreCase) >= 0;
		}

		/// <summary>
		/// Gets a value indicating whether the resource has the meta-data property.
		/// </summary>
		public bool HasMetaData(string propertyName)
		{
			return metaData != null && propertyName != null && metaData.ContainsKey(propertyName);
		}

		/// <summary>
		/// Gets the value of the meta-data property, or <c>null</c> if the resource doesn't have it.
		/// </summary>
		public string GetMetaData(string propertyName)
		{
			string value;
			if (metaData != null && propertyName != null && metaData.TryGetValue(propertyName, out value))
			{
				return value;
			}
			return null;
		}
		#endregion

		#region References
		/// <summary>
		/// Adds a reference to the resource, which keeps the asset loaded once it is.
		/// </summary>
		public void AddReference(IResourceReference reference)
		{
			if (reference == null)
			{
				throw new ArgumentNullException("reference");
			}
			references.Add(reference);
		}

		/// <summary>
		/// Releases a reference; when the last reference is released the asset is unloaded, and with it
		/// the bundle if no other resource needs it.
		/// </summary>
		public void ReleaseReference(IResourceReference reference)
		{
			if (reference == null)
			{
				throw new ArgumentNullException("reference");
			}
			if (references.Remove(reference))
			{
				Unload();
			}
		}

		private void Unload()
		{
			mainAsset = null;
			// The bundle is kept while a load is still pending so that request can finish. The
			// request's later OnAssetLoaded, OnLoadFailed or OnLoadAborted calls Unload again when
			// no reference remains and nothing was loaded.
			if (loadRequests.Count == 0 && holdsBundle)
			{
				holdsBundle = false;
				bundle.ReleaseReference(this);
			}
		}
		#endregion

		#region Loading
		/// <summary>
		/// Loads the asset as the type from its bundle.
		/// </summary>
		/// <param name="type">The type of the asset.</param>
		/// <param name="assumePreloaded">if set to <c>true</c> and the bundle is loaded already, the asset is loaded at once.</param>
		/// <returns>The load request, done when the asset is loaded or failed to load.</returns>
		public ResourceLoadRequest LoadAsync(Type type, bool assumePreloaded)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}

			var loadRequest = new ResourceLoadRequest(this, type);
			// An asset already loaded and of a fitting type completes the request at once. The
			// request never joins loadRequests and the bundle is not touched.
			if (mainAsset != null && type.IsInstanceOfType(mainAsset))
			{
				loadRequest.Complete(mainAsset);
				return loadRequest;
			}

			// There is one bundle reference per resource, however many loads run, and Unload
			// releases it.
			if (!holdsBundle)
			{
				holdsBundle = true;
				bundle.AddReference(this);
			}
			bundle.Load();

			// With the bundle in memory, the asset loads synchronously and the request is complete
			// before this returns. It is never added to loadRequests, so the Remove in
			// OnAssetLoaded does nothing.
			if (assumePreloaded && bundle.IsLoaded)
			{
				OnAssetLoaded(loadRequest, bundle.AssetBundle.LoadAsset(assetPath, type));
				return loadRequest;
			}

			loadRequests.Add(loadRequest);
			return loadRequest;
		}

		/// <summary>
		/// Loads the asset as the type from its bundle.
		/// </summary>
		public ResourceLoadRequest LoadAsync<T>(bool assumePreloaded) where T : UnityEngine.Object
		{
			return LoadAsync(typeof(T), assumePreloaded);
		}

		internal void OnAssetLoaded(ResourceLoadRequest loadRequest, UnityEngine.Object asset)
		{
			loadRequests.Remove(loadRequest);
			// A null asset means the path or type was not found in the bundle. The request fails
			// and mainAsset keeps its previous value.
			if (asset == null)
			{
				loadRequest.SetFailed(string.Format("The asset {0} ({1}) was not found in the asset bundle {2}.", assetPath, loadRequest.AssetType.Name, bundle.AssetBundleID));
			}
			else
			{
				mainAsset = asset;
				loadRequest.Complete(asset);
			}
			// With no holder and nothing loaded, the bundle is released. A loaded asset with no
			// reference stays loaded, and so does its bundle.
			if (references.Count == 0 && mainAsset == null)
			{
				Unload();
			}
		}

		internal void OnLoadFailed(ResourceLoadRequest loadRequest, string error)
		{
			loadRequests.Remove(loadRequest);
			loadRequest.SetFailed(error);
			if (references.Count == 0 && mainAsset == null)
			{
				Unload();
			}
		}

		internal void OnLoadAborted(ResourceLoadRequest loadRequest)
		{
			loadRequests.Remove(loadRequest);
			if (references.Count == 0 && mainAsset == null)
			{
				Unload();
			}
		}
		#endregion

		#region Selection
		internal void OnRandomSelected()
		{
			lastSelectionTime = Time.time;
		}

		/// <summary>
		/// Adds the tags that the resource doesn't have yet.
		/// </summary>
		/// <returns><c>true</c> if any tag was added; otherwise, <c>false</c>.</returns>
		internal bool AddTags(string[] newTags)
		{
			if (newTags == null)
			{
				return false;
			}

			var tagList = new List<string>(tags);
			foreach (string tag in newTags)
			{
				if (!HasTag(tag))
				{
					tagList.Add(tag);
				}
			}
			// True only if the list grew, that is, if at least one tag was not present before.
			bool added = tagList.Count > tags.Length;
			tags = tagList.ToArray();
			return added;
		}
		#endregion

		#region Interfaces
		/// <summary>
		/// Orders resources by their reference count, the least referenced first.
		/// </summary>
		public int CompareTo(Resource other)
		{
			// A null other sorts first. Equal counts give 0 even for different paths, so this
			// order says nothing about identity; Equals compares paths.
			return other == null ? 1 : ReferenceCount.CompareTo(other.ReferenceCount);
		}

		public bool Equals(IResourceEntry other)
		{
			// Paths compare without case, so "Assets/A.png" equals "assets/a.png".
			return other != null && string.Equals(assetPath, other.AssetPath, StringComparison.OrdinalIgnoreCase);
		}

		public override string ToString()
		{
			return assetPath;
		}
		#endregion
	}
}
