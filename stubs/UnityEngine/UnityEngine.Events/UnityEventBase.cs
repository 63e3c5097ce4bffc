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
    }
}
