// Stand-in only, no Unity counterpart: what the Unity player does around the scripts. It keeps the live objects,
// sends the life cycle messages, steps coroutines and asynchronous operations, and runs frames on request.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Seconds of game time that each frame advances.</summary>
        public const float FrameTime = 1f / 30f;

        internal const BindingFlags MessageFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static readonly List<Object> objects = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static bool started;

        /// <summary>Calls the RuntimeInitializeOnLoadMethod methods once, as the player does at launch.</summary>
        public static void Start()
        {
            if (started) return;
            started = true;
            var methods = new List<MethodInfo>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine")))
            {
                Type[] types;
                try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type type in types)
                    foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)) && m.GetParameters().Length == 0) methods.Add(m);
                    }
            }
            // The attribute's load type is not read: every such method runs here together, on the
            // first Start or Frame call, whereas Unity runs each one at the stage its load type
            // names.
            foreach (MethodInfo m in methods) Invoke(null, m, null);
        }

        /// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, end of frame, destruction.</summary>
        public static void Frame()
        {
            Start();
            Time.Advance(FrameTime);
            foreach (AsyncOperation op in operations.ToArray()) if (op.Step()) operations.Remove(op);
            List<Behaviour> live = LiveBehaviours();
            foreach (Behaviour b in live) if (!b.started && b.isActiveAndEnabled) { b.started = true; Send(b, "Start"); }
            PhysicsMessages.Step();
            foreach (Behaviour b in live) if (b.started && b.isActiveAndEnabled) Send(b, "Update");
            StepCoroutines(false);
            foreach (Behaviour b in LiveBehaviours()) if (b.started && b.isActiveAndEnabled) Send(b, "LateUpdate");
            StepCoroutines(true);
            foreach (var pending in pendingDestroys.Where(p => p.Value <= Time.time).ToArray())
            {
                pendingDestroys.Remove(pending);
                if (!pending.Key.destroyed) DestroyNow(pending.Key);
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        /// <summary>Runs frames until the condition holds or maxFrames ran; true if it holds.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 1000)
        {
            for (int i = 0; i < maxFrames && !condition(); i++) Frame();
            return condition();
        }

        /// <summary>Sends OnApplicationQuit, as the player does when it quits.</summary>
        public static void Quit()
        {
            foreach (Behaviour b in LiveBehaviours()) Send(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>Sends OnApplicationFocus and OnApplicationPause, as the player does when the app loses or gains focus.</summary>
        public static void SetFocus(bool focus)
        {
            foreach (Behaviour b in LiveBehaviours()) Send(b, "OnApplicationFocus", focus);
            foreach (Behaviour b in LiveBehaviours()) Send(b, "OnApplicationPause", !focus);
        }

        /// <summary>Destroys every object and clears scenes and pending work: a fresh player for the next run.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.OfType<GameObject>().Where(g => g.transform.parent == null).ToArray()) if (!g.destroyed) DestroyNow(g);
            objects.Clear();
            pendingDestroys.Clear();
            coroutines.Clear();
            operations.Clear();
            SceneManager.Clear();
            AssetBundle.UnloadAllForReset();
            Input.Clear();
            PhysicsMessages.Clear();
            Application.ClearUserAuthorization();
            Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
            started = false; // the next run starts anew: RuntimeInitializeOnLoadMethods run again
        }

        internal static IEnumerable<Object> AllObjects() { return objects.Where(o => !o.destroyed).ToArray(); }
        internal static void Register(Object o) { objects.Add(o); }

        static List<Behaviour> LiveBehaviours() { return objects.OfType<Behaviour>().Where(b => !b.destroyed && b.awoken).ToList(); }

        internal static void Activate(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy) Send(c, "OnEnable");
        }

        internal static void Track(AsyncOperation op) { operations.Add(op); }

        internal static void ScheduleDestroy(Object obj, float time) { pendingDestroys.Add(new KeyValuePair<Object, float>(obj, time)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                bool wasActive = go.activeInHierarchy;
                foreach (Component c in go.components.ToArray()) DestroyComponent(c, wasActive);
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is silently ignored here, whereas Unity logs an error and
                // destroys nothing.
                if (c is Transform) return;
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
            objects.RemoveAll(o => o.destroyed);
        }

        // An awoken component hears OnDisable (if enabled on an active object), then OnDestroy; then it is destroyed.
        static void DestroyComponent(Component c, bool active)
        {
            if (c.awoken && active && c is Behaviour b && b.enabled) Send(c, "OnDisable");
            if (c.awoken) Send(c, "OnDestroy");
            c.destroyed = true;
        }

        internal static void DestroyLoadedSceneObjects()
        {
            foreach (GameObject g in objects.OfType<GameObject>().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToArray())
                if (!g.destroyed) DestroyNow(g);
        }

        /// <summary>Calls a message method (public or private, declared or inherited) if the component has one.</summary>
        internal static void Send(object target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!messageCache.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = target.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(MessageFlags | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                messageCache[key] = method;
            }
            if (method == null) return;
            object result = Invoke(target, method, args);
            // Any message method that returns an IEnumerator runs as a coroutine here, whereas
            // Unity allows this only for some messages, such as Start, and reports an error for
            // others, such as Update.
            if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
        }

        static object Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(Coroutine coroutine) { if (coroutine != null) { coroutine.done = true; coroutines.Remove(coroutine); } }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine) { StopCoroutine(coroutines.FirstOrDefault(c => c.owner == owner && c.stack.LastOrDefault() == routine)); }
        internal static void StopCoroutines(MonoBehaviour owner, string methodName = null) { foreach (Coroutine c in coroutines.Where(c => c.owner == owner && (methodName == null || c.methodName == methodName)).ToArray()) StopCoroutine(c); }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { StopCoroutine(c); continue; }
                if ((c.waiting is WaitForEndOfFrame) != endOfFrame) continue;
                if (c.startedFrame == Time.frameCount && !(c.waiting is WaitForEndOfFrame)) continue;
                if (IsWaiting(c.waiting)) continue;
                Advance(c);
            }
        }

        static bool IsWaiting(object waiting)
        {
            switch (waiting)
            {
                case WaitForSeconds w: return Time.time < w.until;
                case Coroutine c: return !c.done;
                case AsyncOperation op: return !op.isDone;
                default: return false;
            }
        }

        static void Advance(Coroutine c)
        {
            c.startedFrame = Time.frameCount;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); moved = false; c.stack.Clear(); break; }
                if (!moved) { c.stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (current is WaitForSeconds w) w.until = Time.time + w.seconds;
                c.waiting = current;
                return;
            }
            c.done = true;
            coroutines.Remove(c);
        }
    }
}
