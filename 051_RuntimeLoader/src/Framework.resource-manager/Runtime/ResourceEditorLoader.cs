namespace ResourceManager
{
	/// <summary>
	/// The editor's loading of the project's local bundles.
	/// </summary>
	internal static class ResourceEditorLoader
	{
		/// <summary>
		/// Gets the path of the manifest bundle the editor built for the local bundles; a player has none, so <c>null</c>.
		/// </summary>
		internal static string GetEditorLocalManifestBundlePath()
		{
			return null;
		}
	}
}
