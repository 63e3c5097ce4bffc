// Stand-in for Unity's GameObject: a named node holding components, with active state and the life cycle calls it causes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        internal bool isAsset; // a prefab asset: in no scene, so never active in the hierarchy
        bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tag = "Untagged";
            scene = SceneManager.GetActiveScene();
            var t = new Transform();
            t.gameObject = this;
            this.components.Add(t);
            transform = t;
            Engine.Register(this);
            Engine.Register(t);
            foreach (Type type in components) AddComponent(type);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag, and CompareTag only compares strings, whereas Unity
        /// reports an error for a tag that is not defined in its tag list.
        /// </summary>
        public string tag { get; set; }
        public int layer { get; set; }
        public Scene scene { get; internal set; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !destroyed && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (active == value) return;
            List<GameObject> before = Subtree().Where(g => g.activeInHierarchy).ToList();
            active = value;
            foreach (GameObject g in Subtree())
            {
                bool was = before.Contains(g);
                if (!was && g.activeInHierarchy) g.OnBecameActive();
                else if (was && !g.activeInHierarchy) g.OnBecameInactive();
            }
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                foreach (GameObject g in child.gameObject.Subtree()) yield return g;
        }

        internal void OnBecameActive()
        {
            foreach (Component c in components.ToArray()) Engine.Activate(c);
        }

        internal void OnBecameInactive()
        {
            foreach (Component c in components.ToArray())
                if (c is Behaviour b && b.enabled) Engine.Send(c, "OnDisable");
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return null;
            if (componentType == typeof(RectTransform)) return transform as RectTransform ?? UseRectTransform();
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type type in required.types) if (!type.IsAbstract && GetComponent(type) == null) AddComponent(type);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            Engine.Register(c);
            if (activeInHierarchy) Engine.Activate(c);
            return c;
        }

        RectTransform UseRectTransform()
        {
            Transform old = transform;
            var rt = new RectTransform { gameObject = this, name = name };
            old.HandOver(rt);
            components[components.IndexOf(old)] = rt;
            transform = rt;
            Engine.Register(rt);
            old.destroyed = true;
            return rt;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return Subtree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents(type)).ToArray();
        }

        public T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray(); }

        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents(type));
            return found.ToArray();
        }

        /// <summary>Calls the method of that name on every script of the object.</summary>
        public void SendMessage(string methodName)
        {
            // When no script has the method, nothing happens here, whereas Unity's default
            // SendMessage option requires a receiver and logs an error.
            foreach (Component c in GetComponents(typeof(MonoBehaviour))) Engine.Send(c, methodName);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject root in Engine.AllObjects().OfType<GameObject>().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    Transform found = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            return Engine.AllObjects().OfType<GameObject>().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var clone = new GameObject(name);
            clone.active = false;
            clone.tag = tag;
            clone.layer = layer;
            clone.hideFlags = hideFlags;
            map[this] = clone;
            if (transform is RectTransform rect)
            {
                RectTransform cloneRect = clone.UseRectTransform();
                cloneRect.sizeDelta = rect.sizeDelta;
                cloneRect.pivot = rect.pivot;
            }
            map[transform] = clone.transform;
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localRotation = transform.localRotation;
            clone.transform.localScale = transform.localScale;
            foreach (Component c in components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = clone;
                copy.name = clone.name;
                clone.components.Add(copy);
                Engine.Register(copy);
                map[c] = copy;
            }
            foreach (Transform child in transform.children)
            {
                GameObject childClone = child.gameObject.CloneTree(map);
                childClone.active = child.gameObject.active;
                childClone.transform.SetParent(clone.transform, false);
            }
            return clone;
        }
    }
}
