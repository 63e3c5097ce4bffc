// Stand-in for Unity's ScriptableObject: a data object made with CreateInstance.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type) { return Create(type, so => so.name = ""); }

        /// <summary>Stand-in only: makes one of the type, fills it, then sends it Awake and OnEnable, as Unity does on
        /// creating or loading one.</summary>
        internal static ScriptableObject Create(Type type, Action<ScriptableObject> fill)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            fill(so);
            Engine.Send(so, "Awake");
            Engine.Send(so, "OnEnable");
            return so;
        }
    }
}
