/*
 * Sends one log message to the regional endpoint as an account-authenticated POST to log/write,
 * tagging the body with MsgType.LOG_WRITE_REQ and using a fixed priority. Argument errors throw
 * before a request exists, and a failed session check returns the request without sending
 * anything.
 */
using System;
using CalmWeb;
using Utils;
using BackendAPI.Helpers;

namespace BackendAPI
{
    public static class Logs
    {
        private const int LogsPriority = 90;

        private static string APIEndpoint
        {
            get { return Configuration.APIEndpoints.RegionalEndpoint; }
        }

        #region API Methods

        [Request(RequiresAccountAuth = true)]
        public static APIRequest WriteLog(Session session, string log,
            APIRequest.RequestDoneDelegate doneAction = null, object userData = null)
        {
            if (session == null) throw new ArgumentNullException("session");
            if (log == null) throw new ArgumentNullException("log");
            // An empty string is rejected just like null, so callers must drop blank messages
            // before calling.
            if (log.Length == 0) throw new ArgumentException("The log cannot be empty.", "log");

            var request = new APIRequest(session, doneAction, userData);
            if (!RequestHelper.CheckAccountSession(request)) return request;

            request.Priority = LogsPriority;

            var body = new JsonObject();
            body.Add("msg", MsgType.LOG_WRITE_REQ);
            body.Add("log", log);
            request.MakePostRequest<JsonObject>(APIEndpoint, "log/write", body, null, null);

            return request;
        }

        #endregion
    }
}
