using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BackendAPI;
using BackendServer;

namespace LearningPlatform.Tests
{
    using Accounts = BackendAPI.Accounts;

    /// <summary>
    /// The backend server stand-in started in-process on a free localhost port, with the client's endpoints pointed
    /// at it as the app's backend configuration does, and the account flow the app's users go through.
    /// </summary>
    static class BackendStandIn
    {
        public const string ApiKey = "learningplatform-app";
        /// <summary>
        /// A session with any other secret is refused with AUTH_INVALID.
        /// </summary>
        public const string ApiSecret = "bGJfib2kmeyccOC5Gc7liN5ng3GhqP5qFVJrAWM=";
        public const string DeviceId = "test-device-1";

        public static Server Start()
        {
            Boot.Fresh();
            var server = new Server();
            server.Start();
            Configuration.APIEndpoints.AccountsEndpoint = server.BaseUrl;
            Configuration.APIEndpoints.AuthenticationEndpoint = server.BaseUrl;
            Configuration.APIEndpoints.RegionalEndpoint = server.BaseUrl;
            // This resets every setting a test may change, so one test's settings never reach the
            // next.
            Configuration.MaxConcurrentRequests = 12;
            Configuration.RequestTimeout = 10000;
            Configuration.InvokeCallbacksOnMainThread = false;
            Configuration.PreferSyncRequests = false;
            Session.DefaultSession = null;
            return server;
        }

        public static T Done<T>(T request) where T : APIRequest
        {
            // The wait is bounded at 10 s, so a stuck request fails the test instead of hanging
            // it.
            Xunit.Assert.True(request.WaitUntilDone(10000), "the request did not finish");
            return request;
        }

        /// <summary>Waits for what a request's callbacks do after it is done (they run on the request's thread).</summary>
        public static void Until(Func<bool> condition)
        {
            Xunit.Assert.True(SpinWait.SpinUntil(condition, 10000), "timed out");
        }

        /// <summary>Runs the backend callbacks on this thread, as the app's frames do, until the condition holds.</summary>
        public static void UntilOnMainThread(Func<bool> condition)
        {
            Until(() => { Callbacks.InvokePending(); return condition(); });
        }

        /// <summary>An API key session, as the app creates at start.</summary>
        public static Session KeySession()
        {
            return Session.CreateSessionFromAPIKey(ApiKey, ApiSecret, DeviceId);
        }

        /// <summary>Registers an account, verifies it with the key mailed to it, and logs in: an account session.</summary>
        public static Session Account(Server server, string email, string password = "Pencil-Tree-42")
        {
            Session key = KeySession();
            // WaitUntilDone with true throws the request's error, so a failed setup step stops
            // here with its reason.
            Done(Accounts.Register(key, email, password)).WaitUntilDone(0, true);
            // The latest mail to the address holds its verification key.
            Mail mail = server.State.Outbox.Last(m => m.To == email);
            Done(Accounts.VerifyAccount(key, mail.AccountId.ToString(), mail.Key)).WaitUntilDone(0, true);
            APIRequest<Authentication.RefreshToken> login = Done(Authentication.Authenticate(email, password, DeviceId, "Test device", "Test model"));
            login.WaitUntilDone(0, true);
            // The session's device ID must match the one the refresh token was issued for.
            return Session.CreateSessionFromRefreshToken(email, DeviceId, login.Response);
        }

        /// <summary>A localhost port where nothing listens.</summary>
        public static int ClosedPort()
        {
            // Port 0 lets the OS pick a free port. After Stop nothing listens there, unless
            // another process takes it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
