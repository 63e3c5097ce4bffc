/*
 * Builds and sends push registration and deregistration requests for the signed-in account to the
 * regional endpoint. Each static factory checks its arguments and creates a request bound to the
 * session. It then passes that request to RequestHelper.CheckAccountSession and, if the check
 * passes, sets priority 80 and issues the call. The GET variants send either nothing or deviceId
 * and pushType in the query string. The POST variants send the same fields, plus pushToken for
 * registration, as a JSON body. The request object is returned at once, and completion reaches the
 * caller through doneAction.
 */
using System;
using CalmWeb;
using Utils;
using BackendAPI.Helpers;

namespace BackendAPI
{
    public static class KakaoPush
    {
        /// <summary>
        /// Every request built here gets this priority, set just before the call is issued.
        /// </summary>
        private const int KakaoPushPriority = 80;

        /// <summary>
        /// This is read on each access, so the next request built uses whatever regional endpoint
        /// is configured at that moment.
        /// </summary>
        private static string APIEndpoint
        {
            get { return Configuration.APIEndpoints.RegionalEndpoint; }
        }

        #region API Methods

        /// <summary>
        /// This GET carries no query or body, so the session is the only account context the server
        /// receives.
        /// </summary>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest KakaoPushRegister(Session session, APIRequest.RequestDoneDelegate doneAction = null,
            object userData = null)
        {
            if (session == null) throw new ArgumentNullException("session");

            var request = new APIRequest(session, doneAction, userData);
            // If the check fails, the request is returned without being sent and its priority is
            // never set; callers get a request object either way.
            if (!RequestHelper.CheckAccountSession(request)) return request;

            request.Priority = KakaoPushPriority;
            request.MakeGetRequest<JsonObject>(APIEndpoint, "kakao/push/register", null, null);
            return request;
        }

        [Request(RequiresAccountAuth = true)]
        public static APIRequest KakaoPushDeregister(Session session, string deviceID, string pushType,
            APIRequest.RequestDoneDelegate doneAction = null, object userData = null)
        {
            if (session == null) throw new ArgumentNullException("session");
            if (deviceID == null) throw new ArgumentNullException("deviceID");
            // Empty strings are rejected separately from null, so the exception shows the caller
            // which of the two problems occurred.
            if (deviceID.Length == 0) throw new ArgumentException("The device ID cannot be empty.", "deviceID");
            if (pushType == null) throw new ArgumentNullException("pushType");
            if (pushType.Length == 0) throw new ArgumentException("The pushType cannot be empty.", "pushType");

            var request = new APIRequest(session, doneAction, userData);
            if (!RequestHelper.CheckAccountSession(request)) return request;

            request.Priority = KakaoPushPriority;

            // For this GET variant the device and push type travel as query parameters rather than
            // in a body.
            QueryData queryData = new QueryData();
            queryData.Add("deviceId", deviceID);
            queryData.Add("pushType", pushType);

            request.MakeGetRequest<JsonObject>(APIEndpoint, "kakao/push/deregister", queryData, null);
            return request;
        }

        [Request(RequiresAccountAuth = true)]
        public static APIRequest<KakaoPushRegisterResult> KakaoPushRegisterAndKakaoServerUpdate(Session session, string deviceID, string pushType, string pushToken,
            APIRequest.RequestDoneDelegate<KakaoPushRegisterResult> doneAction = null, object userData = null)
        {
            if (session == null) throw new ArgumentNullException("session");
            if (deviceID == null) throw new ArgumentNullException("deviceID");
            if (deviceID.Length == 0) throw new ArgumentException("The device ID cannot be empty.", "deviceID");
            if (pushType == null) throw new ArgumentNullException("pushType");
            if (pushType.Length == 0) throw new ArgumentException("The pushType cannot be empty.", "pushType");
            if (pushToken == null) throw new ArgumentNullException("pushToken");
            if (pushToken.Length == 0) throw new ArgumentException("The pushToken cannot be empty.", "pushToken");

            var request = new APIRequest<KakaoPushRegisterResult>(session, doneAction, userData);
            if (!RequestHelper.CheckAccountSession(request)) return request;

            request.Priority = KakaoPushPriority;
            
            // The field names match the GET deregister query keys, with pushToken added for
            // registration.
            var body = new JsonObject();
            body.Add("deviceId", deviceID);
            body.Add("pushType", pushType);
            body.Add("pushToken", pushToken);

            // The completion callback hands the response to request.SetResponse. The caller's
            // doneAction is typed to KakaoPushRegisterResult, so it receives the token expiry
            // data.
            request.MakePostRequest<KakaoPushRegisterResult>(APIEndpoint, "kakao/push/register", body, null, (req, InternalReq, response) =>
            { request.SetResponse(response); return true; }
            );

            return request;
        }

        [Request(RequiresAccountAuth = true)]
        public static APIRequest KakaoPushDeregisterAndKakaoServerUpdate(Session session, string deviceID, string pushType,
            APIRequest.RequestDoneDelegate doneAction = null, object userData = null)
        {
            if (session == null) throw new ArgumentNullException("session");
            if (deviceID == null) throw new ArgumentNullException("deviceID");
            if (deviceID.Length == 0) throw new ArgumentException("The device ID cannot be empty.", "deviceID");
            if (pushType == null) throw new ArgumentNullException("pushType");
            if (pushType.Length == 0) throw new ArgumentException("The pushType cannot be empty.", "pushType");

            var request = new APIRequest(session, doneAction, userData);
            if (!RequestHelper.CheckAccountSession(request)) return request;

            request.Priority = KakaoPushPriority;

            var body = new JsonObject();
            body.Add("deviceId", deviceID);
            body.Add("pushType", pushType);

            // No callback is passed and the result stays an untyped JsonObject, unlike the POST
            // registration.
            request.MakePostRequest<JsonObject>(APIEndpoint, "kakao/push/deregister", body, null, null);

            return request;
        }

        #endregion
        /// <summary>
        /// Holds the push token expiry in days as a read-only value; outside this assembly it can
        /// only be created as the default, which reports 0.
        /// </summary>
        [Serializable]
        public struct KakaoPushRegisterResult 
        {
            private int pushTokenExpireDay;

            public int PushTokenExpireDay { get { return pushTokenExpireDay; } }

            internal KakaoPushRegisterResult(int pushTokenExpireDay)
            {
                this.pushTokenExpireDay = pushTokenExpireDay;
            }
        }
    }
}
