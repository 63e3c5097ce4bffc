// Stand-in for the CalmAndroid plugin's AndroidAssets (the APK's asset manager): a path inside the package,
// "jar:file://<package>!/<entry>", names an entry of the package file, read here as the zip archive it is.
using System;
using System.IO;
using System.IO.Compression;

namespace CalmAndroid
{
    public static class AndroidAssets
    {
        public static bool FileExists(string jarPath)
        {
            string package, entry;
            if (!Split(jarPath, out package, out entry) || !File.Exists(package)) return false;
            using (ZipArchive archive = ZipFile.OpenRead(package)) return archive.GetEntry(entry) != null;
        }

        /// <summary>Copies the entry to the file.</summary>
        public static void FileExtract(string jarPath, string outPath)
        {
            string package, entry;
            if (!Split(jarPath, out package, out entry)) throw new ArgumentException("Not a path inside a package: " + jarPath, "jarPath");
            using (ZipArchive archive = ZipFile.OpenRead(package))
            {
                ZipArchiveEntry found = archive.GetEntry(entry);
                if (found == null) throw new FileNotFoundException("No such file in the package.", jarPath);
                found.ExtractToFile(outPath, true);
            }
        }

        /// <summary>Opens the entry for reading; the entry is read whole into memory, buffered or not.</summary>
        public static Stream OpenFileRead(string jarPath, bool buffered = true)
        {
            string package, entry;
            if (!Split(jarPath, out package, out entry)) throw new ArgumentException("Not a path inside a package: " + jarPath, "jarPath");
            using (ZipArchive archive = ZipFile.OpenRead(package))
            {
                ZipArchiveEntry found = archive.GetEntry(entry);
                if (found == null) throw new FileNotFoundException("No such file in the package.", jarPath);
                var memory = new MemoryStream();
                using (Stream stream = found.Open()) stream.CopyTo(memory);
                memory.Position = 0;
                return memory;
            }
        }

        static bool Split(string jarPath, out string package, out string entry)
        {
            package = entry = null;
            if (jarPath == null || !jarPath.StartsWith("jar:file://")) return false;
            int separator = jarPath.IndexOf("!/", StringComparison.Ordinal);
            if (separator < 0) return false;
            package = jarPath.Substring("jar:file://".Length, separator - "jar:file://".Length);
            entry = jarPath.Substring(separator + 2);
            return true;
        }
    }
}
