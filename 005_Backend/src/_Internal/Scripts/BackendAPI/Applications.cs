using System;

using CalmWeb;
using Utils;

namespace BackendAPI
{
    /// <summary>
    /// The class encapsulates the Applications BackendAPI.
    /// </summary>
    public static class Applications
    {
        #region Types

        /// <summary>
        /// A data structure containing generic application info.
        /// </summary>
        public struct ApplicationInfo
        {
            private int id;
            private int version;

            /// <summary>
            /// Gets the server ID of the application.
            /// </summary>
            public int ID
            {
                get { return id; }
            }

            /// <summary>
            /// Gets the server version of the application.
            /// </summary>
            public int Version
            {
                get { return version; }
            }

            private ApplicationInfo(int id, int version)
            {
                this.id = id;
                this.version = version;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// The priority of any action involving the Applications system.
        /// </summary>
        private const int ApplicationPriority = 190;
        
        /// <summary>
        /// The client bundle ID for the current application.
        /// </summary>
        private static string applicationBundleID;

        /// <summary>
        /// The server ID for the current application.
        /// </summary>
        private static int applicationID;
        
        /// <summary>
        /// The client application version.
        /// </summary>
        private static int applicationVersion;
        #endregion

        #region Properties

        /// <summary>
        /// The bundle ID of distributed client.
        /// </summary>
        public static string BundleID
        {
            get { return applicationBundleID; }
        }

        /// <summary>
        /// Gets the server ID for the current application.
        /// </summary>
        public static int ApplicationID
        {
            get { return applicationID; }
        }

        /// <summary>
        /// Gets the client application version.
        /// </summary>
        public static int ApplicationVersion
        {
            get { return applicationVersion; }
        }

        /// <summary>
        /// Gets the API endpoint for the Applications server.
        /// </summary>
        private static string APIEndpoint
        {
            get { return Configuration.APIEndpoints.RegionalEndpoint; }
        }
        #endregion

        #region Public Methods

        #region InitializeApplication
        /// <summary>
        /// Performs a request to check the required version of the application.
        /// </summary>
        /// 
        /// <param name="bundleID">The bundle ID of the client application.</param>
        /// <param name="version">The short version of the client application.</param>
        /// <param name="fullVersion">The full version of the client application.</param>
        /// <param name="doneAction">The action that is invoked when the response is finalized.</param>
        /// <param name="userData">User data that gets stored for the request.</param>
        /// 
        /// <returns>The asynchronous request.</returns>
        [Request(DisallowsAuth = true)]
        public static APIRequest<ApplicationInfo> InitializeApplication(
            string bundleID,
            int version,
            string fullVersion,
            APIRequest.RequestDoneDelegate<ApplicationInfo> doneAction = null,
            object userData = null)
        {
            if (bundleID == null)
                throw new ArgumentNullException("bundleID");

            if (version < 0)
                throw new ArgumentOutOfRangeException("version");

            if (fullVersion == null)
                throw new ArgumentNullException("fullVersion");

            applicationBundleID = bundleID;
            applicationID = 0;
            applicationVersion = version;

            APIRequest<ApplicationInfo> request = new APIRequest<ApplicationInfo>((Session)null, doneAction, userData);

            request.Priority = Applications.ApplicationPriority;

            QueryData queryData = new QueryData();
            queryData.Add("msg", MsgType.APP_INIT_REQ);
            queryData.Add("app", bundleID);
            queryData.Add("appVersion", version);
            queryData.Add("appVersionFull", fullVersion);

            request.MakeGetRequest<ApplicationInfo>(APIEndpoint, "app/init", queryData, (APIRequest req, IWebRequest iReq, ApplicationInfo response) =>
                {
                    applicationID = response.ID;
                    request.SetResponse(response);

                    return true;
                });

            return request;
        }
        #endregion

        #endregion
    }
}
