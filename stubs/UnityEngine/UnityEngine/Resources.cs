// Stand-in for Unity's Resources: assets read from the Resources folder (beside the program, or UNITY_RESOURCES_PATH).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>A TextAsset from any file, a ScriptableObject from a JSON file of its fields; null if there is none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string root = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
            if (string.IsNullOrEmpty(root)) root = Path.Combine(AppContext.BaseDirectory, "Resources");
            string full = Path.Combine(root, path);
            string folder = Path.GetDirectoryName(full);
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault() : null;
            if (file == null) return null;

            Object asset = null;
            if (typeof(T).IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(File.ReadAllBytes(file));
            else if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && typeof(T) != typeof(ScriptableObject))
            {
                var so = (ScriptableObject)Activator.CreateInstance(typeof(T), true);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                Engine.Send(so, "Awake");
                Engine.Send(so, "OnEnable");
                asset = so;
            }
            if (asset != null) asset.name = Path.GetFileNameWithoutExtension(file);
            return asset as T;
        }

        /// <summary>The asset at path as Load&lt;Object&gt; finds it: a TextAsset from a file.</summary>
        public static Object Load(string path)
        {
            return Load<Object>(path);
        }

        /// <summary>Frees a loaded asset; a later Load reads it anew.</summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
