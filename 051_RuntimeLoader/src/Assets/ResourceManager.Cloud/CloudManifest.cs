using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Utils;

namespace ResourceManager.Cloud
{
	/// <summary>
	/// Represents a manifest for a platform.
	/// </summary>
	[Serializable]
	internal sealed class CloudManifest : ISerializationCallbacks
	{
		[SerializedProperty(DontSerializeWhenNull = true)]
		private Bundle[] bundles = null;
		[NonSerialized]
		private Dictionary<string, Bundle> bundleMap = null;

		public int BundleCount
		{
			get
			{
				if(bundles == null)
					return 0;

				return bundles.Length;
			}
		}
		public Bundle[] Bundles
		{
			get
			{
				return bundles;
			}
			set
			{
				bundles = value;

				UpdateBundleMap();
			}
		}

		public CloudManifest(Bundle[] bundles)
		{
			this.bundles = bundles;

			bundleMap = new Dictionary<string, Bundle>(bundles != null ? bundles.Length : 0);

			UpdateBundleMap();
		}

		void ISerializationCallbacks.OnBeforeSerialize()
		{}
		void ISerializationCallbacks.OnAfterDeserialize()
		{
			UpdateBundleMap();
		}

		private void UpdateBundleMap()
		{
			int bundleCount = (bundles != null ? bundles.Length : 0);

			if(bundleMap == null)
				bundleMap = new Dictionary<string, Bundle>();
			else
				bundleMap.Clear();

			for(int i = 0; i < bundleCount; ++i)
			{
				Bundle bundle = bundles[i];

				bundleMap.Add(bundle.BundleID, bundle);
			}
		}

		/// <summary>
		/// Gets a bundle from the manifest using its index.
		/// </summary>
		/// <param name="index">The index of the bundle to get.</param>
		/// <exception cref="ArgumentOutOfRangeException">index isn't within 0 and the number of bundles.</exception>
		public Bundle GetBundle(int index)
		{
			if(bundles == null || index < 0 || index >= bundles.Length)
				throw new ArgumentOutOfRangeException("index");

			return bundles[index];
		}
		/// <summary>
		/// Gets a bundle from the manifest, if it exists. Otherwise null will be returned.
		/// </summary>
		/// <param name="bundleID">The bundle ID of the bundle to get.</param>
		/// <exception cref="ArgumentNullException">bundleID is null.</exception>
		public Bundle GetBundle(string bundleID)
		{
			if(bundleID == null)
				throw new ArgumentNullException("bundleID");

			Bundle bundle;

			if(bundleMap.TryGetValue(bundleID, out bundle))
				return bundle;

			return null;
		}
		/// <summary>
		/// Adds a bundle to the manifest. If a bundle with bundle.BundleID already exists,
		/// the bundle with bundle.BundleID's CRC, resources and dependencies will be overridden.
		/// </summary>
		/// <param name="bundle">The bundle to add.</param>
		/// <exception cref="ArgumentNullException">bundle is null.</exception>
		public void AddBundle(Bundle bundle)
		{
			if(bundle == null)
				throw new ArgumentNullException("bundle");

			Bundle existingBundle = GetBundle(bundle.BundleID);

			if(existingBundle != null)
			{
				// We don't have to actually 'add' the bundle, we really just want to update the CRC.
				existingBundle.CRC = bundle.CRC;
				existingBundle.Resources = bundle.Resources;
				existingBundle.DependencyBundleIDs = bundle.DependencyBundleIDs;

				return;
			}

			ArrayHelper.AddToArray(ref bundles, bundle);
			ArrayHelper.SafeSortArray(bundles, (x, y) => x.BundleID.CompareTo(y.BundleID));

			// The manifest hasn't been invalidated, just add the entry to the dictionary.
			bundleMap.Add(bundle.BundleID, bundle);
		}
		/// <summary>
		/// Removes a bundle from the manifest, if it is present. If the bundle doesn't exist, this method does nothing.
		/// </summary>
		/// <param name="bundleID">The bundleID of the bunlde to remove.</param>
		/// <returns>True if the bundle was removed.</returns>
		/// <exception cref="ArgumentNullException">bundleID is null.</exception>
		public bool RemoveBundle(string bundleID)
		{
			if(bundleID == null)
				throw new ArgumentNullException("bundleID");

			Bundle bundle = GetBundle(bundleID);

			if(bundle != null)
			{
				bool removed = ArrayHelper.RemoveFromArray(ref bundles, bundle);

				if(removed)
					bundleMap.Remove(bundleID);

				return removed;
			}

			return false;
		}
		/// <summary>
		/// Gets if a bundle with the given bundleID exists in the manifest.
		/// </summary>
		public bool BundleExists(string bundleID)
		{
			return bundleMap.ContainsKey(bundleID);
		}
		/// <summary>
		/// Creates a copy of the manifest.
		/// </summary>
		public CloudManifest CreateCopy()
		{
			return Json.Deserialize<CloudManifest>(Json.Serialize(this, true));
		}

