namespace ResourceManager
{
	/// <summary>
	/// Reference to a resource bundle by name.
	/// </summary>
	public interface IResourceBundleReference
	{
		string Name { get; }
	}
}
