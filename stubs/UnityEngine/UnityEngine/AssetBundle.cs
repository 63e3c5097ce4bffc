// Stand-in for Unity's AssetBundle. A bundle file here is the stand-in's own plain text: one entry a line,
// "scene: <scene path>" or "asset: <asset name>"; blank lines and lines starting with # are skipped.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>();

        readonly string path;
        readonly string[] scenePaths;
        readonly string[] assetNames;

        AssetBundle(string path, string[] lines)
        {
            this.path = path;
            name = Path.GetFileName(path);
            scenePaths = Entries(lines, "scene:");
            assetNames = Entries(lines, "asset:");
        }

        static string[] Entries(string[] lines, string prefix)
        {
            return lines.Select(l => l.Trim()).Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length).Trim()).ToArray();
        }

        public bool isStreamedSceneAssetBundle { get { return scenePaths.Length > 0; } }
        public string[] GetAllScenePaths() { return (string[])scenePaths.Clone(); }
        public string[] GetAllAssetNames() { return (string[])assetNames.Clone(); }
        public bool Contains(string assetName) { return assetNames.Contains(assetName.ToLowerInvariant()) || assetNames.Contains(assetName); }

        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(path);
            destroyed = true;
        }

        public static AssetBundle LoadFromFile(string path) { return LoadFromFile(path, 0); }

        public static AssetBundle LoadFromFile(string path, uint crc)
        {
            string full = Path.GetFullPath(path);
            if (loaded.ContainsKey(full))
            {
                Debug.LogErrorFormat("The AssetBundle '{0}' can't be loaded because another AssetBundle with the same files is already loaded.", path);
                return null;
            }
            if (!File.Exists(full))
            {
                Debug.LogErrorFormat("Unable to open archive file: {0}", path);
                return null;
            }
            var bundle = new AssetBundle(full, File.ReadAllLines(full));
            loaded[full] = bundle;
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return LoadFromFileAsync(path, 0); }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc)
        {
            var request = new AssetBundleCreateRequest();
            request.load = () => request.assetBundle = LoadFromFile(path, crc);
            return request;
        }

        /// <summary>Stand-in only: forgets every loaded bundle, as a restarted player would.</summary>
        internal static void UnloadAllForReset() { loaded.Clear(); }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal System.Action load;

        internal AssetBundleCreateRequest() : base(null) { }

        public AssetBundle assetBundle { get; internal set; }

        internal override void Finish() { load?.Invoke(); }
    }
}
