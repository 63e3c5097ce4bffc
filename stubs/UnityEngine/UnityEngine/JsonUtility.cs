// Stand-in for Unity's JsonUtility: JSON read into an object's public and [SerializeField] fields (an object that
// receives serialization callbacks is told once it is filled).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            FromJsonOverwrite(json, objectToOverwrite, null);
        }

        /// <summary>Stand-in only: as FromJsonOverwrite, a string given for a field holding an object (at any depth)
        /// being a reference that refer turns into the object of the field's type.</summary>
        internal static void FromJsonOverwrite(string json, object objectToOverwrite, Func<string, Type, Object> refer)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            using (JsonDocument document = JsonDocument.Parse(json)) Fill(document.RootElement, objectToOverwrite, refer);
            (objectToOverwrite as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        public static T FromJson<T>(string json)
        {
            object result = Activator.CreateInstance(typeof(T), true);
            FromJsonOverwrite(json, result);
            return (T)result;
        }

        /// <summary>The object's public and [SerializeField] fields as JSON (a dictionary has none: "{}").</summary>
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var stream = new System.IO.MemoryStream();
            using (var writer = new Utf8JsonWriter(stream)) Write(writer, obj);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        static void Write(Utf8JsonWriter writer, object value)
        {
            Type type = value?.GetType();
            if (value == null) writer.WriteNullValue();
            else if (type.IsEnum) writer.WriteNumberValue(Convert.ToInt64(value));
            else if (type.IsPrimitive || value is string || value is decimal) JsonSerializer.Serialize(writer, value, type);
            else if (value is IList list)
            {
                writer.WriteStartArray();
                foreach (object item in list) Write(writer, item);
                writer.WriteEndArray();
            }
            else
            {
                writer.WriteStartObject();
                foreach (FieldInfo field in SerializedFields(type))
                {
                    writer.WritePropertyName(field.Name);
                    Write(writer, field.GetValue(value));
                }
                writer.WriteEndObject();
            }
        }

        // The public and [SerializeField] fields of the type and its bases (below Object), but not the [NonSerialized].
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(field)) yield return field;
        }

        internal static bool IsSerialized(FieldInfo field)
        {
            return (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized;
        }

        static void Fill(JsonElement json, object target, Func<string, Type, Object> refer)
        {
            foreach (FieldInfo field in SerializedFields(target.GetType()))
                if (TryGetValue(json, field, out JsonElement value)) field.SetValue(target, Read(value, field.FieldType, field.GetValue(target), refer));
        }

        // A field's value in the data under its name, or under a name it had before ([FormerlySerializedAs]).
        static bool TryGetValue(JsonElement json, FieldInfo field, out JsonElement value)
        {
            if (json.TryGetProperty(field.Name, out value)) return true;
            foreach (Serialization.FormerlySerializedAsAttribute former in field.GetCustomAttributes<Serialization.FormerlySerializedAsAttribute>())
                if (json.TryGetProperty(former.oldName, out value)) return true;
            return false;
        }

        static object Read(JsonElement json, Type type, object existing, Func<string, Type, Object> refer)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return json.Deserialize(type);
            if (typeof(Object).IsAssignableFrom(type) && refer != null && json.ValueKind == JsonValueKind.String) return refer(json.GetString(), type);
            if (typeof(Object).IsAssignableFrom(type) || json.ValueKind == JsonValueKind.Null) return existing;
            if (type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = new List<object>();
                foreach (JsonElement item in json.EnumerateArray()) items.Add(Read(item, element, null, refer));
                return NewList(type, element, items);
            }
            object result = existing ?? (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type)); // a class without a default constructor is made unconstructed
            Fill(json, result, refer);
            (result as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return result;
        }

        /// <summary>An array or list of the type (its elements of the element type) holding the items.</summary>
        internal static object NewList(Type type, Type element, List<object> items)
        {
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            var list = (IList)Activator.CreateInstance(type);
            foreach (object item in items) list.Add(item);
            return list;
        }
    }
}
