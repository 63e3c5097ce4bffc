/*
 * Exposes the application's focus, pause and quit as static events. UnityWorker raises them
 * through the internal On methods from its matching Unity callbacks, and those methods log any
 * handler exception so it does not reach the caller.
 */
using System;
using UnityEngine;

namespace Utils.Unity
{
    public static class AppEvents
    {
        public static event Action<bool> ApplicationFocus
        {
            add => applicationFocusInvoker += value;
            remove => applicationFocusInvoker -= value;
        }

        public static event Action<bool> ApplicationPause
        {
            add => applicationPauseInvoker += value;
            remove => applicationPauseInvoker -= value;
        }

        public static event Action ApplicationQuit
        {
            add => applicationQuitInvoker += value;
            remove => applicationQuitInvoker -= value;
        }

        private static Action<bool> applicationFocusInvoker;
        private static Action<bool> applicationPauseInvoker;
        private static Action applicationQuitInvoker;

        /// <summary>
        /// The invoker is copied to a local before the null check, so an unsubscribe between the
        /// check and the call cannot leave a null delegate. If one handler in the multicast list
        /// throws, the handlers after it are not called for that event.
        /// </summary>
        internal static void OnApplicationFocus(bool focus)
        {
            Action<bool> invoker = applicationFocusInvoker;
            if (invoker != null)
            {
                try
                {
                    invoker(focus);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void OnApplicationPause(bool pause)
        {
            Action<bool> invoker = applicationPauseInvoker;
            if (invoker != null)
            {
                try
                {
                    invoker(pause);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
        /// <summary>
        /// UnityWorker calls this from OnApplicationQuit, and also from OnDestroy when no quit has
        /// been seen yet.
        /// </summary>
        internal static void OnApplicationQuit()
        {
            Action invoker = applicationQuitInvoker;
            if (invoker != null)
            {
                try
                {
                    invoker();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
