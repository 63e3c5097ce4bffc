/*
 * Resolves a content item's runtime resource dependencies into resource assets: during play it
 * asks ContentResourceDependencyManager for the item's resources, looks up each bundle ID in the
 * content database and returns the distinct assets found. Outside play mode, and for content and
 * extra file dependencies, it returns null.
 */
namespace LibraryContent.ResourceExtension
{
	using System.Collections.Generic;
	using Database;
	using Dependencies;
	using ResourceManager;
	using UnityEngine;

	/// <summary>The <see cref="IContentDependencyEvaluator" /> used to check the app content library
	/// for runtime dependencies.</summary>
	[Dependencies.ContentDependencyEvaluatorAttribute]
	internal sealed class ContentDependencyEvaluator : IContentDependencyEvaluator
	{
		Content[] IContentDependencyEvaluator.GetContentDependencies(Content content)
		{
			return null;
		}

		AssetFile[] IContentDependencyEvaluator.GetExtraAssetFileDependencies(Content content)
		{
			return null;
		}

		ResourceAsset[] IContentDependencyEvaluator.GetResourceDependencies(Content content)
		{
			if(!Application.isPlaying)
				return null;

			var list = new List<ResourceAsset>();

			var database = ContentApplication.ContentDatabase;

			foreach (var resource in ContentResourceDependencyManager.GetAllResourceDependencies(content))
			{
				var bundleID = resource.Bundle.AssetBundleID;
				var resourceAsset = database.GetResourceAssetByID(bundleID);

				if(resourceAsset != null) 
				{
					// Several resources can share one bundle ID, so List.Contains keeps each asset
					// only once.
					if(list.Contains(resourceAsset) == false) {
						list.Add(resourceAsset);
					}
					continue;
				}

				// An unmatched bundle is logged and skipped, so the returned array can be shorter
				// than the dependency list.
				Debug.LogErrorFormat(
					"[ContentDependencyEvaluator] Resource Bundle was not found among resource assets: {0}", bundleID);
			}

			return list.ToArray();
		}
	}
}
