/*
 * Holds completion callbacks for API requests and general delegates, and either runs them at once
 * on the calling thread or queues them for a later drain. The three ProcessCallback overloads
 * choose by Configuration.InvokeCallbacksOnMainThread. When that flag is set, they pass the
 * callback to the matching AddCallback, which wraps the delegate and its arguments in an ICallback
 * and appends it to a shared list under syncObj. InvokePending empties that list and runs each
 * entry on whichever thread calls it, so that caller decides where queued callbacks execute. A
 * callback that throws has its exception logged rather than propagated, whether it runs directly
 * or from the queue.
 */
using System;
using System.Collections.Generic;

namespace BackendAPI
{
    public static class Callbacks
    {
        #region public methods.

        /// <summary>
        /// The count is read under the lock, but the answer can be stale as soon as it returns,
        /// because other threads may add entries or InvokePending may drain the list in between.
        /// </summary>
        public static bool HasPendingCallbacks
        {
            get
            {
                lock (syncObj)
                    return callbacks.Count > 0;
            }
        }

        #endregion
        #region Private sub-classes.

        /// <summary>
        /// Each wrapper captures a delegate with its arguments, so the queue can hold differently
        /// shaped callbacks as one ICallback type and replay them later.
        /// </summary>
        private class GeneralCallback : ICallback
        {
            private GeneralDelegate callback;
            private object userData;

            public GeneralCallback(GeneralDelegate callback, object userData)
            {
                this.callback = callback;
                this.userData = userData;
            }

            public void Invoke() { callback(userData); }
        }

        private class APIRequestCallback : ICallback
        {
            private APIRequest request;
            private object userData;
            private APIRequest.RequestDoneDelegate callback;

            public APIRequestCallback(APIRequest request, object userData, APIRequest.RequestDoneDelegate callback)
            {
                this.request = request;
                this.userData = userData;
                this.callback = callback;
            }

            public void Invoke() { callback(request, userData); }
        }

        /// <summary>
        /// Typed requests need their own class because RequestDoneDelegate&lt;T&gt; takes an
        /// APIRequest&lt;T&gt; rather than a plain APIRequest.
        /// </summary>
        private class APIRequestCallback<T> : ICallback
        {
            private APIRequest<T> request;
            private object userData;
            private APIRequest.RequestDoneDelegate<T> callback;

            public APIRequestCallback(APIRequest<T> request, object userData, APIRequest.RequestDoneDelegate<T> callback)
            {
                this.request = request;
                this.userData = userData;
                this.callback = callback;
            }

            public void Invoke() { callback(request, userData); }
        }

        #endregion // Private sub-classes.

        internal delegate void GeneralDelegate(object userData);

        internal interface ICallback
        {
            void Invoke();
        }

        #region Private variables.

        /// <summary>
        /// Shared queue of deferred callbacks in the order they were added; every read or write of
        /// it goes through syncObj.
        /// </summary>
        private static List<ICallback> callbacks = new List<ICallback>();

        private static object syncObj = new object();

        #endregion // Private variables.

        #region Internal methods.

        /// <summary>
        /// Null is rejected here, so InvokePending never has to check entries before invoking them.
        /// </summary>
        internal static void AddCallback(ICallback callback)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            lock (syncObj)
                callbacks.Add(callback);
        }

        internal static void AddCallback(GeneralDelegate callback, object userData)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            lock (syncObj)
                callbacks.Add(new GeneralCallback(callback, userData));
        }

        internal static void AddCallback(APIRequest request, APIRequest.RequestDoneDelegate callback, object userData)
        {
            if (request == null)
                throw new ArgumentNullException("request");
            if (callback == null)
                throw new ArgumentNullException("callback");

            lock (syncObj)
                callbacks.Add(new APIRequestCallback(request, userData, callback));
        }

        internal static void AddCallback<T>(APIRequest<T> request, APIRequest.RequestDoneDelegate<T> callback, object userData)
        {
            if (request == null)
                throw new ArgumentNullException("request");
            if (callback == null)
                throw new ArgumentNullException("callback");

            lock (syncObj)
                callbacks.Add(new APIRequestCallback<T>(request, userData, callback));
        }

        /// <summary>
        /// Arguments are checked before the mode switch, so a null callback throws whether it would
        /// be queued or run directly. When it runs directly, it executes synchronously on the
        /// caller's thread before this method returns.
        /// </summary>
        internal static void ProcessCallback(GeneralDelegate callback, object userData)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            if (Configuration.InvokeCallbacksOnMainThread)
            {
                AddCallback(callback, userData);
                return;
            }

            // Catching here keeps a failing callback from unwinding into the code that completed
            // the request.
            try { callback(userData); }
            catch (Exception e) { Utils.Logging.LogException(e); }
        }

        internal static void ProcessCallback(APIRequest request, APIRequest.RequestDoneDelegate callback, object userData)
        {
            if (request == null)
                throw new ArgumentNullException("request");
            if (callback == null)
                throw new ArgumentNullException("callback");

            if (Configuration.InvokeCallbacksOnMainThread)
            {
                AddCallback(request, callback, userData);
                return;
            }

            try { callback(request, userData); }
            catch (Exception e) { Utils.Logging.LogException(e); }
        }

        internal static void ProcessCallback<T>(APIRequest<T> request, APIRequest.RequestDoneDelegate<T> callback, object userData)
        {
            if (request == null)
                throw new ArgumentNullException("request");
            if (callback == null)
                throw new ArgumentNullException("callback");

            if (Configuration.InvokeCallbacksOnMainThread)
            {
                AddCallback<T>(request, callback, userData);
                return;
            }

            try { callback(request, userData); }
            catch (Exception e) { Utils.Logging.LogException(e); }
        }

        /// <summary>
        /// Call this from the thread that should run deferred callbacks. With nothing queued, it
        /// does nothing.
        /// </summary>
        public static void InvokePending()
        {
            ICallback[] pending;
            // The list is copied and cleared under the lock and then invoked outside it, so
            // callbacks run without holding syncObj and other threads can keep queuing meanwhile.
            // A callback that queues another does not change the array being iterated; such new
            // entries wait for the next call.
            lock (syncObj)
            {
                pending = callbacks.ToArray();
                callbacks.Clear();
            }

            for (int c = 0; c < pending.Length; c++)
            {
                // Each invocation has its own try, so one exception is logged and the rest of the
                // batch still runs.
                try { pending[c].Invoke(); }
                catch (Exception e) { Utils.Logging.LogException(e); }
            }
        }

        #endregion Internal methods.
    }
}
