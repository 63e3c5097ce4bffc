/*
 * Runs the app's account manager end to end against the backend that each scene starts.
 * AccountScene points the persistent data folder at a fresh temp folder and, through Restart,
 * clears the static account manager and profile store caches by reflection, so each Restart acts
 * like a new app launch on the same files. It also puts the key session back as the default
 * session. Calls gathers the callbacks that operations fire, which may come on other threads,
 * under a lock; its indexer blocks until the wanted call has come. Each test gets its own scene,
 * server and folder, and disposes them when it ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Accounts;
using BackendAPI;
using BackendServer;
using Profiles;
using UnityEngine;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>
    /// The app's accounts on a fresh persistent data folder, against the backend server stand-in, with the API key
    /// session the app makes at start as the default session.
    /// </summary>
    sealed class AccountScene : IDisposable
    {
        /// <summary>
        /// One server per scene, disposed in Dispose; the tests reach into its State to plant
        /// accounts, promo codes and settings, and to check what the app's calls did.
        /// </summary>
        public readonly Server Server = BackendStandIn.Start();
        /// <summary>
        /// Read in a field initialiser, which runs before the constructor body overwrites the
        /// variable, so Dispose can put the earlier value back.
        /// </summary>
        readonly string previousFolder = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        /// <summary>
        /// A new, empty folder for each scene; Dispose deletes it and everything in it.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory("accounts-").FullName;

        public AccountScene()
        {
            // Set before Restart and before any manager is made, so everything the scene persists
            // goes into the fresh folder.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            Restart();
        }

        /// <summary>
        /// Read through Instance() on every access instead of being cached, so after Restart clears
        /// the static field the next access gets whatever Instance makes anew.
        /// </summary>
        public AccountManager Manager { get { return AccountManager.Instance(); } }

        /// <summary>
        /// Looked up by path on every access; Restart empties the cache this lookup goes through,
        /// so stores made before a Restart are not reused.
        /// </summary>
        public ProfilesManager Store { get { return ProfilesManager.GetProfileManager(Application.persistentDataPath); } }

        /// <summary>The app started anew on the same folder: no account manager or profile store made yet.</summary>
        public void Restart()
        {
            // SetValue takes null as its target because the field is static. If the private field
            // is renamed, GetField gives null and this line throws NullReferenceException, and the
            // same holds for the profile managers' dictionary below.
            typeof(AccountManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            ((System.Collections.IDictionary)typeof(ProfilesManager).GetField("profileManagers", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            // A login replaces the default session with an account session (see the
            // IsAccountSession checks), so a restart must install a key session again, as the app
            // does at start.
            Session.DefaultSession = BackendStandIn.KeySession();
        }

        /// <summary>
        /// Used to plant or read the app's own files in the scene's folder, as the offline mismatch
        /// test does with the stored account information.
        /// </summary>
        public string File(string name) { return Path.Combine(Application.persistentDataPath, name); }

        /// <summary>
        /// Waits for a login's call and, when it succeeded, for the profiles' synchronisation and the reload of the
        /// account's courses that it starts.
        /// </summary>
        public Calls LoggedIn(Action<OperationFinished> login)
        {
            // Profile changes may be raised on a request's thread, so the counter is bumped with
            // Interlocked and read with Volatile.
            var calls = new Calls();
            int synchronised = 0;
            // Kept in a local so the same delegate instance can be removed again after the waits.
            AccountProfiles.ProfilesChanged changed = () => Interlocked.Increment(ref synchronised);
            Manager.Profiles.OnProfilesChanged += changed;
            login(calls.Callback);
            // The indexer blocks until the login's first callback. Only a successful login starts
            // the profile synchronisation and the courses reload; after a failed one, these waits
            // would be for events that never come.
            if (calls[0].ok)
            {
                BackendStandIn.Until(() => Volatile.Read(ref synchronised) > 0);
                // A non-null PurchasedCoursesInformation marks the end of the courses reload that
                // the login started.
                BackendStandIn.Until(() => Manager.Information.PurchasedCoursesInformation != null);
            }
            // Unsubscribed, so this helper's counter plays no part in the counts that the tests
            // keep on the same event.
            Manager.Profiles.OnProfilesChanged -= changed;
            return calls;
        }

        /// <summary>
        /// The default password is the one the tests use for every account they make.
        /// </summary>
        public Calls Login(string email, string password = "Pencil-Tree-42")
        {
            return LoggedIn(done => Manager.Authentication.AuthenticatePassword(email, password, done));
        }

        public void Dispose()
        {
            // The server goes first, and the environment variable is put back before the folder is
            // deleted, so no later scene inherits this one's session or path.
            Server.Dispose();
            Session.DefaultSession = null;
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", previousFolder);
            Directory.Delete(folder, true);
        }
    }

    /// <summary>The calls an operation's callback gets; they come on the requests' threads.</summary>
    sealed class Calls
    {
        /// <summary>
        /// Guarded by locking the list itself. Each entry holds the success flag, the request and a
        /// message, in the order the callbacks arrived.
        /// </summary>
        readonly List<(bool ok, APIRequest request, string message)> calls = new List<(bool, APIRequest, string)>();

        /// <summary>
        /// Each read gives a new delegate, but every delegate adds to this object's list, so one
        /// Calls can collect several callbacks.
        /// </summary>
        public OperationFinished Callback { get { return (ok, request, message) => { lock (calls) calls.Add((ok, request, message)); }; } }

        /// <summary>
        /// The profile id takes the message slot as text, so tests compare it with id.ToString() or
        /// parse it back, as the creation test does with int.Parse.
        /// </summary>
        public ProfileOperationFinished ProfileCallback { get { return (ok, request, id) => { lock (calls) calls.Add((ok, request, id.ToString())); }; } }

        /// <summary>
        /// Blocks through BackendStandIn.Until until at least count callbacks have arrived.
        /// </summary>
        public void Wait(int count) { BackendStandIn.Until(() => { lock (calls) return calls.Count >= count; }); }

        public (bool ok, APIRequest request, string message) this[int index]
        {
            get
            {
                // Index 1 waits for two callbacks. Entries are in arrival order, which is why the
                // deletion test matches its two answers by message rather than by position.
                Wait(index + 1);
                lock (calls) return calls[index];
            }
        }

        /// <summary>Calls the operation and waits for its first call.</summary>
        public static (bool ok, APIRequest request, string message) Of(Action<OperationFinished> operation)
        {
            // Returns only the first call; any later callbacks still go into this private list but
            // are never looked at.
            var calls = new Calls();
            operation(calls.Callback);
            return calls[0];
        }

        /// <summary>Calls the operation and gives its first call's success and message.</summary>
        public static (bool ok, string message) Answer(Action<OperationFinished> operation)
        {
            var call = Of(operation);
            return (call.ok, call.message);
        }
    }

    /// <summary>
    /// Tests in one xUnit collection don't run in parallel. These tests change a process-wide
    /// environment variable, the default session and static singletons.
    /// </summary>
    [Collection("Engine")]
    public class AccountManagerTests : IDisposable
    {
        const string Email = "mia@example.com";
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so each test gets its own scene,
        /// which Dispose tears down.
        /// </summary>
        readonly AccountScene scene = new AccountScene();

        public void Dispose()
        {
            scene.Dispose();
        }

        [Fact]
        public void PasswordLoginOpensTheAccountSynchronisesItsProfilesAndLogoutRestoresTheKeySession()
        {
            // The account and its one profile are made on the server directly through the API,
            // with the account's session, before the app logs in.
            Session account = BackendStandIn.Account(scene.Server, Email);
            var created = BackendStandIn.Done(UserProfiles.CreateProfile(account, "Ari", 2018, UserProfiles.Gender.Female, 3));
            int serverProfile = created.Response.ID;
            ProfilesManager store = scene.Store;
            // A local guest profile is saved beforehand; the asserts after the login show that the
            // login replaces it with the server's profile and removes its saved data.
            int guest = store.Listing.AddProfile();
            store.Data.SetProfileName(guest, "Guest");
            store.Persistence.WriteData(guest, store.Data.GetProfileData(guest).ToBytes());
            // Kept so the logout can be checked to restore this very session object, not just some
            // key session.
            Session key = Session.DefaultSession;
            var changes = new List<(string, bool)>();
            int profilesChanged = 0;
            // Account changes are locked because they may arrive on a request's thread.
            scene.Manager.Authentication.OnAccountChanged += (email, offline) => { lock (changes) changes.Add((email, offline)); };
            scene.Manager.Profiles.OnProfilesChanged += () => profilesChanged++;

            Calls login = scene.Login(Email);

            // On success, the callback's message is the account's email.
            Assert.Equal((true, Email), (login[0].ok, login[0].message));
            Assert.Equal(new[] { (Email, false) }, changes);
            Assert.True(Session.DefaultSession.IsAccountSession);
            Assert.Equal(scene.Server.State.FindAccount(Email).Id, scene.Manager.Information.AccountInformation.ID);
            Assert.True(scene.Manager.Information.HaveAutoLoginData());
            Assert.Equal(new[] { serverProfile }, store.Listing.Profiles);
            Assert.Equal("Ari", store.Data.GetProfileData(serverProfile).Name);
            // The profile was created as Female, and its local gender is 1. The profile edit test
            // shows the other direction: local 1 goes to the server as Female.
            Assert.Equal(1, store.Data.GetProfileData(serverProfile).Gender);
            Assert.Equal(serverProfile, store.Persistence.SelectedProfile);
            Assert.Null(store.Persistence.ReadData(guest));
            // One profile change so far, from the synchronisation that the login started.
            Assert.Equal(1, profilesChanged);
            Assert.Empty(scene.Manager.Information.PurchasedCoursesInformation.PurchasedCourses);

            // Deauthenticate is checked right after it returns, without waiting, for the restored
            // key session, the empty email event, the cleared auto login data and the emptied
            // profile store.
            scene.Manager.Authentication.Deauthenticate();

            Assert.Same(key, Session.DefaultSession);
            Assert.Equal((string.Empty, false), changes.Last());
            Assert.Null(scene.Manager.Information.AccountInformation);
            Assert.False(scene.Manager.Information.HaveAutoLoginData());
            Assert.Empty(store.Listing.Profiles);
            Assert.Null(store.Persistence.ReadData(serverProfile));
            // The second profile change comes from the logout clearing the account's profiles.
            Assert.Equal(2, profilesChanged);
        }

        [Fact]
        public void HashAdminAndRefreshTokenLoginsOpenTheAccount()
        {
            BackendStandIn.Account(scene.Server, Email);
            // A second account is made and found on the server, so its admin role and rights can
            // be set before the admin login.
            Account admin = scene.Server.State.FindAccount(BackendStandIn.Account(scene.Server, "admin@example.com").Email);
            admin.AdminRole = 1;
            admin.AdminRights = new[] { "content.test.*", "content.review" };
            AccountAuthentication authentication = scene.Manager.Authentication;

            // The hash is made on the client side from the email and password, the same hash the
            // server stores for the password (see the register test).
            var hash = scene.LoggedIn(done => authentication.AuthenticatePasswordHash(Email, BackendAPI.Authentication.GenerateUserPasswordHash(Email, "Pencil-Tree-42"), done))[0];
            Assert.Equal((true, Email), (hash.ok, hash.message));
            authentication.Deauthenticate();

            // Calls.Of is used rather than LoggedIn, because a refused login starts no
            // synchronisation to wait for. The message names the failed step, and the request
            // carries the server's error.
            var notAdmin = Calls.Of(done => authentication.AuthenticateAdminPassword(Email, "Pencil-Tree-42", done));
            Assert.Equal((false, "AUTHENTICATE", "UNAUTHORIZED_ACCESS"), (notAdmin.ok, notAdmin.message, notAdmin.request.Error));
            var asAdmin = scene.LoggedIn(done => authentication.AuthenticateAdminPassword("admin@example.com", "Pencil-Tree-42", done))[0];
            Assert.True(asAdmin.ok, asAdmin.message);
            // The admin rights are kept both in the account information and in the auto login
            // information.
            Assert.Equal(admin.AdminRights, scene.Manager.Information.AccountInformation.AdminRights);
            Assert.Equal(admin.AdminRights, scene.Manager.Information.AutoLoginInformation.AdminRights);
            authentication.Deauthenticate();

            // A refresh token is fetched straight from the API for this device, then handed to the
            // manager as if it had been stored earlier.
            var token = BackendStandIn.Done(BackendAPI.Authentication.Authenticate(Email, "Pencil-Tree-42", SystemInfo.deviceUniqueIdentifier, "Phone", "Phone model")).Response;
            var byToken = scene.LoggedIn(done => authentication.AuthenticateToken(Email, token, done))[0];
            Assert.Equal((true, Email), (byToken.ok, byToken.message));
            Assert.Equal(token.AccountId, scene.Manager.Information.AccountInformation.ID);
            authentication.Deauthenticate();
            // A token whose expiry lies in the past; this login must be refused with
            // TOKEN_EXPIRED.
            var expired = Utils.Json.Deserialize<BackendAPI.Authentication.RefreshToken>("{\"accountId\": 1, \"refreshToken\": \"old\", \"expire\": \"2020-01-01T00:00:00.000Z\"}");
            Assert.Equal((false, "TOKEN_EXPIRED"), Calls.Answer(done => authentication.AuthenticateToken(Email, expired, done)));
        }

        [Fact]
        public void AutoLoginUsesTheStoredFileAndOfflineAutoLoginNeedsTheSameEmailsAccount()
        {
            BackendStandIn.Account(scene.Server, Email);
            // A fresh folder holds no auto login data, so AutoLogin answers NO_AUTO_LOGIN.
            Assert.Equal((false, "NO_AUTO_LOGIN"), Calls.Answer(done => scene.Manager.Authentication.AutoLogin(done)));
            // The password login stores the data that the automatic logins after the restarts read
            // back.
            scene.Login(Email);

            scene.Restart();
            // AutoLogin returns true when it has found stored data and started; its result arrives
            // through the callback.
            Calls auto = scene.LoggedIn(done => Assert.True(scene.Manager.Authentication.AutoLogin(done)));
            Assert.Equal((true, Email), (auto[0].ok, auto[0].message));
            Assert.True(Session.DefaultSession.IsAccountSession);

            scene.Restart();
            var changes = new List<(string, bool)>();
            scene.Manager.Authentication.OnAccountChanged += (email, offline) => changes.Add((email, offline));
            // The offline auto login opens the account from the stored files: it raises the change
            // with offline true and keeps the key session as the default.
            var offline = Calls.Of(done => scene.Manager.Authentication.AutoLoginOffline(done));
            Assert.True(offline.ok);
            Assert.True(scene.Manager.Authentication.IsOffline);
            Assert.Equal(new[] { (Email, true) }, changes);
            Assert.Equal(Email, scene.Manager.Information.AccountInformation.Email);
            Assert.False(Session.DefaultSession.IsAccountSession);

            scene.Restart();
            // The stored account information now names another email, while the auto login data
            // still holds Email; the offline login must refuse this and stay online.
            File.WriteAllText(scene.File("AccountManager.AccountInformation.json"), "{\"id\": 9, \"email\": \"other@example.com\"}");
            var mismatch = Calls.Of(done => scene.Manager.Authentication.AutoLoginOffline(done));
            Assert.Equal((false, "ACCOUNT_EMAIL_MISMATCH"), (mismatch.ok, mismatch.message));
            Assert.False(scene.Manager.Authentication.IsOffline);
        }

        [Fact]
        public void AWrongPasswordASecondLoginWhileOneIsBusyAndOneAfterItIsOpenAreRefused()
        {
            BackendStandIn.Account(scene.Server, Email);
            var wrong = Calls.Of(done => scene.Manager.Authentication.AuthenticatePassword(Email, "Wrong-Pass-1", done));
            Assert.Equal((false, "AUTHENTICATE", "INVALID_LOGIN"), (wrong.ok, wrong.message, wrong.request.Error));
            Assert.Null(scene.Manager.Information.AccountInformation);

            (bool ok, string message) busy = default;
            Calls first = scene.LoggedIn(done =>
            {
                scene.Manager.Authentication.AuthenticatePassword(Email, "Pencil-Tree-42", done);
                // Right after the first call returns, and before its callback, the manager reports
                // that it is authenticating.
                Assert.True(scene.Manager.Authentication.IsAuthenticating);
                busy = Calls.Answer(second => scene.Manager.Authentication.AuthenticatePassword(Email, "Pencil-Tree-42", second));
            });
            Assert.True(first[0].ok);
            Assert.Equal((false, "ACCOUNT_SIGN_IN_BUSY"), busy);

            // LoggedIn returning does not prove the flag is already cleared, so the next attempt
            // waits for it. Only then does the attempt test the already-authenticated case instead
            // of the busy one.
            BackendStandIn.Until(() => !scene.Manager.Authentication.IsAuthenticating); // once the login has finished
            var again = Calls.Of(done => scene.Manager.Authentication.AuthenticatePassword(Email, "Pencil-Tree-42", done));
            Assert.Equal((false, "ACCOUNT_ALREADY_AUTHENTICATED"), (again.ok, again.message));
        }

        [Fact]
        public void RegisterForgotPasswordAndPasswordChangeGoToTheBackend()
        {
            AccountManager manager = scene.Manager;
            var registered = Calls.Of(done => manager.Register(Email, "Pencil-Tree-42", done));
            Assert.True(registered.ok, registered.message);
            Account account = scene.Server.State.FindAccount(Email);
            // The server stores exactly the hash that the client library computes from the email
            // and password.
            Assert.Equal(BackendAPI.Authentication.GenerateUserPasswordHash(Email, "Pencil-Tree-42"), account.PasswordHash);
            Assert.Equal((false, "PASSWORD_TOO_SHORT"), Calls.Answer(done => manager.Register("noa@example.com", "abc", done)));
            Assert.Equal((false, "ACCOUNT_EMAIL_USED"), Calls.Answer(done => manager.Register(Email, "Pencil-Tree-42", done)));

            // The reset mail is the last one in the outbox.
            Assert.True(Calls.Of(done => manager.ForgotPassword(Email, done)).ok);
            Assert.Equal("reset password", scene.Server.State.Outbox.Last().Subject);

            // The first mail to Email is taken as the registration's verification mail; its
            // account id and key verify the account before the login and password change.
            Mail verify = scene.Server.State.Outbox.First(m => m.To == Email);
            BackendStandIn.Done(BackendAPI.Accounts.VerifyAccount(Session.DefaultSession, verify.AccountId.ToString(), verify.Key));
            scene.Login(Email);
            var changed = Calls.Of(done => manager.PasswordChange("Pencil-Tree-42", "River-Stone-77", done));
            Assert.True(changed.ok, changed.message);
            Assert.Equal(BackendAPI.Authentication.GenerateUserPasswordHash(Email, "River-Stone-77"), account.PasswordHash);
            // After the change, the old password is refused.
            var stale = Calls.Of(done => manager.PasswordChange("Pencil-Tree-42", "Cloud-Lamp-19", done));
            Assert.Equal((false, "ACCOUNT_PASSWD_INVALID"), (stale.ok, stale.message));
        }

        [Fact]
        public void PromoCodesAndReloadsStoreTheSubscriptionAndCoursesWhichOfflineReadsBackAfterARestart()
        {
            BackendStandIn.Account(scene.Server, Email);
            scene.Login(Email);
            AccountPersistence information = scene.Manager.Information;
            int subscriptionChanges = 0;
            information.OnSubscriptionInformationChanged += () => subscriptionChanges++;

            scene.Server.State.AddPromoCode("VIPMONTH1", 2, 1, 30, 0, 100);
            scene.Server.State.AddPromoCode("COURSE101", 0, 0, 90, 101, 100);
            Assert.True(Calls.Of(done => scene.Manager.SendPromoCode("VIPMONTH1", done)).ok);
            Assert.Equal(SubscriptionType.VIP, information.SubscriptionInformation.Type);
            // A window of one day on each side of thirty days, since the expiry comes from the
            // server's UTC clock and is compared here with local time.
            Assert.InRange(information.SubscriptionInformation.ExpireDate, DateTime.Now.AddDays(29), DateTime.Now.AddDays(31));
            Assert.Equal(1, subscriptionChanges);
            var course = Calls.Of(done => scene.Manager.SendPromoCode("COURSE101", done));
            // The request is cast to read the activation result, which names course 101.
            Assert.True(course.request is APIRequest<PromoCode.PromoCodeActivationResult> activation && activation.Response.CourseMid == 101);
            Assert.Equal(new[] { "101" }, information.PurchasedCoursesInformation.PurchasedCourses.Keys);
            var unknown = Calls.Of(done => scene.Manager.SendPromoCode("NOPE12345", done));
            Assert.Equal((false, "PROMOCODE_NOT_FOUND"), (unknown.ok, unknown.message));
            // A failed code leaves the subscription as it was.
            Assert.Equal(SubscriptionType.VIP, information.SubscriptionInformation.Type);

            // Bought elsewhere: the reloads take the account's subscription and courses from the server.
            Account account = scene.Server.State.FindAccount(Email);
            // VIP has expired, Standard has ten days left, course 202 is still valid and course
            // 303 has expired, so the reloads should give Standard and the courses 101 and 202.
            account.VipExpiry = DateTime.UtcNow.AddDays(-1);
            account.StandardExpiry = DateTime.UtcNow.AddDays(10);
            account.PurchasedCourses["202"] = DateTime.UtcNow.AddDays(5);
            account.PurchasedCourses["303"] = DateTime.UtcNow.AddDays(-5);
            Assert.True(Calls.Of(done => scene.Manager.ReloadSubscriptionInformation(done)).ok);
            Assert.Equal(SubscriptionType.Standard, information.SubscriptionInformation.Type);
            Assert.True(Calls.Of(done => scene.Manager.ReloadCoursesInformation(done)).ok);
            // 303 is dropped because it has expired. The keys are sorted because the dictionary's
            // order is not part of what is checked.
            Assert.Equal(new[] { "101", "202" }, information.PurchasedCoursesInformation.PurchasedCourses.Keys.OrderBy(k => k));

            scene.Restart();
            // After the restart, only the stored files can supply the subscription and courses
            // checked below.
            Assert.True(Calls.Of(done => scene.Manager.Authentication.AutoLoginOffline(done)).ok);
            information = scene.Manager.Information;
            Assert.Equal(SubscriptionType.Standard, information.SubscriptionInformation.Type);
            Assert.InRange(information.SubscriptionInformation.ExpireDate, DateTime.Now.AddDays(9), DateTime.Now.AddDays(11));
            Assert.Equal(new[] { "101", "202" }, information.PurchasedCoursesInformation.PurchasedCourses.Keys.OrderBy(k => k));
            Assert.Equal(account.Id, information.AccountInformation.ID);
            var changes = new List<(string, bool)>();
            scene.Manager.Authentication.OnAccountChanged += (e, o) => changes.Add((e, o));
            scene.Manager.Authentication.Deauthenticate(); // logging out of an offline login tells the listeners
            Assert.Equal(new[] { (string.Empty, false) }, changes);
        }

        [Fact]
        public void AccountProfilesAreCreatedEditedAndDeletedOnTheServerAndEachAnswersItsCallback()
        {
            BackendStandIn.Account(scene.Server, Email);
            scene.Login(Email);
            AccountProfiles profiles = scene.Manager.Profiles;
            int profilesChanged = 0;
            var onServerAtChange = new List<int>();
            // The server's profile count is recorded at each change, which shows when each change
            // is raised compared with the server's work.
            profiles.OnProfilesChanged += () => { onServerAtChange.Add(scene.Server.State.Profiles.Count); profilesChanged++; };
            ProfilesData data = scene.Store.Data;
            // A local profile under id 50 serves as the data for every account profile call below.
            data.SetProfileName(50, "Ari");
            data.SetAgeYears(50, 2018);
            data.SetCharacterIndex(50, 2);

            var created = new Calls();
            profiles.CreateAccountProfile(data.GetProfileData(50), created.ProfileCallback);
            Assert.True(created[0].ok);
            Profile onServer = scene.Server.State.Profiles[int.Parse(created[0].message)];
            // No gender was set locally, and the server received Male.
            Assert.Equal(("Ari", 2018, (int)UserProfiles.Gender.Male, 2), (onServer.Name, onServer.YearOfBirth, onServer.Gender, onServer.Avatar));

            data.SetProfileName(50, "Aria");
            // Local gender 1 reaches the server as Female, as the next assert shows.
            data.SetGender(50, 1);
            var edited = new Calls();
            profiles.EditAccountProfile(onServer.Id, data.GetProfileData(50), edited.ProfileCallback);
            Assert.Equal((true, onServer.Id.ToString()), (edited[0].ok, edited[0].message));
            Assert.Equal(("Aria", (int)UserProfiles.Gender.Female), (onServer.Name, onServer.Gender));
            var editUnknown = new Calls();
            profiles.EditAccountProfile(999, data.GetProfileData(50), editUnknown.ProfileCallback);
            Assert.Equal((false, "PROFILE_NOT_FOUND"), (editUnknown[0].ok, editUnknown[0].request.Error));

            var deleted = new Calls();
            // One deletion call answers once for each id. Id 999 is unknown and fails while the
            // real one succeeds, and the answers can come in either order.
            profiles.DeleteAccountProfile(new[] { onServer.Id, 999 }, deleted.ProfileCallback);
            var answers = new[] { deleted[0], deleted[1] }.ToDictionary(c => c.message, c => c.ok);
            Assert.Equal(new Dictionary<string, bool> { [onServer.Id.ToString()] = true, ["999"] = false }, answers);
            Assert.Empty(scene.Server.State.Profiles);

            // With a limit of zero, the server's count check refuses any new profile.
            scene.Server.State.Settings["maxProfiles"] = 0;
            var refused = new Calls();
            profiles.CreateAccountProfile(data.GetProfileData(50), refused.ProfileCallback);
            Assert.Equal((false, "PROFILE_LIMIT_EXHAUSTED"), (refused[0].ok, refused[0].request.Error));
            BackendStandIn.Until(() => Volatile.Read(ref profilesChanged) >= 3); // each operation calls back, then tells
            Assert.Equal(3, profilesChanged);
            // The counts 1, 1 and 0 match the states after the creation, the edit and the
            // deletion. The failed edit and the refused creation raise no change of their own.
            Assert.Equal(new[] { 1, 1, 0 }, onServerAtChange); // a deletion tells once the server has deleted

            scene.Manager.Authentication.Deauthenticate();
            var noAccount = new Calls();
            profiles.CreateAccountProfile(data.GetProfileData(50), noAccount.ProfileCallback);
            // After the logout there is no account, so creating an account profile fails.
            Assert.False(noAccount[0].ok);
        }
    }
}
