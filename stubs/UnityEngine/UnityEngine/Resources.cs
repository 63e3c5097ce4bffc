// Stand-in for Unity's Resources: assets read from the Resources folder (beside the program, or UNITY_RESOURCES_PATH).
// An image (PNG, JPG) loads as a texture of its pixels, a sound file as a second of silence, a .prefab file as the
// prefab's objects (JSON of a tree of objects, as a stand-in bundle's prefab: BundleAssetData), a video file (MP4,
// WEBM) as a VideoClip of the stand-in video file's figures. A ScriptableObject's field holding an object (at any depth)
// takes a string naming another asset's path in the folder, loaded as the field's type.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>A texture from an image, a sound, a TextAsset from any file, a ScriptableObject from a JSON file of its fields; null if there is none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string full = Path.Combine(Root(), path);
            string folder = Path.GetDirectoryName(full);
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault() : null;
            if (file == null) return null;

            Object asset = null;
            string extension = Path.GetExtension(file).ToLowerInvariant();
            if ((extension == ".png" || extension == ".jpg" || extension == ".jpeg") && typeof(T).IsAssignableFrom(typeof(Texture2D)))
                asset = ImageConversion.LoadTexture(file);
            else if ((extension == ".wav" || extension == ".mp3" || extension == ".ogg") && typeof(T).IsAssignableFrom(typeof(AudioClip)))
                asset = AudioClip.Create(Path.GetFileNameWithoutExtension(file), 44100, 1, 44100, false); // a second of silence
            else if (extension == ".prefab" && typeof(T).IsAssignableFrom(typeof(GameObject))) asset = BundleAssetData.Read(null, extension, file);
            else if ((extension == ".mp4" || extension == ".webm") && typeof(T).IsAssignableFrom(typeof(Video.VideoClip)))
                asset = Video.VideoClip.Read(file);
            else if (typeof(T).IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(File.ReadAllBytes(file));
            else if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && typeof(T) != typeof(ScriptableObject))
                asset = ScriptableObject.Create(typeof(T), so => JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so, (reference, type) => Load(reference, type)));
            if (asset != null) asset.name = Path.GetFileNameWithoutExtension(file);
            return asset as T;
        }

        // The Resources folder: UNITY_RESOURCES_PATH, else beside the program.
        static string Root()
        {
            string root = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
            return string.IsNullOrEmpty(root) ? Path.Combine(AppContext.BaseDirectory, "Resources") : root;
        }

        /// <summary>The asset at path as Load&lt;Object&gt; finds it: a TextAsset from a file.</summary>
        public static Object Load(string path)
        {
            return Load<Object>(path);
        }

        /// <summary>The asset at path of the given type, as Load&lt;T&gt; finds it.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            return (Object)typeof(Resources).GetMethod(nameof(Load), 1, new[] { typeof(string) }).MakeGenericMethod(systemTypeInstance).Invoke(null, new object[] { path });
        }

        /// <summary>Loads the asset as Load does, on the next frame.</summary>
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest();
            request.finish = () => request.asset = Load(path, type);
            return request;
        }

        /// <summary>Frees a loaded asset; a later Load reads it anew.</summary>
        public static void UnloadAsset(Object assetToUnload) { }

        /// <summary>The ScriptableObjects of type T in the folder and below: JSON files whose "m_Script" names T's class.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string root = Root();
            string folder = Path.Combine(root, path);
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories).OrderBy(f => f)
                .Where(f => System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(f)) is System.Text.Json.Nodes.JsonObject o && o["m_Script"]?.ToString() == typeof(T).FullName)
                .Select(f => Load<T>(Path.ChangeExtension(Path.GetRelativePath(root, f), null))).ToArray();
        }

        /// <summary>Frees the assets nothing uses: finishes on the next frame, with nothing to free here.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation(null);
        }
    }
}
