// Stand-in for Unity's UnityEventBase: the common base of the UnityEvent classes, by which code holds any of them. It
// keeps the persistent calls (those the Inspector sets), each a method of a target object.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> persistentCalls = new List<Delegate>();

        public int GetPersistentEventCount() { return persistentCalls.Count; }

        /// <summary>The object whose method the persistent call calls.</summary>
        public Object GetPersistentTarget(int index) { return persistentCalls[index].Target as Object; }

        public string GetPersistentMethodName(int index) { return persistentCalls[index].Method.Name; }

        /// <summary>
        /// Stand-in only: the event of an instantiated copy, as Unity copies a serialized event: its persistent calls
        /// (to the copies of their targets where the copied tree holds them), not the listeners added at run time.
        /// </summary>
        internal UnityEventBase CopyPersistentCalls(Dictionary<Object, Object> copies)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate call in persistentCalls)
            {
                Object target = call.Target as Object;
                copy.persistentCalls.Add(target != null && copies != null && copies.TryGetValue(target, out Object mapped)
                    ? Delegate.CreateDelegate(call.GetType(), mapped, call.Method) : call);
            }
            return copy;
        }
    }
}
