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
    [Collection("Engine")]
    public class BackendConnectionTests : IDisposable
    {
        readonly Server server = BackendStandIn.Start();

        public void Dispose()
        {
            server.Dispose();
        }

        [Fact]
        public void PingsEachEndpointGetsRegionInfoAndInitializesTheApp()
        {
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
            APIRequest<Applications.ApplicationInfo> init = BackendStandIn.Done(Applications.InitializeApplication(app.BundleID, app.ApplicationVersion, app.ApplicationFullVersion));
            Assert.True(init.IsSuccessful, init.Error);
            Assert.Equal(1, Applications.ApplicationID);
            Assert.Equal(1, init.Response.Version);
            Assert.Equal("APP_NOT_SUPPORTED", BackendStandIn.Done(Applications.InitializeApplication("com.other.app", 1, "1.0")).Error);
        }
    }
}
