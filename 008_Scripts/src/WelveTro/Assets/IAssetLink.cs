namespace WelveTro.Assets
{
    /// <summary>
    /// The IAssetLink interface links to an asset file.
    /// </summary>
    public interface IAssetLink
    {
        /// <summary>
        /// Gets and sets the path of the asset file.
        /// </summary>
        string AssetPath { get; set; }

        /// <summary>
        /// Gets the full name of the asset including the file extension.
        /// </summary>
        string AssetName { get; }

        /// <summary>
        /// Gets the file extension of the asset.
        /// </summary>
        string AssetExtension { get; }

        /// <summary>
        /// Gets the resource path to load the asset.
        /// </summary>
        string ResourcePath { get; }
    }
}
