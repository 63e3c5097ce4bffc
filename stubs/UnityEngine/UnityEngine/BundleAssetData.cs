// Stand-in only, no Unity counterpart: the data of an asset of a stand-in bundle, read from the file the bundle names
// for it. A .prefab file is JSON of a tree of objects, each {"name", "active", "components": [{"type": full class
// name, "fields": {...}, "enabled": false for a component saved disabled}], "children": [...]}; an .asset file is JSON of a ScriptableObject's fields, "m_Script"
// naming its class; an image file is a texture of its pixels; any other file is a TextAsset of its bytes. Fields are
// filled as JsonUtility fills them; a field holding an object (at any depth), or an array or list of them, takes references: a
// string naming another asset of the bundle, or "/path" naming an object of the prefab's own tree ("/" its root); a
// component field takes that object's component of the field's type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    internal static class BundleAssetData
    {
        internal static Object Read(AssetBundle bundle, string extension, string file)
        {
            switch (extension)
            {
                case ".prefab":
                    using (JsonDocument prefab = JsonDocument.Parse(File.ReadAllText(file)))
                    {
                        var fills = new List<(Component, JsonElement)>();
                        GameObject root = Build(prefab.RootElement, null, fills);
                        foreach (var (component, fields) in fills)
                            JsonUtility.FromJsonOverwrite(fields.GetRawText(), component, (reference, type) => Resolve(reference, type, bundle, root));
                        return root;
                    }
                case ".asset":
                    using (JsonDocument asset = JsonDocument.Parse(File.ReadAllText(file)))
                    {
                        return ScriptableObject.Create(FindType(asset.RootElement.GetProperty("m_Script").GetString()), so =>
                            JsonUtility.FromJsonOverwrite(asset.RootElement.GetRawText(), so, (reference, type) => Resolve(reference, type, bundle, null)));
                    }
                case ".png": case ".jpg": case ".jpeg":
                    return ImageConversion.LoadTexture(file);
                default:
                    return new TextAsset(File.ReadAllBytes(file));
            }
        }

        // The object and its children, in no scene (a prefab's root is an asset), their components added but not awoken.
        static GameObject Build(JsonElement json, Transform parent, List<(Component, JsonElement)> fills)
        {
            string name = json.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject";
            GameObject go = parent == null ? new GameObject(name) { isAsset = true, dontDestroyOnLoad = true } : new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            if (json.TryGetProperty("active", out JsonElement active) && !active.GetBoolean()) go.SetActive(false);
            if (json.TryGetProperty("components", out JsonElement components))
                foreach (JsonElement entry in components.EnumerateArray())
                {
                    Type type = FindType(entry.GetProperty("type").GetString());
                    Component component = go.GetComponents(type).FirstOrDefault(c => c.GetType() == type) ?? go.AddComponent(type);
                    if (entry.TryGetProperty("fields", out JsonElement fields)) fills.Add((component, fields));
                    if (entry.TryGetProperty("enabled", out JsonElement enabled) && !enabled.GetBoolean() && component is Behaviour behaviour) behaviour.enabled = false;
                }
            if (json.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray()) Build(child, go.transform, fills);
            return go;
        }

        static Type FindType(string fullName)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
            return type ?? throw new TypeLoadException("No class " + fullName + " for a bundle asset.");
        }

        static Object Resolve(string reference, Type type, AssetBundle bundle, GameObject root)
        {
            Object asset = reference.StartsWith("/")
                ? (reference == "/" ? root.transform : root.transform.Find(reference.Substring(1)))?.gameObject
                : bundle.LoadAsset(reference, typeof(Component).IsAssignableFrom(type) ? typeof(Object) : type); // a sprite of an image asset too
            if (typeof(Component).IsAssignableFrom(type)) return (asset as GameObject)?.GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }
    }
}
