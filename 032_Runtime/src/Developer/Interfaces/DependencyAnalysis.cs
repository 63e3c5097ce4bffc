using Utils;
using UnityEngine;

using LibraryContent.Database;


namespace LibraryContent.Dependencies {
	/// <summary>
	/// Defines an interface to an object that can analyze and determine dependencies between content assets.
	/// </summary>
	public interface IContentDependencyEvaluator {

		/// <summary>
		/// Gets the content dependencies.
		/// </summary>
		/// <param name="content">The content.</param>
		Content[] GetContentDependencies(Content content);
		
		/// <summary>
		/// Gets the resource dependencies.
		/// </summary>
		/// <param name="content">The content.</param>
		ResourceAsset[] GetResourceDependencies(Content content);
		
		/// <summary>
		/// Gets the additional asset file dependencies.
		/// </summary>
		/// <param name="content">The content.</param>
		AssetFile[] GetExtraAssetFileDependencies(Content content);

	}
}
