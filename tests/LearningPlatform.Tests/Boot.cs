/*
 * Helpers built on reflection. Add attaches a component to a deactivated object, writes its fields
 * by name and then restores the active flag, so the component wakes with those values in place.
 * Get reads a field back, and FramesUntil runs frames with short sleeps until a condition holds or
 * ten seconds pass.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LearningPlatform.Tests
{
    // Does the scene's part for the tests: a fresh player, objects with their serialized fields set before Awake,
    // and the boot scene's AppSystem as player/Program.cs creates it.
    static class Boot
    {
        /// <summary>
        /// Get only reaches private fields declared on the object's own class with these flags; Set
        /// walks up the base classes for inherited ones.
        /// </summary>
        public const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static void Fresh()
        {
            Engine.Reset();
            // Nulling the private static instance keeps a screen manager from an earlier test from
            // surviving into the next.
            typeof(Screens.ScreenManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>
        /// The camera and event system fields are always set; the bundle lists are set only when
        /// given, otherwise the component's own values stay.
        /// </summary>
        public static AppSystem.AppSystem App(string[] splashBundles = null, string[] mainBundles = null)
        {
            var camera = new GameObject("App System Camera", typeof(Camera));
            var eventSystem = new GameObject("App System EventSystem", typeof(EventSystem));
            var fields = new (string, object)[] { ("appMainCamera", camera), ("appEventSystem", eventSystem) };
            if (splashBundles != null) fields = Append(fields, ("splashAssetBundles", splashBundles));
            if (mainBundles != null) fields = Append(fields, ("mainAssetBundles", mainBundles));
            return (AppSystem.AppSystem)Add(new GameObject("App System"), typeof(AppSystem.AppSystem), fields);
        }

        public static Component Add(GameObject go, string typeName, params (string field, object value)[] fields)
        {
            // The type is looked up in the screens assembly, and GetType with true throws if the
            // name is not found.
            return Add(go, typeof(Screens.ScreenManager).Assembly.GetType(typeName, true), fields);
        }

        public static Component Add(GameObject go, Type type, params (string field, object value)[] fields)
        {
            bool active = go.activeSelf;
            // Components on an inactive object do not wake, so the fields below are written before
            // Awake runs; reactivating then wakes the component if the object was active.
            go.SetActive(false);
            Component c = go.AddComponent(type);
            foreach (var (field, value) in fields) Set(c, field, value);
            go.SetActive(active);
            return c;
        }

        public static void Set(object target, string field, object value)
        {
            // A private field is found only on the class that declares it, so each class from the
            // runtime type upward is searched in turn, with DeclaredOnly keeping each search to
            // one class.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Runs frames, with time between them for answers that come from other threads, until the condition
        /// holds (ten seconds at most); whether it holds.</summary>
        public static bool FramesUntil(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed < TimeSpan.FromSeconds(10))
            {
                Engine.Frame();
                // The short sleep gives work on other threads time to post results between frames.
                Thread.Sleep(2);
            }
            // The condition is checked once more so the result reflects the state after the last
            // frame.
            return condition();
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, Fields).GetValue(target);
        }

        static (string, object)[] Append((string, object)[] a, (string, object) b)
        {
            // Returns a new array one longer with b at the end; a itself is left unchanged.
            var r = new (string, object)[a.Length + 1];
            a.CopyTo(r, 0);
            r[a.Length] = b;
            return r;
        }
    }
}
