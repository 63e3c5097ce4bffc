/*
 * Lists the persistent listeners set on a UnityEvent, each as its target object, its method name
 * and its position in the event's list.
 */
namespace UnityEngine.Events
{
    public class PersistentEvent
    {
        private readonly Object target;
        private readonly string methodName;
        private readonly int eventIndex;

        /// <summary>
        /// The index is the position used by the event's GetPersistent methods.
        /// </summary>
        public PersistentEvent(Object target, string methodName, int eventIndex)
        {
            this.target = target;
            this.methodName = methodName;
            this.eventIndex = eventIndex;
        }

        public Object Target { get { return target; } }

        public string MethodName { get { return methodName; } }

        public int EventIndex { get { return eventIndex; } }
    }

    public static class UnityEventExtensions
    {
        /// <summary>
        /// Yields lazily and reads the count again on each pass, so each item is built when the
        /// loop reaches it.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<PersistentEvent> GetPersistentEvents(this UnityEventBase eventBase)
        {
            for (int i = 0; i < eventBase.GetPersistentEventCount(); i++)
            {
                yield return new PersistentEvent(eventBase.GetPersistentTarget(i), eventBase.GetPersistentMethodName(i), i);
            }
        }
    }
}
