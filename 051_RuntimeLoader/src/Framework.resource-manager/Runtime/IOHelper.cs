using System.IO;

namespace ResourceManager
{
	internal static class IOHelper
	{
		/// <summary>
		/// Creates the folder that the file goes in, if it doesn't exist.
		/// </summary>
		internal static void CreateParentDirectory(string filePath)
		{
			string directoryPath = Path.GetDirectoryName(filePath);
			if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
			{
				Directory.CreateDirectory(directoryPath);
			}
		}
	}
}
