/*
 * Tracks whether the device has a network connection and whether the backend answers a ping, as an
 * app state that is polled on every update. OnStateUpdate first reads Unity's reachability and
 * then runs a throttled backend ping. Each change is logged, copied into
 * AppSystem.AppStateVariables and raised through the matching event. While Pending, the backend
 * state is re-checked on every update; while NotAvailable, every 10 seconds; and while Available,
 * every 60 seconds. A network change resets the ping timer so the next check can come early.
 * Unloading is held back until both states have left Pending.
 */
using UnityEngine;

namespace LearningLibrary
{
    public class BackendNetworkStatusState : AppSystem.IAppState
    {
        public delegate void BackendAvailabilityChanged(BackendAvailability availability);

        public delegate void NetworkAvailabilityChanged(NetworkAvailability availability);

        public enum BackendAvailability
        {
            Pending = 0,
            NotAvailable,
            Available
        }

        public enum NetworkAvailability
        {
            Pending = 0,
            NotAvailable,
            AvailableCellular,
            Available
        }
        /// <summary>
        /// Seconds between backend checks. ShouldDetermineBackendAvailability compares them against
        /// the time since the last ping started.
        /// </summary>
        private const float BackendNotAvailableCheckFrequency = 10;
        private const float BackendAvailableCheckFrequency = 60;

        public event BackendAvailabilityChanged OnBackendAvailabilityChanged
        {
            add
            {
                onBackendAvailabilityChanged += value;
            }
            remove
            {
                onBackendAvailabilityChanged -= value;
            }
        }

        public event NetworkAvailabilityChanged OnNetworkAvailabilityChanged
        {
            add
            {
                onNetworkAvailabilityChanged += value;
            }
            remove
            {
                onNetworkAvailabilityChanged -= value;
            }
        }

        public bool CancelStateChange
        {
            get
            {
                return cancelStateChange;
            }
            set
            {
                cancelStateChange = value;
            }
        }

        public void OnStateEnter()
        {
        }

        public void OnStateExit()
        {
        }

        public bool OnStateLoading()
        {
            return true;
        }

        /// <summary>
        /// Returning false keeps this state from unloading until a first network reading and a
        /// first ping result both exist.
        /// </summary>
        public bool OnStateUnloading()
        {
            if (backendAvailability == BackendAvailability.Pending || networkAvailability == NetworkAvailability.Pending)
            {
                return false;
            }

            return true;
        }

        public void OnStateUpdate()
        {
            var oldNetworkAvailability = networkAvailability;
            networkAvailability = DetermineNetworkAvailability();
            if (networkAvailability != oldNetworkAvailability)
            {
                Debug.LogFormat("Network Reachable: {0} -> {1}", oldNetworkAvailability, networkAvailability);
                // Cellular counts as network access, while CellularNetwork marks it separately so
                // the two can be told apart.
                AppSystem.AppStateVariables.NetworkAccessAvailable = networkAvailability == NetworkAvailability.Available || networkAvailability == NetworkAvailability.AvailableCellular;
                AppSystem.AppStateVariables.CellularNetwork = networkAvailability == NetworkAvailability.AvailableCellular;

                if (onNetworkAvailabilityChanged != null)
                    onNetworkAvailabilityChanged(networkAvailability);

                // Zeroing the timestamp makes the elapsed time equal to Time.unscaledTime. Once
                // the app has run longer than the current interval, the backend check below then
                // runs on this same update instead of waiting out the interval.
                backendAvailableRequestTime = 0f;
            }

            var oldBackendAvailability = backendAvailability;
            backendAvailability = DetermineBackendAvailability();
            if (backendAvailability != oldBackendAvailability)
            {
                Debug.LogFormat("Backend Reachable: {0} -> {1}", oldBackendAvailability, backendAvailability);
                AppSystem.AppStateVariables.BackendAccessAvailable = backendAvailability == BackendAvailability.Available;

                if (onBackendAvailabilityChanged != null)
                    onBackendAvailabilityChanged(backendAvailability);
            }
        }

        public void OnStateCancel()
        {
        }

        /// <summary>
        /// Works as a two-step poll. A call with no request in flight starts a ping and returns the
        /// unchanged state. A later call that passes the interval check reads the finished request,
        /// maps success to Available and anything else to NotAvailable, and clears the request so
        /// the next cycle starts a fresh ping. While the request is unfinished, the current state
        /// is returned.
        /// </summary>
        BackendAvailability DetermineBackendAvailability()
        {
            BackendAvailability resultState = backendAvailability;

            if (!ShouldDetermineBackendAvailability(backendAvailability, backendAvailableRequestTime))
            {
                return resultState;
            }

            if (backendAvailableRequest == null)
            {
                // The ping targets the accounts endpoint with no completion callback; its result
                // is read by polling IsDone and IsSuccessful.
                backendAvailableRequest = BackendAPI.Backend.Ping(BackendAPI.ServerEndpoint.Accounts, (BackendAPI.APIRequest.RequestDoneDelegate<int>)null, null);
                // The interval is measured from when the ping starts, not from when its answer
                // arrives.
                backendAvailableRequestTime = Time.unscaledTime;
            }
            else
            {
                if (backendAvailableRequest.IsDone == false)
                {
                    return resultState;
                }

                resultState = backendAvailableRequest.IsSuccessful ? BackendAvailability.Available : BackendAvailability.NotAvailable;
                backendAvailableRequest = null;
            }

            return resultState;
        }

        /// <summary>
        /// A reachability value other than the three handled here leaves the previous state,
        /// including Pending, unchanged.
        /// </summary>
        NetworkAvailability DetermineNetworkAvailability()
        {
            var resultState = networkAvailability;

            NetworkReachability internetReachability = Application.internetReachability;
            if (internetReachability == NetworkReachability.NotReachable)
            {
                resultState = NetworkAvailability.NotAvailable;
            }
            else if (internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                resultState = NetworkAvailability.AvailableCellular;
            }
            else if (internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                resultState = NetworkAvailability.Available;
            }

            return resultState;
        }

        /// <summary>
        /// Example: if the state is Available and the last ping started at unscaledTime 100, no new
        /// check runs until unscaledTime passes 160. If the state is NotAvailable with the same
        /// start, the check waits until unscaledTime passes 110. Pending always returns true, so
        /// the first result is sought on every update.
        /// </summary>
        static bool ShouldDetermineBackendAvailability(BackendAvailability currentAvailability, float lastRequestTime)
        {
            if (currentAvailability == BackendAvailability.Pending)
            {
                return true;
            }

            float checkFrequency = currentAvailability == BackendAvailability.Available ? BackendAvailableCheckFrequency : BackendNotAvailableCheckFrequency;
            float timeFromLastRequest = Time.unscaledTime - lastRequestTime;

            return timeFromLastRequest > checkFrequency;
        }


        BackendAvailability backendAvailability = BackendAvailability.Pending;
        NetworkAvailability networkAvailability = NetworkAvailability.Pending;

        /// <summary>
        /// Start time of the latest ping in Time.unscaledTime seconds, so game time scaling does
        /// not stretch the intervals.
        /// </summary>
        float backendAvailableRequestTime = 0f;
        BackendAPI.APIRequest backendAvailableRequest = null;

        BackendAvailabilityChanged onBackendAvailabilityChanged;
        NetworkAvailabilityChanged onNetworkAvailabilityChanged;

        bool cancelStateChange = false;
    }
}
