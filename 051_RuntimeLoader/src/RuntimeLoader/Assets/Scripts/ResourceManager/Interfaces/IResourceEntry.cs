namespace ResourceManager
{
	/// <summary>
	/// Basic resource entry data interface. Implementing this enables the resource to be scanned to to the database / editor-ui.
	/// </summary>
	public interface IResourceEntry : System.IEquatable<IResourceEntry>
	{
		/// <summary>
		/// Gets the name of the resource, excluding the file extension.
		/// </summary>
		/// <value>The name.</value>
		string Name { get; }

		/// <summary>
		/// Gets the path of the resource, including the filename and the file extension. May be a relative path if the resource was loaded
		/// from a physical location; in which case it is relative to the project folder.
		/// </summary>
		/// <value>The path.</value>
		string Path { get; }

		/// <summary>
		/// Gets the asset path of the resource, including the filename and the file extension. The asset path is something like Assets/Blah/file.ext
		/// or similar and corresponds to the resource's real path. If the resource is a special asset type that does not bind to a unique asset path
		/// it can be set to null.
		/// </summary>
		/// <value>The path.</value>
		string AssetPath { get; }
	}
}
