/*
 * Tests the account calls of the backend client against an in-process server that each test starts
 * and disposes. One test walks through registration, verification with the mailed key, a password
 * change and a reset, editing account info, and activating a promo code, then reads the account
 * info back. The other runs the password policy over a table of passwords and expected error
 * codes.
 */
using System;
using System.Linq;
using BackendAPI;
using BackendAPI.Security;
using BackendServer;
using Xunit;

namespace LearningPlatform.Tests
{
    using Accounts = BackendAPI.Accounts;

    [Collection("Engine")]
    public class BackendAccountsTests : IDisposable
    {
        /// <summary>
        /// Runs for each test instance, so every test gets its own server, which Dispose stops.
        /// </summary>
        readonly Server server = BackendStandIn.Start();

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Only checks that the credentials are accepted; no session is built from the token.
        /// </summary>
        static bool LogsIn(string email, string password)
        {
            return BackendStandIn.Done(Authentication.Authenticate(email, password, "login-check", "Phone", "Phone model")).IsSuccessful;
        }

        [Fact]
        public void AccountsRegisterVerifyChangePasswordsAndActivatePromoCodes()
        {
            Session key = BackendStandIn.KeySession();
            const string email = "lee@example.com";
            // The check answers false before registration and true after. A malformed address gets
            // an error code instead.
            Assert.False(BackendStandIn.Done(Accounts.IsEmailUsed(key, email)).Response);
            Assert.True(BackendStandIn.Done(Accounts.Register(key, email, "Pencil-Tree-42")).IsSuccessful);
            Assert.True(BackendStandIn.Done(Accounts.IsEmailUsed(key, email)).Response);
            Assert.Equal("EMAIL_INVALID", BackendStandIn.Done(Accounts.IsEmailUsed(key, "not-an-email")).Error);

            // The server's outbox holds the verification mail, with the account id and the key
            // that VerifyAccount needs.
            Mail verify = server.State.Outbox.Single(m => m.To == email);
            Assert.True(BackendStandIn.Done(Accounts.VerifyAccount(key, verify.AccountId.ToString(), verify.Key)).IsSuccessful);

            Session session = BackendStandIn.Account(server, "park@example.com");
            // Registration is refused on an account session; it needs the API key session.
            Assert.Equal("NO_ACCOUNT_AUTH_ALLOWED", BackendStandIn.Done(Accounts.Register(session, "x@example.com", "Pencil-Tree-42")).Error);
            session = Session.CreateSessionFromRefreshToken(email, BackendStandIn.DeviceId,
                BackendStandIn.Done(Authentication.Authenticate(email, "Pencil-Tree-42", BackendStandIn.DeviceId, null, null)).Response);

            // The new password comes first and the old one second, as the login right after with
            // "River-Stone-77" shows.
            Assert.True(BackendStandIn.Done(Accounts.ModifyPassword(session, "River-Stone-77", "Pencil-Tree-42")).IsSuccessful);
            Assert.True(LogsIn(email, "River-Stone-77"));

            // The reset key arrives as a second mail, hence Last. Verifying it sets
            // "Cloud-Lamp-19".
            Assert.True(BackendStandIn.Done(Accounts.ForgotPassword(key, email)).IsSuccessful);
            Mail reset = server.State.Outbox.Last(m => m.To == email);
            Assert.True(BackendStandIn.Done(Accounts.VerifyPasswordChange(key, email, reset.Key, "Cloud-Lamp-19")).IsSuccessful);
            Assert.True(LogsIn(email, "Cloud-Lamp-19"));

            Assert.True(BackendStandIn.Done(Accounts.EditAccountInfo(session, "en-US", "+0100")).IsSuccessful);
            // The code grants course 101 for 90 days and no subscription, so the purchase expires
            // within a day of 90 days from now.
            server.State.AddPromoCode("COURSE101", 0, 0, 90, 101, 100);
            APIRequest<PromoCode.PromoCodeActivationResult> promo = BackendStandIn.Done(PromoCode.ActivatePromoCode(session, "COURSE101"));
            Assert.True(promo.IsSuccessful, promo.Error);
            Assert.Equal(101, promo.Response.CourseMid);
            Assert.Equal(SubscriptionType.None, promo.Response.SubscriptionType);
            Assert.Equal("INVALID_PROMOCODE_FORMAT", BackendStandIn.Done(PromoCode.ActivatePromoCode(session, "SHORT")).Error);

            Accounts.AccountInfo info = BackendStandIn.Done(Accounts.GetAccountInfo(session)).Response;
            Assert.Equal(email, info.Email);
            Assert.Equal("en-US", info.Lang);
            Assert.Equal("+0100", info.TZone);
            // Three logins of this account in this test: the Authenticate for the session, then
            // the two LogsIn checks.
            Assert.Equal(3, info.LoginCount);
            Assert.InRange(info.PurchasedCourses["101"].ToUniversalTime(), DateTime.UtcNow.AddDays(89), DateTime.UtcNow.AddDays(91));
        }

        [Fact]
        public void PasswordPolicyRefusesWeakPasswords()
        {
            var cases = new (string password, string error)[]
            {
                ("abc", "PASSWORD_TOO_SHORT"),
                (new string('x', 50) + new string('y', 51), "PASSWORD_TOO_LONG"),
                ("has space1", "PASSWORD_HAS_WHITESPACE"),
                ("paaaasword", "PASSWORD_REPEATED_CHARACTERS"),
                ("lee@example.co", "PASSWORD_SIMILAR"),
                ("Pencil-Tree-42", null),
            };
            foreach (var (password, expected) in cases)
            {
                // The result, the error code and the checked value all come back at once; the
                // value isn't checked here.
                bool matches = PasswordPolicy.ActivePolicy.MatchPasswordWithUserInfo(password, "lee@example.com", out string error, out long? value);
                Assert.Equal(expected == null, matches);
                Assert.Equal(expected, error);
            }
        }
    }
}
