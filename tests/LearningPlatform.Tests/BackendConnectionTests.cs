/*
 * Runs the backend client against a local server started for each test. The tests cover endpoint
 * pings, region info, app initialization, the request queue's concurrency limit, priority and
 * timeout, the mapping of HTTP failures and error bodies to error codes, and callbacks held for
 * the main thread. Configuration is static and each test sets the values it needs. The Engine
 * collection keeps these tests from running in parallel with other tests that share that static
 * state.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BackendAPI;
using BackendAPI.Simple.Application;
using BackendServer;
using Xunit;

namespace LearningPlatform.Tests
{
    using Accounts = BackendAPI.Accounts;

    [Collection("Engine")]
    public class BackendConnectionTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts its own server here and
        /// Dispose stops it.
        /// </summary>
        readonly Server server = BackendStandIn.Start();

        public void Dispose()
        {
            server.Dispose();
        }

        [Fact]
        public void PingsEachEndpointGetsRegionInfoAndInitializesTheApp()
        {
            // All three endpoints must answer a ping, and the int response only has to fall in
            // 0..10000, because its exact value varies between runs.
            foreach (ServerEndpoint endpoint in new[] { ServerEndpoint.Accounts, ServerEndpoint.Authentication, ServerEndpoint.Regional })
            {
                APIRequest<int> ping = BackendStandIn.Done(Backend.Ping(endpoint));
                Assert.True(ping.IsSuccessful, endpoint + ": " + ping.Error);
                Assert.InRange(ping.Response, 0, 10000);
            }

            APIRequest<Backend.RegionInfo> region = BackendStandIn.Done(Backend.GetRegionInfo());
            Assert.Equal("local", region.Response.RegionName);
            Assert.Equal("localhost-1", region.Response.ServerName);

            var app = new UnityApplicationInfo();
            // The bundle ID and versions come from UnityApplicationInfo. On success the client
            // keeps the returned ID in the static Applications.ApplicationID, which is 1 for the
            // first app this server registers.
            APIRequest<Applications.ApplicationInfo> init = BackendStandIn.Done(Applications.InitializeApplication(app.BundleID, app.ApplicationVersion, app.ApplicationFullVersion));
            Assert.True(init.IsSuccessful, init.Error);
            Assert.Equal(1, Applications.ApplicationID);
            Assert.Equal(1, init.Response.Version);
            // A bundle the server does not know fails with the server's APP_NOT_SUPPORTED code
            // rather than a transport error.
            Assert.Equal("APP_NOT_SUPPORTED", BackendStandIn.Done(Applications.InitializeApplication("com.other.app", 1, "1.0")).Error);

            // A sync request is done when the call returns, and leaves its place among the running requests to the next.
            Configuration.PreferSyncRequests = true;
            Configuration.MaxConcurrentRequests = 1;
            // Two pings in a row under a limit of one. The second could only finish if the first
            // gave its slot back.
            for (int i = 0; i < 2; i++)
            {
                APIRequest<int> sync = Backend.Ping(ServerEndpoint.Regional);
                // There is no Done call here, because with PreferSyncRequests the request is
                // already finished when Ping returns.
                Assert.True(sync.IsDone && sync.IsSuccessful, sync.Error);
            }
        }

        [Fact]
        public void QueuedRequestsRunHighestPriorityFirstWithinTheLimitAndTimeOut()
        {
            var silent = new TcpListener(IPAddress.Loopback, 0); // accepts the connection, never answers
            silent.Start();
            try
            {
                // With a single slot, the blocker's ping to the silent listener holds it, so the
                // three queued requests wait until the blocker times out.
                Configuration.MaxConcurrentRequests = 1;
                Configuration.RequestTimeout = 1; // the client's floor is 2 s
                // The value of 1 is raised to the floor and read back as 2000.
                Assert.Equal(2000, Configuration.RequestTimeout);

                var order = new List<string>();
                // Port 0 had the OS pick a free port. The connection opens, but no reply ever
                // comes.
                APIRequest<int> blocker = Backend.Ping("http://localhost:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/");
                // The requests are created as app/init, regioninfo, ping, and the final assert
                // expects the reverse order, so they do not run in order of arrival. The list is
                // locked because the callbacks may run off the test thread.
                var queued = new APIRequest[]
                {
                    Applications.InitializeApplication("com.DefaultCompany.LearningPlatform", 1, "1.0", (r, u) => { lock (order) order.Add("app/init"); }),
                    Backend.GetRegionInfo((r, u) => { lock (order) order.Add("regioninfo"); }),
                    Backend.Ping(ServerEndpoint.Regional, (r, u) => { lock (order) order.Add("ping"); }),
                };

                BackendStandIn.Done(blocker);
                // A connection that opens but never answers ends as WEBREQUEST_CONNECT_TIMEOUT,
                // not as a connect failure.
                Assert.Equal("WEBREQUEST_CONNECT_TIMEOUT", blocker.Error);
                foreach (APIRequest request in queued) Assert.True(BackendStandIn.Done(request).IsSuccessful);
                // A request can report done before its callback has run, so the test waits until
                // all three entries are in the list.
                BackendStandIn.Until(() => { lock (order) return order.Count == 3; });
                Assert.Equal(new[] { "ping", "regioninfo", "app/init" }, order);
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public void HttpErrorsAndErrorBodiesMapToTheClientsErrors()
        {
            // An unknown path under the server's base URL gives NOT_FOUND, while a port with no
            // listener gives WEBREQUEST_CONNECT_FAILURE.
            Assert.Equal("NOT_FOUND", BackendStandIn.Done(Backend.Ping(server.BaseUrl + "missing/")).Error);
            Assert.Equal("WEBREQUEST_CONNECT_FAILURE", BackendStandIn.Done(Backend.Ping("http://localhost:" + BackendStandIn.ClosedPort() + "/")).Error);

            // An API key session with a wrong secret: the server answers {"error": "AUTH_INVALID"} with 401.
            Session wrongKey = Session.CreateSessionFromAPIKey(BackendStandIn.ApiKey, Convert.ToBase64String(new byte[] { 1, 2, 3 }), BackendStandIn.DeviceId);
            // Any account call would do as the probe. The refusal comes from the key check, not
            // from the email.
            APIRequest<bool> refused = BackendStandIn.Done(Accounts.IsEmailUsed(wrongKey, "someone@example.com"));
            Assert.False(refused.IsSuccessful);
            Assert.Equal("AUTH_INVALID", refused.Error);
            // WaitUntilDone with true as its second argument throws for a failed request, and the
            // error code appears in the exception message.
            BackendException thrown = Assert.Throws<BackendException>(() => refused.WaitUntilDone(0, true));
            Assert.Contains("AUTH_INVALID", thrown.Message);

            // Without a session the server refuses an account call with UNAUTHORIZED_ACCESS; the client checks first.
            Assert.Equal("ACCOUNT_AUTH_REQUIRED", BackendStandIn.Done(Accounts.GetAccountInfo(BackendStandIn.KeySession())).Error);
        }

        [Fact]
        public void CallbacksWaitForTheMainThreadWhenAsked()
        {
            // With this setting on, finished requests queue their callbacks until
            // Callbacks.InvokePending runs them on the calling thread.
            Configuration.InvokeCallbacksOnMainThread = true;
            int mainThread = Thread.CurrentThread.ManagedThreadId;
            int calledOn = 0;
            APIRequest<int> ping = BackendStandIn.Done(Backend.Ping(ServerEndpoint.Regional, (r, u) => calledOn = Thread.CurrentThread.ManagedThreadId));

            Assert.True(ping.IsSuccessful);
            // The request is done before its callback is queued, so the test waits for the queue
            // and then confirms the callback has not run yet.
            BackendStandIn.Until(() => Callbacks.HasPendingCallbacks);
            Assert.Equal(0, calledOn);
            Callbacks.InvokePending();
            Assert.Equal(mainThread, calledOn);
            Assert.False(Callbacks.HasPendingCallbacks);

            // A callback may wait for a request that starts when another, whose end queues its callback, ends.
            Configuration.MaxConcurrentRequests = 1;
            bool waited = false;
            // Under a limit of one, this callback starts a second ping and then blocks on a third.
            // The third can only start once the second ends and queues its own callback while the
            // main thread is still inside this one.
            Backend.Ping(ServerEndpoint.Regional, (first, u) =>
            {
                Backend.Ping(ServerEndpoint.Regional, (second, v) => { });
                waited = Backend.Ping(ServerEndpoint.Regional).WaitUntilDone(5000);
            });
            // The flag is set only inside the callback, so the wait succeeds only if the outer
            // callback is invoked and its inner wait returns true within 5 s.
            BackendStandIn.UntilOnMainThread(() => waited);
        }
    }
}
