// Stand-in for Unity's UnityEvent: its persistent calls, then its listeners in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke()
        {
            foreach (UnityAction call in persistentCalls.ToArray()) call();
            foreach (UnityAction call in listeners.ToArray()) call();
        }

        /// <summary>Stand-in only: adds a persistent call, as the Inspector (Unity's editor) does, to a target object's method.</summary>
        public void AddPersistentListener(UnityAction call) { persistentCalls.Add(call); }
    }
}
