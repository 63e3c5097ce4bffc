namespace ResourceManager.Cloud
{
	/// <summary>
	/// Enumeration for defining the cloud type. If this is set to none, no cloud is used at all.
	/// If LocalCloud is selected, the application will download from the endpoint URL.
	/// If the given URL does not end to '/', it will automatically be completed.
	/// </summary>
	internal enum CloudType
	{
		None,
		LocalCloud,
		AmazonCloud,
	}
}
