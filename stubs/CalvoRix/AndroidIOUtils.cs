// Stand-in for the CalvoRix Android plugin's AndroidIOUtils (StatFs, the public Pictures folder, the gallery):
// storage figures of the volume holding a path on this machine, and a Pictures folder (ANDROID_PICTURES_PATH or ~/Pictures).
using System;
using System.IO;

namespace CalvoRix
{
    public static class AndroidIOUtils
    {
        public static long GetFreeBytes(string path) { return new DriveInfo(path).AvailableFreeSpace; }

        public static long GetTotalBytes(string path) { return new DriveInfo(path).TotalSize; }

        public static string GetPicturesDirectory()
        {
            string path = Environment.GetEnvironmentVariable("ANDROID_PICTURES_PATH");
            return string.IsNullOrEmpty(path) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Pictures") : path;
        }

        /// <summary>Adds the picture file to the gallery: a copy in the Pictures folder.</summary>
        public static void SavePictureToGallery(string path)
        {
            string gallery = GetPicturesDirectory();
            Directory.CreateDirectory(gallery);
            File.Copy(path, Path.Combine(gallery, Path.GetFileName(path)), true);
        }
    }
}
