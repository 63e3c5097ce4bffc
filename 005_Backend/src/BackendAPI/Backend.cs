/*
 * Sends unauthenticated calls to the backend's configured servers and hands back typed request
 * objects that callers wait on or pass a done-callback to. Ping resolves an endpoint, records the
 * start time, issues a GET to "ping" and answers with the elapsed milliseconds measured inside the
 * response handler. GetRegionInfo does the same against the regional endpoint, passing the
 * deserialized region record straight through. The remaining public members are either
 * compile-time-obsolete stubs or a pass-through that aborts every active request.
 */
using System;
using CalmWeb;
using Utils;

namespace BackendAPI
{
    public static class Backend
    {
        #region Public sub-types.

        /// <summary>
        /// Read-only record of the region the regional server reports; its fields are set only
        /// through the private constructor, and the region and environment names start as null.
        /// </summary>
        [Serializable]
        public struct RegionInfo
        {
            // Private variables.
            private string serverName;
            private string regionName;
            private string environment;

            // Public properties.
            public string ServerName { get { return serverName; } }
            public string RegionName { get { return regionName; } }
            public string Environment { get { return environment; } }

            // Constructors.
            private RegionInfo(string serverName)
            {
                this.serverName = serverName;
                this.regionName = null;
                this.environment = null;
            }
        }

        #endregion

        #region Constants.

        #region Priorities.

        /// <summary>
        /// Values assigned to each request's Priority: region lookups use 400 and pings 500.
        /// </summary>
        private const int RegionInfoPriority = 400;
        private const int PingPriority = 500;

        #endregion

        #region Error codes.

        private const string ErrorNotAuthenticated = "NOT_AUTHENTICATED";
        private const string ErrorNotLoggedIn = "NOT_LOGGED_IN";

        #endregion

        #endregion // Constants.

        #region Properties.

        /// <summary>
        /// The Obsolete attribute is given error=true, so any code that still references this
        /// property fails to compile; the getter returns false.
        /// </summary>
        [Obsolete("The Backend.CookiesAreModified has been deprecated and will be removed.", true)]
        public static bool CookiesAreModified { get { return false; } }

        #endregion // Properties.

        #region Internal methods.

        internal static void OnRequestError(string error, long? errorValue)
        {
        }

        internal static void OnRequestException(Exception exception)
        {
        }

        #endregion // Internal methods.

        #region Functions relating to API endpoints.

        [Request(RequiresAuth = false)]
        public static APIRequest<int> Ping(ServerEndpoint serverEndpoint, APIRequest.RequestDoneDelegate<int> doneAction = null, object userData = null)
        {
            var pingRequest = new APIRequest<int>(null, doneAction, userData);

            string endpoint;
            // Maps the enum to a configured base URL; any other value sets an error on the request
            // and returns it before a GET is issued.
            switch (serverEndpoint)
            {
                case ServerEndpoint.Accounts: endpoint = Configuration.APIEndpoints.AccountsEndpoint; break;
                case ServerEndpoint.Authentication: endpoint = Configuration.APIEndpoints.AuthenticationEndpoint; break;
                case ServerEndpoint.Regional: endpoint = Configuration.APIEndpoints.RegionalEndpoint; break;
                default:
                    pingRequest.SetError("INVALID_SERVER_ENDPOINT");
                    return pingRequest;
            }

            pingRequest.Priority = PingPriority;
            // The timestamp is taken just before the GET is queued and captured by the handler, so
            // the result covers queueing, network and server time, not just the wire round trip.
            DateTime pingStart = DateTime.UtcNow;
            pingRequest.MakeGetRequest<JsonObject>(endpoint, "ping", null,
                (request, internalRequest, response) =>
                {
                    TimeSpan span = DateTime.UtcNow - pingStart;
                    // The cast truncates rather than rounds: a span of 249.9 ms yields 249.
                    int ms = (int)span.TotalMilliseconds;
                    pingRequest.SetResponse(ms);
                    return true;
                });

            return pingRequest;
        }

        [Request(RequiresAuth = false)]
        public static APIRequest<int> Ping(string serverEndpoint, APIRequest.RequestDoneDelegate<int> doneAction = null, object userData = null)
        {
            // This overload takes the base URL as given, with no mapping or validation step, so an
            // unknown address simply fails as a request.
            APIRequest<int> pingRequest = new APIRequest<int>(null, doneAction, userData);

            pingRequest.Priority = PingPriority;
            DateTime pingStart = DateTime.UtcNow;
            pingRequest.MakeGetRequest<JsonObject>(serverEndpoint, "ping", null,
                (request, internalRequest, response) =>
                {
                    TimeSpan span = DateTime.UtcNow - pingStart;
                    int ms = (int)span.TotalMilliseconds;
                    pingRequest.SetResponse(ms);
                    return true;
                });

            return pingRequest;
        }

        #endregion Functions relating to API endpoints.

        #region Functions relating to Distributed API endpoints.

        [Request(RequiresAuth = false)]
        public static APIRequest<RegionInfo> GetRegionInfo(APIRequest.RequestDoneDelegate<RegionInfo> doneAction = null, object userData = null)
        {
            var regionInfoRequest = new APIRequest<RegionInfo>(null, doneAction, userData);

            string endpoint = Configuration.APIEndpoints.RegionalEndpoint;
            regionInfoRequest.Priority = RegionInfoPriority;
            // The response is deserialized directly as RegionInfo and passed on unchanged as the
            // request's result.
            regionInfoRequest.MakeGetRequest<RegionInfo>(endpoint, "regioninfo", null,
                (request, internalRequest, response) =>
                {
                    regionInfoRequest.SetResponse(response);
                    return true;
                });

            return regionInfoRequest;
        }

        #endregion Functions relating to Distributed API endpoints.

        #region Cookie related functions.

        /// <summary>
        /// Obsolete with error=true, so callers fail to compile; the body returns an empty string.
        /// </summary>
        [Obsolete("The Backend.SaveCookies method been deprecated and will be removed.", true)]
        public static string SaveCookies()
        {
            return string.Empty;
        }

        [Obsolete("The Backend.RestoreCookies method been deprecated and will be removed.", true)]
        public static void RestoreCookies(string json)
        {
        }

        #endregion Cookie related functions.

        #region Other functions.

        /// <summary>
        /// Aborts all active requests to the Backend.
        /// </summary>
        public static void AbortAllRequests()
        {
            Helpers.RequestHelper.AbortAllRequests();
        }

        /// <summary>
        /// Obsolete with error=true, like the other lifecycle stubs below, so no code can still
        /// call it.
        /// </summary>
        [Obsolete("The Backend.Restart method has been deprecated and will be removed.", true)]
        public static void Restart()
        {
        }

        [Obsolete("The Backend.PrepareTerminate method has been deprecated and will be removed.", true)]
        public static void PrepareTerminate()
        {
        }

        [Obsolete("The Backend.ForceTerminate method has been deprecated and will be removed.", true)]
        public static void ForceTerminate()
        {
        }
        #endregion Other functions.
    }
}
