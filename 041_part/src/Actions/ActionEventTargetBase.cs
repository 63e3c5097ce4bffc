using System;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace MVVM.Actions
{
    /// <summary>
    /// Connects a UnityEvent of a view to an action: while subscribed, each invocation of the event invokes the
    /// action on the router, with the event's arguments.
    /// </summary>
    public class ActionEventTargetBase
    {
        private IActionRouter router;
        private string action;
        private UnityEventBase unityEvent;
        private MethodInfo addListener;
        private MethodInfo removeListener;
        private Delegate listener;
        private bool subscribed;

        private ActionEventTargetBase(IActionRouter router, string action, UnityEventBase unityEvent)
        {
            this.router = router;
            this.action = action;
            this.unityEvent = unityEvent;

            // The event's AddListener takes the UnityAction matching the event's arguments (none or one); listen
            // with the OnEvent method of as many arguments.
            Type eventType = unityEvent.GetType();
            addListener = eventType.GetMethod("AddListener");
            removeListener = eventType.GetMethod("RemoveListener");
            Type listenerType = addListener.GetParameters()[0].ParameterType;
            Type[] arguments = listenerType.GetGenericArguments();
            MethodInfo onEvent = typeof(ActionEventTargetBase)
                .GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                .First(m => m.Name == "OnEvent" && m.GetGenericArguments().Length == arguments.Length);
            if (arguments.Length > 0)
            {
                onEvent = onEvent.MakeGenericMethod(arguments);
            }
            listener = Delegate.CreateDelegate(listenerType, this, onEvent);
        }

        /// <summary>
        /// Creates the target connecting a UnityEvent to an action of a router.
        /// </summary>
        /// <param name="router">Router to invoke the action on.</param>
        /// <param name="action">Name of the action (or, for an event queue, of the event).</param>
        /// <param name="unityEvent">The view's event.</param>
        public static ActionEventTargetBase CreateEventTarget(IActionRouter router, string action, UnityEventBase unityEvent)
        {
            return new ActionEventTargetBase(router, action, unityEvent);
        }

        /// <summary>
        /// Starts listening to the event.
        /// </summary>
        public void Subscribe()
        {
            if (!subscribed)
            {
                addListener.Invoke(unityEvent, new object[] { listener });
                subscribed = true;
            }
        }

        /// <summary>
        /// Stops listening to the event.
        /// </summary>
        public void UnSubscribe()
        {
            if (subscribed)
            {
                removeListener.Invoke(unityEvent, new object[] { listener });
                subscribed = false;
            }
        }

        private void OnEvent()
        {
            router.InvokeAction(action);
        }

        private void OnEvent<T0>(T0 arg0)
        {
            router.InvokeAction(action, arg0);
        }
    }
}
