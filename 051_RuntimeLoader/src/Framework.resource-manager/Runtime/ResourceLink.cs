/*
 * Describes a resource by name, asset path and bundle without loading it; tags, meta-data and
 * asset types are set after construction and stay null until then.
 */
using System;
using System.Collections.Generic;

namespace ResourceManager
{
	/// <summary>
	/// An entry naming a resource in a bundle, with its tags, meta-data and types, without the resource itself.
	/// </summary>
	public sealed class ResourceLink : IResourceEntry
	{
		private readonly string name;
		private readonly string extension;
		private readonly string assetPath;
		private readonly string bundleID;
		private readonly bool isCloudResource;

		public ResourceLink(string name, string extension, string assetPath, string bundleID, bool isCloudResource)
		{
			this.name = name;
			this.extension = extension;
			this.assetPath = assetPath;
			this.bundleID = bundleID;
			this.isCloudResource = isCloudResource;
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public string Path
		{
			get
			{
				return assetPath;
			}
		}

		public string AssetPath
		{
			get
			{
				return assetPath;
			}
		}

		public string[] Tags { get; set; }

		public Dictionary<string, string> MetaData { get; set; }

		public Type[] AssetTypes { get; set; }

		/// <summary>
		/// Links are equal by asset path alone, ignoring case, the same match
		/// ResourceBundle.GetOrCreateResource uses, so name, bundle and tags don't count.
		/// </summary>
		public bool Equals(IResourceEntry other)
		{
			return other != null && string.Equals(assetPath, other.AssetPath, StringComparison.OrdinalIgnoreCase);
		}
	}
}
