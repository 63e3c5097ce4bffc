/*
 * Tests the simple wrapper over authentication, and the cache manager. Login turns the wrapper's
 * success and failure callbacks into a blocking call that returns the session or the reason. The
 * first test covers a successful login, a hash login and an API key session, then the refusals:
 * unverified email, wrong password, lockout, ban and connection failure. The second stores
 * properties and files in a temporary folder and checks reloading, CRC-32 and eviction when space
 * runs out.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using BackendAPI;
using BackendAPI.Simple;
using BackendAPI.Simple.Devices;
using BackendServer;
using Xunit;

namespace LearningPlatform.Tests
{
    using Accounts = BackendAPI.Accounts;

    [Collection("Engine")]
    public class BackendSimpleTests : IDisposable
    {
        readonly Server server = BackendStandIn.Start();

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>Runs a SimpleAuth login and waits for its callback: the session, or the failure reason.</summary>
        static (Session, AuthFailureReason?) Login(Action<SimpleAuth.AuthSuccessCallback, SimpleAuth.AuthFailCallback> login)
        {
            Session session = null;
            AuthFailureReason? reason = null;
            var done = new ManualResetEventSlim();
            // Whichever callback runs sets its result and releases the wait; if neither runs
            // within 10 s the assert fails.
            login(s => { session = s; done.Set(); }, r => { reason = r; done.Set(); });
            Assert.True(done.Wait(10000));
            return (session, reason);
        }

        [Fact]
        public void SimpleAuthLogsInAndTellsWhyALoginIsRefused()
        {
            // With Unity's device info, the session's device id and the device name stored on the
            // server come from SystemInfo.
            DeviceInfo.SetDeviceInfo(new UnityDeviceInfo());
            BackendStandIn.Account(server, "choi@example.com");

            var (session, reason) = Login((ok, fail) => SimpleAuth.Authenticate("choi@example.com", "Pencil-Tree-42", ok, fail));
            Assert.Null(reason);
            Assert.Equal("choi@example.com", session.Email);
            Assert.Equal(UnityEngine.SystemInfo.deviceUniqueIdentifier, session.DeviceID);
            Assert.Equal(UnityEngine.SystemInfo.deviceName, server.State.Devices.Last().Name);
            Assert.True(session.IsValid);
            // The hash has the length the API expects, and a hash made from a differently cased
            // email still logs in.
            string hash = SimpleAuth.GenerateUserPasswordHash("Choi@Example.com", "Pencil-Tree-42");
            Assert.Equal(Authentication.PasswordHashLength, hash.Length);
            Assert.NotNull(Login((ok, fail) => SimpleAuth.AuthenticateWithHash("choi@example.com", hash, ok, fail)).Item1);

            Session key = SimpleAuth.CreateAPIKeySession(BackendStandIn.ApiKey, BackendStandIn.ApiSecret);
            Assert.True(key.IsApiKeySession);
            Assert.True(BackendStandIn.Done(Accounts.IsEmailUsed(key, "choi@example.com")).Response);

            Assert.True(BackendStandIn.Done(Accounts.Register(key, "jung@example.com", "Pencil-Tree-42")).IsSuccessful);
            // A registered but unverified account is refused with EmailNotVerified.
            Assert.Equal(AuthFailureReason.EmailNotVerified, Login((ok, fail) => SimpleAuth.Authenticate("jung@example.com", "Pencil-Tree-42", ok, fail)).Item2);

            // Five wrong passwords lock the login for a while, even with the right one.
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal(AuthFailureReason.InvalidLogin, Login((ok, fail) => SimpleAuth.Authenticate("choi@example.com", "wrong-password", ok, fail)).Item2);
            }
            Assert.Equal(AuthFailureReason.TooManyFailedAttempts, Login((ok, fail) => SimpleAuth.Authenticate("choi@example.com", "Pencil-Tree-42", ok, fail)).Item2);

            BackendStandIn.Account(server, "kang@example.com");
            // The ban is set on the server's account record, so the next login is refused.
            server.State.FindAccount("kang@example.com").Banned = true;
            Assert.Equal(AuthFailureReason.AccountBanned, Login((ok, fail) => SimpleAuth.Authenticate("kang@example.com", "Pencil-Tree-42", ok, fail)).Item2);

            // From here the authentication endpoint points at a closed port, so the login fails to
            // connect. The next test's server start sets the endpoints again.
            Configuration.APIEndpoints.AuthenticationEndpoint = "http://localhost:" + BackendStandIn.ClosedPort() + "/";
            Assert.Equal(AuthFailureReason.FailedToConnect, Login((ok, fail) => SimpleAuth.Authenticate("kang@example.com", "Pencil-Tree-42", ok, fail)).Item2);
        }

        [Fact]
        public void CacheManagerKeepsPropertiesAndFilesWithChecksumsWithinItsSpace()
        {
            // A new folder for each run, so no earlier cache is read.
            string folder = Path.Combine(Path.GetTempPath(), "backend-cache-" + Guid.NewGuid().ToString("N"));
            var cache = new CacheManager(folder, 3000, 500);
            cache.SetProperty("downloads", 3);
            // This property is saved but its text must not appear in the cache file. The new
            // manager below still reads it back.
            cache.SetProperty("token", true, "secret-token");
            cache.SavePropertyChanges();
            Assert.DoesNotContain("secret-token", File.ReadAllText(Path.Combine(folder, "backend.cache")));

            cache = new CacheManager(folder, 3000, 500);
            Assert.Equal(3, cache.GetPropertyInt("downloads"));
            Assert.Equal("secret-token", cache.GetPropertyString("token"));
            // A missing property gives the default passed in.
            Assert.Equal(7, cache.GetPropertyInt("missing", 7));

            using (Stream file = cache.CreateFile("books/a.txt"))
            {
                file.Write(Encoding.ASCII.GetBytes("123456789"));
            }
            // Files go under a "backend" folder inside the cache folder.
            Assert.True(File.Exists(Path.Combine(folder, "backend", "books", "a.txt")));
            // 0xCBF43926 is the standard CRC-32 check value for the ASCII text "123456789".
            Assert.Equal(0xCBF43926u, cache.GetFileCRC32("books/a.txt"));
            // Deleted so it doesn't use space in the eviction check that follows.
            cache.DeleteFile("books/a.txt");

            // Each new file makes room first: the cache drops files until the reserved space is free again.
            foreach (string name in new[] { "a", "b", "c", "d" })
            {
                using (Stream file = cache.CreateFile(name + ".bin"))
                {
                    // With 1000-byte files in this cache, making the fourth drops one file, so
                    // three remain and the newest, d.bin, is among them.
                    file.Write(new byte[1000]);
                }
            }
            string[] kept = cache.GetFiles(null).Select(f => f.Name).ToArray();
            Assert.Equal(3, kept.Length);
            Assert.Contains("d.bin", kept);
        }
    }
}
