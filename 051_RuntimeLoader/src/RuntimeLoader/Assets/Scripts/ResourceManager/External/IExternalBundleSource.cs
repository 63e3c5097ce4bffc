namespace ResourceManager
{
	/// <summary>
	/// Interface for external bundle sources. Anything that can be converted into a <see cref="Resource"/>,
	/// in full or partially, can be a valid source.
	/// </summary>
	public interface IExternalBundleSource
	{
		/// <summary>
		/// Gets the order by which sources are asked for the asset bundles.
		/// </summary>
		/// <value>The order.</value>
		int Order { get; }

		/// <summary>
		/// Gets the asset bundle dependencies.
		/// </summary>
		/// <returns>The asset bundle dependencies.</returns>
		/// <param name="resourceBundleID">Resource bundle ID.</param>
		string[] GetAssetBundleDependencies(string resourceBundleID);

		/// <summary>
		/// Loads the asset bundle.
		/// </summary>
		/// <returns>The asset bundle.</returns>
		/// <param name="resourceBundle">Resource bundle.</param>
		/// <param name="resourceBundleID">Resource bundle ID.</param>
		ResourceBundleLoadRequest LoadAssetBundle(ResourceBundle resourceBundle, string resourceBundleID, uint crc);
	}
}