		/// <summary>
		/// Represents the manifest info for a single bundle.
		/// </summary>
		[Serializable]
		public class Bundle
		{
			private readonly string bundleID;
			private uint crc;
			[SerializedProperty(DontSerializeWhenNull = true)]
			private BundleResource[] resources;
			[SerializedProperty(DontSerializeWhenNull = true)]
			private string[] dependencyBundleIDs;

			/// <summary>
			/// Gets the ID of the bundle.
			/// </summary>
			public string BundleID
			{
				get
				{
					return bundleID;
				}
			}
			/// <summary>
			/// Gets or sets the CRC of the bundle.
			/// </summary>
			public uint CRC
			{
				get
				{
					return crc;
				}
				set
				{
					crc = value;
				}
			}
			/// <summary>
			/// Gets the resources of the bundle.
			/// </summary>
			public BundleResource[] Resources
			{
				get
				{
					return resources;
				}
				set
				{
					resources = value;
				}
			}
			/// <summary>
			/// Gets or sets the bundle IDs of the other bundles this bundle depends on.
			/// </summary>
			public string[] DependencyBundleIDs
			{
				get
				{
					return dependencyBundleIDs;
				}
				set
				{
					dependencyBundleIDs = value;
				}
			}

			/// <summary>
			/// This constructor is needed for deserialization, but is unused otherwise.
			/// </summary>
			private Bundle()
			{ }
			/// <summary>
			/// Creates a new instance of the Bundle class.
			/// </summary>
			/// <param name="crc">The CRC of the bundle.</param>
			/// <param name="resources">The resources in the bundle.</param>
			/// <param name="dependencyBundleIDs">The other bundle IDs this bundle depends on.</param>
			/// <exception cref="ArgumentNullException">bundleID or resources are null.</exception>
			public Bundle(string bundleID, uint crc, BundleResource[] resources, string[] dependencyBundleIDs)
			{
				if(bundleID == null)
					throw new ArgumentNullException("bundleID");

				if(resources == null)
					throw new ArgumentNullException("resources");

				this.bundleID = bundleID;
				this.crc = crc;
				this.resources = resources;
				this.dependencyBundleIDs = dependencyBundleIDs;
			}

			public override string ToString()
			{
				return bundleID;
			}
		}
		/// <summary>
		/// Represents a resource in a bundle.
		/// </summary>
		[Serializable]
		public struct BundleResource
		{
			private string assetPath;
			private string groupPath;
			private string[] tags;
			[SerializedProperty(DontSerializeWhenNull = true)]
			private Dictionary<string, string> metaData;
			private string assetTypes;

			/// <summary>
			/// Gets the asset path of the resource.
			/// </summary>
			public string AssetPath
			{
				get
				{
					return assetPath;
				}
			}
			/// <summary>
			/// Gets the group path of the resource.
			/// </summary>
			public string GroupPath
			{
				get
				{
					return groupPath;
				}
			}
			/// <summary>
			/// Gets the list of tags assigned to this resource.
			/// </summary>
			public string[] Tags
			{
				get
				{
					return tags;
				}
			}
			/// <summary>
			/// Gets the meta data dictionary assigned to this resource.
			/// </summary>
			public Dictionary<string, string> MetaData
			{
				get
				{
					return metaData;
				}
			}
			public Type[] AssetTypes
			{
				get
				{
					return TypeHelper.FindTypes(assetTypes);
				}
			}

			public BundleResource(string assetPath, string groupPath, string[] tags, Dictionary<string, string> metaData, string assetTypes)
			{
				this.assetPath = assetPath;
				this.groupPath = groupPath;
				this.tags = tags;
				this.metaData = metaData;
				this.assetTypes = assetTypes;
			}

			/// <summary>
			/// Creates a resource link for this bundle resource using the given bundleID. Group information will be lost.
			/// </summary>
			/// <param name="bundleID">The bundle that contains this resource.</param>
			public ResourceLink CreateResourceLink(string bundleID)
			{
				string assetName = Path.GetFileNameWithoutExtension(assetPath);
				string assetExtension = Path.GetExtension(assetPath);

				return new ResourceLink(assetName, assetExtension, assetPath, bundleID, true)
				{
					Tags = tags,
					MetaData = metaData,
					AssetTypes = TypeHelper.FindTypes(assetTypes),
				};
			}

			public override string ToString()
			{
				return assetPath;
			}
		}
	}
}
