// Stand-in for Unity's AssetBundle. A bundle file here is the stand-in's own plain text: one entry a line,
// "scene: <scene path>" or "asset: <asset name>"; blank lines and lines starting with # are skipped.
// An asset loads by its name (or its file name without extension) as a blank placeholder of the kind its extension
// names: an image a Texture2D (and a Sprite of it), .mat a Material, .prefab a GameObject showing a unit cube,
// .wav/.mp3/.ogg a second of silence, .controller an animator controller. Unloading with its objects destroys them.
// An entry "asset: <asset name> = <file>" has its data in that file (its path relative to the bundle's folder), read
// as BundleAssetData says: a prefab's objects, a ScriptableObject, an image, or the bytes of a TextAsset.
using System;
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
            for (int i = 0; i < assetNames.Length; i++)
            {
                int split = assetNames[i].IndexOf(" = ");
                if (split < 0) continue;
                string file = assetNames[i].Substring(split + 3).Trim();
                assetNames[i] = assetNames[i].Substring(0, split).Trim();
                assetFiles[assetNames[i]] = Path.Combine(Path.GetDirectoryName(path), file);
            }
        }

        readonly Dictionary<string, string> assetFiles = new Dictionary<string, string>();

        static string[] Entries(string[] lines, string prefix)
        {
            return lines.Select(l => l.Trim()).Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length).Trim()).ToArray();
        }

        public bool isStreamedSceneAssetBundle { get { return scenePaths.Length > 0; } }
        public string[] GetAllScenePaths() { return (string[])scenePaths.Clone(); }

        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(path);
            destroyed = true;
            if (unloadAllLoadedObjects) foreach (Object asset in assets.Values) Engine.DestroyNow(asset);
            assets.Clear();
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

        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc)
        {
            var request = new AssetBundleCreateRequest();
            request.finish = () => request.assetBundle = LoadFromFile(path, crc);
            return request;
        }

        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        /// <summary>The named asset of the type, the same object each time while the bundle is loaded; null if none.</summary>
        public Object LoadAsset(string name, Type type)
        {
            string lower = name.ToLowerInvariant();
            string entry = assetNames.FirstOrDefault(a => a.ToLowerInvariant() == lower || Path.GetFileNameWithoutExtension(a).ToLowerInvariant() == lower);
            if (entry == null || destroyed) return null;
            string extension = Path.GetExtension(entry).ToLowerInvariant();
            bool image = extension == ".png" || extension == ".jpg" || extension == ".jpeg" || extension == ".tga" || extension == ".psd";
            string key = entry + (image && type == typeof(Sprite) ? ":sprite" : "");
            if (!assets.TryGetValue(key, out Object asset))
            {
                asset = CreateAsset(entry, extension, image && type == typeof(Sprite));
                if (asset == null) return null;
                asset.name = Path.GetFileNameWithoutExtension(entry);
                assets.Add(key, asset);
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        Object CreateAsset(string entry, string extension, bool sprite)
        {
            if (!sprite && assetFiles.TryGetValue(entry, out string dataFile)) return BundleAssetData.Read(this, extension, dataFile);
            switch (extension)
            {
                case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd":
                    var texture = (Texture2D)(sprite ? LoadAsset(entry, typeof(Texture2D)) : new Texture2D(4, 4));
                    return sprite ? Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f)) : texture;
                case ".mat":
                    return new Material(Path.GetFileNameWithoutExtension(entry));
                case ".prefab":
                    var prefab = new GameObject(Path.GetFileNameWithoutExtension(entry)) { isAsset = true, dontDestroyOnLoad = true };
                    prefab.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
                    prefab.AddComponent<MeshRenderer>();
                    return prefab;
                case ".wav": case ".mp3": case ".ogg":
                    return AudioClip.Create(Path.GetFileNameWithoutExtension(entry), 44100, 1, 44100, false);
                case ".controller":
                    return new RuntimeAnimatorController();
                default:
                    return null;
            }
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

        /// <summary>The bundle's assets of the type.</summary>
        public T[] LoadAllAssets<T>() where T : Object { return assetNames.Select(a => LoadAsset(a, typeof(T))).OfType<T>().ToArray(); }

        /// <summary>The bundle's first asset (its main asset, as older bundles had one).</summary>
        public Object mainAsset { get { return assetNames.Length > 0 ? LoadAsset(assetNames[0]) : null; } }
        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest();
            request.finish = () => request.asset = LoadAsset(name, type);
            return request;
        }

        /// <summary>Stand-in only: forgets every loaded bundle, as a restarted player would.</summary>
        internal static void UnloadAllForReset() { loaded.Clear(); }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest() : base(null) { }

        public AssetBundle assetBundle { get; internal set; }
    }
}
