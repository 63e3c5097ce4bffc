// Stand-in for Unity's PlayerPrefs: keys kept in a JSON file in the persistent data folder, written on Save.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        /// <summary>
        /// Only this call writes the file. Unity also saves PlayerPrefs by itself when the
        /// application quits, which nothing here does.
        /// </summary>
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }

        /// <summary>Stand-in only: forgets the unsaved values, as a restarted player would.</summary>
        public static void Reload() { values = null; }
    }
}
