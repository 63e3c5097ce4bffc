/*
 * Tests sessions against a fresh in-process server for each test. It covers an API key session
 * that authenticates itself on its first request, and an account session whose token claims,
 * subscription and admin rights update after a forced reactivation. It also checks the devices
 * listed for an account, revoking a device, and revoking the session itself.
 */
using System;
using System.Linq;
using System.Threading;
using BackendAPI;
using BackendServer;
using Xunit;

namespace LearningPlatform.Tests
{
    using Accounts = BackendAPI.Accounts;

    [Collection("Engine")]
    public class BackendSessionTests : IDisposable
    {
        readonly Server server = BackendStandIn.Start();

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// ForceReactivate answers through a callback, so this waits up to 10 s for it. Results go
        /// through locals because a lambda can't capture out parameters.
        /// </summary>
        static void Reactivate(Session session, out bool success, out string error)
        {
            bool ok = false;
            string err = null;
            var done = new ManualResetEventSlim();
            session.ForceReactivate((s, e) => { ok = s; err = e; done.Set(); });
            Assert.True(done.Wait(10000));
            success = ok;
            error = err;
        }

        [Fact]
        public void ApiKeySessionAuthenticatesWithItsSignedKeyBeforeItsFirstRequest()
        {
            Session session = BackendStandIn.KeySession();
            // Before any request the key session is inactive and has no Authorization header.
            Assert.False(session.IsActive);
            Assert.Null(session.GetAuthorizationHeader());

            // The first request makes the session authenticate, after which it carries a Bearer
            // header and has no account id.
            APIRequest<bool> used = BackendStandIn.Done(Accounts.IsEmailUsed(session, "nobody@example.com"));
            Assert.True(used.IsSuccessful, used.Error);
            Assert.False(used.Response);
            Assert.True(session.IsActive);
            Assert.True(session.IsApiKeySession);
            Assert.False(session.IsAccountSession);
            Assert.Equal(0, session.AccountId);
            Assert.StartsWith("Bearer ", session.GetAuthorizationHeader());
            Assert.Equal(SubscriptionType.None, session.SubscriptionType);
        }

        [Fact]
        public void AccountSessionReadsItsTokenClaimsAndManagesItsDevices()
        {
            Session session = BackendStandIn.Account(server, "kim@example.com");
            APIRequest<Accounts.AccountInfo> info = BackendStandIn.Done(Accounts.GetAccountInfo(session));
            Assert.True(info.IsSuccessful, info.Error);
            Assert.Equal("kim@example.com", info.Response.Email);
            Assert.Equal(info.Response.ID, session.AccountId);
            // Country, subscription and admin role are read from the session's token claims.
            Assert.Equal("KR", session.Country);
            Assert.Equal(SubscriptionType.None, session.SubscriptionType);
            Assert.Equal(0, session.AdminRole);
            Assert.False(session.HasAdminRight("content.review"));

            // A promo code grants VIP; the server's own calls add the code and make the account an admin of test content.
            server.State.AddPromoCode("VIPMONTH1", 2, 1, 30, 0, 100);
            Account account = server.State.Accounts[session.AccountId];
            // Changes made directly on the server's account show in the session only after the
            // reactivation below fetches a new token.
            account.AdminRole = 2;
            account.AdminRights = new[] { "content.test.*" };
            Assert.True(BackendStandIn.Done(PromoCode.ActivatePromoCode(session, "VIPMONTH1")).IsSuccessful);
            Reactivate(session, out bool reactivated, out string error);
            Assert.True(reactivated, error);
            Assert.Equal(SubscriptionType.VIP, session.SubscriptionType);
            Assert.InRange(session.SubscriptionExpireDate.ToUniversalTime(), DateTime.UtcNow.AddDays(29), DateTime.UtcNow.AddDays(31));
            Assert.Equal(2, session.AdminRole);
            // The right "content.test.*" matches any name under "content.test.", but not
            // "content.review".
            Assert.True(session.HasAdminRight("content.test.storybook"));
            Assert.False(session.HasAdminRight("content.review"));
            Assert.True(session.HasAdminRights(new[] { "content.test.a", "content.test.b" }));
            var again = new ManualResetEventSlim(); // a reactivation asked in a reactivation's callback calls back too
            session.ForceReactivate((s, e) => session.ForceReactivate((s2, e2) => again.Set()));
            Assert.True(again.Wait(10000));

            // A second device logs in; the first lists both and revokes the second, then itself.
            Assert.True(BackendStandIn.Done(Authentication.Authenticate("kim@example.com", "Pencil-Tree-42", "tablet-2", "Tablet", "Tab S")).IsSuccessful);
            Authentication.AuthenticatedDeviceInfo[] devices = BackendStandIn.Done(Authentication.GetAuthenticatedDevices(session)).Response;
            // Devices come back in login order: the test device, then "tablet-2".
            Assert.Equal(new[] { BackendStandIn.DeviceId, "tablet-2" }, devices.Select(d => d.DeviceID).ToArray());
            Assert.Equal("Tablet", devices[1].DeviceName);
            Assert.True(devices[0].ExpireDate > DateTime.UtcNow.AddDays(29));

            Assert.True(BackendStandIn.Done(Authentication.RevokeAuthenticatedDevice(session, "tablet-2")).IsSuccessful);
            Assert.Single(BackendStandIn.Done(Authentication.GetAuthenticatedDevices(session)).Response);
            // Once the session has revoked itself it is no longer valid, and reactivation fails
            // with "AUTH_INVALID".
            Assert.True(BackendStandIn.Done(session.Revoke()).IsSuccessful);
            Assert.False(session.IsValid);
            Reactivate(session, out reactivated, out error);
            Assert.False(reactivated);
            Assert.Equal("AUTH_INVALID", error);
        }
    }
}
