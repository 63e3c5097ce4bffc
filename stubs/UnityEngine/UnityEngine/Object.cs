// Stand-in for Unity's Object: names, destruction, cloning and scene-wide look-ups over the stand-in's objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId = 1;
        readonly int instanceId = nextInstanceId++;
        internal bool destroyed;

        public virtual string name { get; set; }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return instanceId; }
        public override int GetHashCode() { return instanceId; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsDead(this); }
        public override string ToString() { return (name ?? "") + " (" + GetType().FullName + ")"; }

        static bool IsDead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsDead(a) || IsDead(b)) return IsDead(a) && IsDead(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsDead(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsDead(obj)) return;
            Engine.ScheduleDestroy(obj, Time.time + t);
        }

        public static void DestroyImmediate(Object obj) { if (!IsDead(obj)) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate(original, parent, false); }

        /// <summary>A copy put at the world position and rotation under the parent, placed before it awakes.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate(original, parent, false, clone => { clone.transform.position = position; clone.transform.rotation = rotation; });
        }

        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) { return Instantiate(original, parent, worldPositionStays, null); }

        static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Action<GameObject> place)
        {
            if (IsDead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                // Arrays and lists in serialized fields stay shared with the original here,
                // because map is null. Unity's Instantiate gives the copy its own.
                CopyFields(original, copy, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject clone = sourceObject.CloneTree(map);
            clone.name = sourceObject.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component source && !(source is Transform)) CopyFields(source, pair.Value, map); // the tree is already cloned
            }
            clone.transform.SetParent(parent, worldPositionStays);
            place?.Invoke(clone);
            clone.SetActive(sourceObject.activeSelf);
            return original is Component c ? map[c] : clone;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != null && type != typeof(Component) && type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (type.Assembly != typeof(Object).Assembly && !Serialized(field)) continue; // a script's other fields keep what its initializers gave the copy
                    object value = field.GetValue(source);
                    if (map != null && value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
                    if (value is Events.UnityEventBase unityEvent) value = unityEvent.CopyPersistentCalls(map);
                    // A serialized field holding a plain [Serializable] class instance shares that
                    // instance with the original here, and so do such items in a copied list.
                    // Unity's Instantiate gives the copy its own instances.
                    if (map != null && JsonUtility.IsSerialized(field) && value is System.Collections.IList list && (value.GetType().IsArray || value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>)))
                        value = CopyList(list, map); // a serialized array or list: the copy's own, holding the copies of the copied tree's objects
                    field.SetValue(target, value);
                }
            }
        }

        /// <summary>Whether Unity serializes a script's field: public and not [NonSerialized], or [SerializeField]; never a readonly one.</summary>
        static bool Serialized(FieldInfo field)
        {
            return !field.IsInitOnly && JsonUtility.IsSerialized(field);
        }

        static object CopyList(System.Collections.IList list, Dictionary<Object, Object> map)
        {
            Type type = list.GetType();
            Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            var items = list.Cast<object>().Select(i => i is Object o && map.TryGetValue(o, out Object mapped) ? mapped : i).ToList();
            return JsonUtility.NewList(type, element, items);
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Engine.AllObjects()
                .Where(o => type.IsInstanceOfType(o) && (o is GameObject g ? g.activeInHierarchy : o is Component c && c.gameObject.activeInHierarchy))
                .ToArray();
        }
    }
}
