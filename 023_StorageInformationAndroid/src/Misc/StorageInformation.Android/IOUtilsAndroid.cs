/*
 * Serves Android storage queries by forwarding each interface call to static
 * CalvoRix.AndroidIOUtils methods, casting byte counts to ulong.
 */
using UnityEngine;

namespace IOUtils
{
	/// <summary>
	/// Preserve stops Unity's managed code stripping from removing this class.
	/// </summary>
	[UnityEngine.Scripting.Preserve]
	public class IOUtilsAndroid : IStorageInformation
	{
		public ulong GetFreeBytes(string path)
		{
			return (ulong)CalvoRix.AndroidIOUtils.GetFreeBytes (path);
		}

		public ulong GetTotalBytes(string path)
		{
			return (ulong)CalvoRix.AndroidIOUtils.GetTotalBytes (path);
		}

		public string GetPictureMediaDirectory()
		{
			return CalvoRix.AndroidIOUtils.GetPicturesDirectory();
		}

		public void SaveImageToCameraRoll(string path)
		{
			CalvoRix.AndroidIOUtils.SavePictureToGallery (path);
		}
	}
}
