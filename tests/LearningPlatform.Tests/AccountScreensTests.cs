/*
 * Builds the account and profile screens of the Unity app in an isolated scene and drives their
 * handlers. The checks look at the in-process backend Server's state, the profile store and the UI
 * objects. AccountScreens resets the shared static state (library, profile records, language,
 * singletons, network flags) and boots CommonUI while its root is inactive, so every component's
 * fields are set before it wakes. Its Screen<T> helper fills a screen's serialized fields by
 * reflection, and its entry helpers read, tap and hold the four profile slots a screen lists. Each
 * test builds one AccountScreens through Ui(), and the test class disposes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Accounts;
using AppSystem;
using ApplicationUI;
using BackendAPI;
using LearningLibrary;
using LearningPath;
using LibraryContent.Database;
using LibraryProgression;
using Localization;
using Profiles;
using Screens;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using AccountScreen = ApplicationUI.Account;
using Server = BackendServer.Server;

namespace LearningPlatform.Tests
{
    /// <summary>
    /// 022's account and profile screens as their scenes hold them, over the backend stand-in: CommonUI with its loading
    /// overlay, one-button notice, screen navigation and NetworkManager; each screen's serialized fields holding the
    /// scene's objects (texts, input fields, toggles, popups, sprites).
    /// </summary>
    sealed class AccountScreens : IDisposable
    {
        /// <summary>
        /// Every helper that makes the account or signs in uses these credentials. The registration
        /// test shows this password passes the app's password policy, since signing up with it
        /// gives the PROFILE_REGISTER notice.
        /// </summary>
        public const string Email = "noa@example.com", Password = "Pencil-Tree-42";
        /// <summary>
        /// Server, Store and the account manager are all reached through this object, and Dispose
        /// disposes it at the end of a test.
        /// </summary>
        public readonly AccountScene Accounts = new AccountScene();
        /// <summary>
        /// Tests read activeSelf on these two objects, which UserNotice and OverlayLoading get as
        /// their popups, to tell whether a notice or the loading overlay is showing.
        /// </summary>
        public GameObject NoticePopup, LoadingPopup;
        public Text NoticeTitle;
        /// <summary>
        /// An inactive parent, so the entry templates built by ProfileItem stay inactive in the
        /// hierarchy and their own components never run.
        /// </summary>
        readonly GameObject prefabs;

        /// <summary>
        /// Pass store as true only where a test needs a payment store; the purchase test is the
        /// only caller that does.
        /// </summary>
        public AccountScreens(bool store = false)
        {
            Library.Restart(false);
            ProfileRecords.Clear();
            if (store) PaymentTests.NewStore();
            LanguageLoader.SetLanguage("en");
            // Instance references left by an earlier test are cleared before the new
            // NetworkManager and ScreenNavigationHelper are added below.
            NetworkManager.Instance = null;
            ScreenNavigationHelper.Instance = null;
            // With both flags on, the screens take their online path; the parental gate test later
            // turns BackendAccessAvailable off to reach the no-connection notice.
            AppStateVariables.NetworkAccessAvailable = AppStateVariables.BackendAccessAvailable = true;
            // Gets its own root object, outside CommonUI, and is added before any screen can send
            // a request.
            Boot.Add(new GameObject("Backend Callbacks Invoker"), typeof(BackendCallbacksInvoker));
            prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);

            var root = new GameObject("CommonUI");
            // The root stays inactive while the children are added. Unity wakes components on an
            // inactive object only once it becomes active, so the field values passed to Boot.Add
            // are in place before then.
            root.SetActive(false);
            // Parents each child under root, so all of them become active together when root does.
            GameObject Child(string name, params Type[] types) { var go = new GameObject(name, types); go.transform.SetParent(root.transform); return go; }
            LoadingPopup = Child("Loading Popup");
            NoticePopup = Child("One Button Popup");
            NoticeTitle = Child("Title", typeof(Text)).GetComponent<Text>();
            // Each tuple names a private field and the value Boot.Add stores in it. The four
            // components built here are then handed to CommonUI's loading, notice, navigation and
            // network fields.
            Component loading = Boot.Add(Child("Loading"), typeof(OverlayLoading), ("loadingPopup", LoadingPopup));
            Component notice = Boot.Add(Child("Notice"), typeof(UserNotice), ("oneButtonPopup", NoticePopup), ("oneButtonTitle", NoticeTitle));
            Component navigation = Boot.Add(Child("Navigation"), typeof(ScreenNavigationHelper));
            Component network = Boot.Add(Child("Network"), typeof(NetworkManager));
            Boot.Add(root, typeof(CommonUI), ("loading", loading), ("notice", notice), ("navigation", navigation), ("network", network));
            root.SetActive(true);
            // One frame lets the newly active components start before any test touches them.
            Engine.Frame();
        }

        public Server Server { get { return Accounts.Server; } }

        public ProfilesManager Store { get { return Accounts.Store; } }

        /// <summary>Runs frames until the notice shows, closes it as its button does and gives its text.</summary>
        public string Notice()
        {
            // Boot.FramesUntil gives false if the popup never appears, and the assert then fails
            // with the message "no notice".
            Assert.True(Boot.FramesUntil(() => NoticePopup.activeSelf), "no notice");
            // Hiding the popup matters for the next call: Notice then waits for the next notice,
            // instead of returning at once because the popup is still up.
            NoticePopup.SetActive(false);
            return NoticeTitle.text;
        }

        /// <summary>
        /// A screen component with its serialized fields holding blank scene objects of their types (an input field
        /// or button with its image, a popup object, two of each in arrays, five character sprites), and the fields given.
        /// </summary>
        public static T Screen<T>(string name, params (string field, object value)[] fields) where T : Component
        {
            // Collects blank values only for fields the caller did not give. For example, passing
            // ("selectItemParent", list) leaves that field out of the blanks, and the list object
            // fills it instead.
            var all = new List<(string, object)>();
            // DeclaredOnly limits this to fields the screen type itself declares; inherited fields
            // are not filled.
            foreach (FieldInfo field in typeof(T).GetFields(Boot.Fields | BindingFlags.DeclaredOnly))
            {
                // Blank gives null for types it cannot build, and such fields keep whatever the
                // component gives them.
                object blank = Serialized(field) && !fields.Any(f => f.field == field.Name) ? Blank(field.FieldType, field.Name) : null;
                if (blank != null) all.Add((field.Name, blank));
            }
            // The blanks come first and the caller's pairs last.
            return (T)Boot.Add(new GameObject(name), typeof(T), all.Concat(fields).ToArray());
        }

        static bool Serialized(FieldInfo field)
        {
            // A field counts as serialized if it is public or carries [SerializeField], is an
            // instance field, and holds a reference type other than string or a delegate. Arrays
            // are reference types, so array fields are filled too.
            return (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsStatic && !field.FieldType.IsValueType
                && field.FieldType != typeof(string) && !typeof(Delegate).IsAssignableFrom(field.FieldType);
        }

        /// <summary>
        /// Builds a value recursively. Unity objects become fresh GameObjects or components, arrays
        /// get fresh elements, and plain [Serializable] classes get their own serialized fields
        /// filled.
        /// </summary>
        static object Blank(Type type, string name)
        {
            if (type == typeof(GameObject)) return new GameObject(name);
            if (type == typeof(Transform)) return new GameObject(name).transform;
            if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            // This check has to come before the general Component case, because a Selectable is
            // also a Component. The Image added alongside gives the button or input field a
            // graphic, as it has in a scene.
            if (typeof(Selectable).IsAssignableFrom(type)) return new GameObject(name, typeof(Image), type).GetComponent(type);
            if (typeof(Component).IsAssignableFrom(type)) return new GameObject(name, type).GetComponent(type);
            if (type.IsArray)
            {
                // Sprite arrays get five elements and any other array gets two. For example,
                // GameObject[] subscriptionActives becomes "subscriptionActives 0" and
                // "subscriptionActives 1", the two indices the tests read, and a character sprite
                // array takes indices 0 to 4, covering OnCharacterChoice(4).
                Array array = Array.CreateInstance(type.GetElementType(), type.GetElementType() == typeof(Sprite) ? 5 : 2);
                // Every element is a separate blank object, named after the field and its index.
                for (int i = 0; i < array.Length; i++) array.SetValue(Blank(type.GetElementType(), name + " " + i), i);
                return array;
            }
            // Other Unity object types and non-serializable classes give null, so Screen leaves
            // those fields unset.
            if (!type.IsSerializable || typeof(UnityEngine.Object).IsAssignableFrom(type)) return null;
            // Passing true allows a non-public parameterless constructor. This is how each entry
            // of a payment array gets its priceText, priceButton and blockImage.
            object value = Activator.CreateInstance(type, true);
            // Unlike Screen, there is no DeclaredOnly here, so fields the nested class inherits
            // are filled as well.
            foreach (FieldInfo field in type.GetFields(Boot.Fields))
            {
                object blank = Serialized(field) ? Blank(field.FieldType, field.Name) : null;
                if (blank != null) field.SetValue(value, blank);
            }
            return value;
        }

        /// <summary>
        /// The account screen, its first subscription button selling the store's monthly subscription and its first
        /// course button the course "course.101" (the content database's first course).
        /// </summary>
        public AccountScreen Account()
        {
            GameObject screen = new GameObject("Account Screen");
            // The parent is inactive while the payment entries are filled in. Activating it at the
            // end lets the Account component start with the product ids already set.
            screen.SetActive(false);
            AccountScreen account = Screen<AccountScreen>("Account");
            account.transform.SetParent(screen.transform);
            // paymentUIs holds two blank entries, since it is not a sprite array; only the first
            // is configured.
            object subscription = ((Array)Boot.Get<object>(account, "paymentUIs")).GetValue(0);
            Boot.Set(subscription, "productID", "subscription.standard.month");
            Boot.Set(subscription, "type", SubscriptionType.Standard);
            object course = ((Array)Boot.Get<object>(account, "paymentIndividualUIs")).GetValue(0);
            Boot.Set(course, "productID", "course.101");
            // The purchase test checks the course payment's courseMid against this id.
            Boot.Set(course, "courseID", Library.Db.GetAllSubjects()[0].Courses[0].ID);
            screen.SetActive(true);
            return account;
        }

        /// <summary>
        /// Reads a field of a field. For example, Part&lt;InputField&gt;(screen, "signInPopup",
        /// "email") reads the screen's signInPopup object and then that object's email input.
        /// </summary>
        public static T Part<T>(object owner, string group, string field)
        {
            return Boot.Get<T>(Boot.Get<object>(owner, group), field);
        }

        /// <summary>
        /// The profile entry prefab of the profile screens: "On", a button holding the entry's picture, gender icon,
        /// name, delete mark and selection mark and the long-press component; "Off", an empty slot.
        /// </summary>
        public GameObject ProfileItem(Type longPress)
        {
            // The child names and nesting here are the paths that Listed, Tap and Hold look up,
            // such as "On/ItemBG/GenderIcon/Name", so renaming a child breaks those helpers.
            var item = new GameObject("Profile Item");
            item.transform.SetParent(prefabs.transform);
            var on = new GameObject("On", typeof(Image), typeof(Button));
            on.transform.SetParent(item.transform);
            new GameObject("Off").transform.SetParent(item.transform);
            var background = new GameObject("ItemBG");
            background.transform.SetParent(on.transform);
            var gender = new GameObject("GenderIcon", typeof(Image));
            gender.transform.SetParent(background.transform);
            new GameObject("Name", typeof(Text)).transform.SetParent(gender.transform);
            var main = new GameObject("MainIcon", typeof(Image));
            main.transform.SetParent(background.transform);
            new GameObject("DeleteIcon", typeof(Image)).transform.SetParent(main.transform);
            new GameObject("SelectImage").transform.SetParent(background.transform);
            // Kids screens get ProfileButton and parent screens get ParentProfileButton. Hold
            // finds this component as the pointer-down handler on "On".
            on.AddComponent(longPress);
            return item;
        }

        /// <summary>An entry of a profile screen's last listing of four (the entries it replaced go at the frame's end).</summary>
        static Transform Entry(GameObject list, int index)
        {
            // Counts back from the last child. With eight children, four old ones not yet
            // destroyed and four new ones, index 1 gives child 8 − 4 + 1 = 5.
            return list.transform.GetChild(list.transform.childCount - 4 + index);
        }

        /// <summary>The entries a profile screen lists: each one's name, or null for an empty slot.</summary>
        public static string[] Listed(GameObject list)
        {
            // Always gives four slots. A slot whose "On" child is active yields the name text; any
            // other slot yields null. For example, an account with two profiles gives two names
            // followed by two nulls.
            return Enumerable.Range(0, 4).Select(i => Entry(list, i))
                .Select(item => item.Find("On").gameObject.activeSelf ? item.Find("On/ItemBG/GenderIcon/Name").GetComponent<Text>().text : null).ToArray();
        }

        /// <summary>Taps a listed profile's entry.</summary>
        public static void Tap(GameObject list, int index)
        {
            // A new PointerEventData defaults to the left button, which Button needs before it
            // invokes its onClick.
            Entry(list, index).Find("On").GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
        }

        /// <summary>Holds a finger on a listed profile's entry for the time given.</summary>
        public static void Hold(GameObject list, int index, float seconds)
        {
            GameObject on = Entry(list, index).Find("On").gameObject;
            var press = new PointerEventData(EventSystem.current);
            // The press goes to the entry's pointer-down handler, not to its Button's click.
            MonoBehaviour button = on.GetComponents<MonoBehaviour>().Single(c => c is IPointerDownHandler);
            ((IPointerDownHandler)button).OnPointerDown(press);
            // Time.time only moves forward as frames run, so frames run until the held time has
            // passed before the release is sent. The tests hold for 0.5 s and expect no mode
            // change, then for 1.1 s and expect delete mode.
            float end = Time.time + seconds;
            while (Time.time < end) Engine.Frame();
            ((IPointerUpHandler)button).OnPointerUp(press);
        }

        /// <summary>
        /// The account registered, verified and logged in on another device, and its profiles made there, as the
        /// backend had them before the app starts (their requests answer on their own threads).
        /// </summary>
        public void AccountMade(params string[] profiles)
        {
            Configuration.InvokeCallbacksOnMainThread = false;
            Session account = BackendStandIn.Account(Server, Email);
            // Profile i is born in 2017 + i with avatar i. For example, the second name gives a
            // profile born in 2018 with avatar 1.
            for (int i = 0; i < profiles.Length; i++) BackendStandIn.Done(UserProfiles.CreateProfile(account, profiles[i], 2017 + i, UserProfiles.Gender.Female, i));
            // Turned back on, so requests the app itself sends later answer through frames.
            Configuration.InvokeCallbacksOnMainThread = true;
        }

        /// <summary>Logs in with the account's password as the app's login does, and runs frames until its profiles are in.</summary>
        public void LogIn(int profiles)
        {
            // No callback is passed; success is seen only through the wait on the next line.
            Accounts.Manager.Authentication.AuthenticatePassword(Email, Password, null);
            // profiles is the number of profiles the account should list once synchronised, for
            // example LogIn(2) after AccountMade with two names.
            Assert.True(Boot.FramesUntil(() => Session.DefaultSession.IsAccountSession && Store.Listing.Profiles.Count() == profiles));
        }

        public void Dispose()
        {
            Accounts.Dispose();
            // The flag that AccountMade turns on is turned off again, so the next test does not
            // start with it on.
            Configuration.InvokeCallbacksOnMainThread = false;
        }
    }

    /// <summary>
    /// Tests in the same xUnit collection run one at a time. These share the engine,
    /// Session.DefaultSession and other static state.
    /// </summary>
    [Collection("Engine")]
    public class AccountScreensTests : IDisposable
    {
        const string Email = AccountScreens.Email, Password = AccountScreens.Password;
        /// <summary>
        /// Stays null in a test that never calls Ui, which is why Dispose uses a null check.
        /// </summary>
        AccountScreens ui;

        AccountScreens Ui(bool store = false)
        {
            return ui = new AccountScreens(store);
        }

        public void Dispose()
        {
            ui?.Dispose();
            // Clears the platform variable that the purchase test sets, so later tests do not see
            // it.
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
        }

        static void SignIn(AccountScreen screen, string email, string password)
        {
            AccountScreens.Part<InputField>(screen, "signInPopup", "email").text = email;
            AccountScreens.Part<InputField>(screen, "signInPopup", "password").text = password;
            // Only the fields are filled here. The result arrives later, as a notice or as a
            // session seen after frames run.
            screen.OnLogin();
        }

        static void SignUp(AccountScreen screen, string email, string password, string again)
        {
            AccountScreens.Part<InputField>(screen, "signUpPopup", "email").text = email;
            AccountScreens.Part<InputField>(screen, "signUpPopup", "password").text = password;
            AccountScreens.Part<InputField>(screen, "signUpPopup", "reEnterPassword").text = again;
            // Unless the screen refuses the input itself, the registration reaches the backend,
            // which answers with a notice and a verification mail.
            screen.OnRegister();
        }

        static bool LoggedIn(AccountScreen screen)
        {
            // Needs both an account session and the account email shown on the main panel; a
            // session alone is not enough.
            return Session.DefaultSession.IsAccountSession && AccountScreens.Part<Text>(screen, "main", "email").text == Email;
        }

        void Verify(string email)
        {
            // Takes the newest mail sent to that address. Last throws if there is none, so a
            // registration that never reached the server fails here.
            BackendServer.Mail mail = ui.Server.State.Outbox.Last(m => m.To == email);
            // Confirms the account with that mail's account id and key, as a verification link
            // would.
            BackendStandIn.Done(BackendAPI.Accounts.VerifyAccount(Session.DefaultSession, mail.AccountId.ToString(), mail.Key));
        }

        [Fact]
        public void TheAccountScreenRegistersLogsInRefusingAWrongPasswordTakesAPromoCodeResetsAndChangesThePasswordAndLogsOutToAGuest()
        {
            AccountScreen screen = Ui().Account();
            // Before any login, the sign popup is showing and the main button reads "Log in".
            Assert.True(Boot.Get<GameObject>(screen, "signPopupObject").activeSelf);
            Assert.Equal("Log in", AccountScreens.Part<Text>(screen, "main", "loginCheck").text);

            SignUp(screen, Email, Password, Password);
            Assert.Equal("PROFILE_REGISTER".LT(), ui.Notice());
            // The account can log in only once this mail has been confirmed.
            Verify(Email);

            SignIn(screen, Email, "Pencil-Tree-43");
            Assert.Equal("The e-mail address or the password is wrong.", ui.Notice());
            // A refused password leaves the session as a guest session.
            Assert.False(Session.DefaultSession.IsAccountSession);
            AccountScreens.Part<InputField>(screen, "signInPopup", "email").text = Email;
            // Forgot password reads only the sign-in email field, so the password field is left as
            // the wrong attempt set it.
            screen.OnForgotPassword();
            Assert.Equal("FORGOT_PASSWORD".LT(), ui.Notice());
            Assert.NotNull(ui.Server.State.FindAccount(Email).PasswordResetKey);

            // Asking for a reset does not change the password: the old one still signs in.
            SignIn(screen, Email, Password);
            Assert.True(Boot.FramesUntil(() => LoggedIn(screen)));
            Assert.Equal("Log out", AccountScreens.Part<Text>(screen, "main", "loginCheck").text);
            Assert.False(Boot.Get<GameObject>(screen, "signPopupObject").activeSelf);

            ui.Server.State.AddPromoCode("SPRING026", 1, 1, 30, 0, 1);
            // The code is typed in lower case and is still taken.
            AccountScreens.Part<InputField>(screen, "main", "promoCode").text = "spring026";
            screen.OnSendPromocode();
            Assert.StartsWith("All of Learn to Read is open until ", ui.Notice());
            GameObject[] subscribed = AccountScreens.Part<GameObject[]>(screen, "main", "subscriptionActives");
            // The blank subscriptionActives pair stands for the inactive and active states; a
            // subscription turns index 1 on and index 0 off.
            Assert.True(Boot.FramesUntil(() => subscribed[1].activeSelf && !subscribed[0].activeSelf));
            int courses = Library.Db.GetAllSubjects()[0].Courses.Length;
            // The second subscription text shows the first subject's course count. For example, a
            // subject with 10 courses gives "10 courses".
            Assert.Equal(courses + " courses", AccountScreens.Part<Text[]>(screen, "main", "subscription")[1].text);
            Assert.Equal(SubscriptionType.Standard, ui.Accounts.Manager.Information.SubscriptionInformation.Type);

            AccountScreens.Part<InputField>(screen, "passwordChangePopup", "currentPassword").text = Password;
            AccountScreens.Part<InputField>(screen, "passwordChangePopup", "newPassword").text = "Paper-Cloud-77";
            AccountScreens.Part<InputField>(screen, "passwordChangePopup", "reEnterPassword").text = "Paper-Cloud-77";
            // After a password change the app logs out; the next wait sees the session end and the
            // email text clear.
            screen.OnPasswordChange();
            Assert.Equal("PASSWORD_CHANGE_FINISH".LT(), ui.Notice());
            Assert.True(Boot.FramesUntil(() => !Session.DefaultSession.IsAccountSession && AccountScreens.Part<Text>(screen, "main", "email").text == ""));
            // The server stores a hash derived from the email and the new password, so the same
            // call with the same inputs must match it.
            Assert.Equal(BackendAPI.Authentication.GenerateUserPasswordHash(Email, "Paper-Cloud-77"), ui.Server.State.FindAccount(Email).PasswordHash);
            // Logging out falls back to the guest profile.
            Assert.Equal("Guest", ui.Store.Data.GetProfileData(ui.Store.Selection.SelectedProfile).Name);
            Assert.True(Boot.Get<GameObject>(screen, "signPopupObject").activeSelf);

            SignIn(screen, Email, "Paper-Cloud-77");
            Assert.True(Boot.FramesUntil(() => LoggedIn(screen)));
            screen.OnShowSignPopup(); // the login button, showing "Log out"
            Assert.False(Session.DefaultSession.IsAccountSession);
            Assert.Null(ui.Accounts.Manager.Information.AccountInformation);
            Assert.Equal("Guest", ui.Store.Data.GetProfileData(ui.Store.Selection.SelectedProfile).Name);
            Assert.Equal("Log in", AccountScreens.Part<Text>(screen, "main", "loginCheck").text);
        }

        [Fact]
        public void AfterFiveWrongPasswordsTheLoginIsLockedAndTheNoticeSaysSo()
        {
            AccountScreen screen = Ui().Account();
            // Makes the account with no profiles, without going through the screen.
            ui.AccountMade();
            for (int i = 0; i < 5; i++)
            {
                SignIn(screen, Email, "Pencil-Tree-43");
                // Each of the first five wrong passwords gets the ordinary invalid-login notice.
                Assert.Equal("INVALID_LOGIN".LT(), ui.Notice());
            }
            SignIn(screen, Email, Password);
            // After five failures even the right password is refused, with the lock message, and
            // no session starts.
            Assert.Equal("Too many wrong passwords. Please try again later.", ui.Notice());
            Assert.False(Session.DefaultSession.IsAccountSession);
        }

        [Fact]
        public void RegisteringChecksTheFieldsAndThePasswordPolicyBeforeAskingTheBackend()
        {
            AccountScreen screen = Ui().Account();
            // Each case breaks one rule: empty email, empty password, passwords that differ, too
            // short, whitespace, repeated characters, and a password close to the email. Each has
            // its localized notice.
            var cases = new[]
            {
                ("", Password, Password, "EMAIL_EMPTY"),
                (Email, "", "", "PASSWORD_EMPTY"),
                (Email, Password, "Pencil-Tree-24", "PASSWORD_NOMATCHING"),
                (Email, "Pen-1", "Pen-1", "PASSWORD_TOO_SHORT"),
                (Email, "Pencil Tree 42", "Pencil Tree 42", "PASSWORD_HAS_WHITESPACE"),
                (Email, "Paaaaper-42", "Paaaaper-42", "PASSWORD_REPEATED_CHARACTERS"),
                (Email, "noa@example.con", "noa@example.con", "PASSWORD_SIMILAR"),
            };
            foreach (var (email, password, again, error) in cases)
            {
                SignUp(screen, email, password, again);
                Assert.Equal(error.LT(), ui.Notice());
            }
            // None of the cases reached the backend, since no account with this email exists
            // afterwards.
            Assert.Null(ui.Server.State.FindAccount(Email));
        }

        [Fact]
        public void BuyingTheSubscriptionOrACourseStartsAPaymentThatTheStoreDeclinesAndGrantsNothing()
        {
            // Set before the store and the screen are made; Dispose clears it.
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Android");
            AccountScreen screen = Ui(store: true).Account();
            ui.AccountMade();
            SignIn(screen, Email, Password);
            Assert.True(Boot.FramesUntil(() => LoggedIn(screen)));
            Payment.Payment store = Payment.Payment.Instance;
            object subscription = ((Array)Boot.Get<object>(screen, "paymentUIs")).GetValue(0);
            // Prices and buttons are only checked once the screen marks its payment UI as
            // initialized.
            Assert.True(Boot.FramesUntil(() => Boot.Get<bool>(screen, "paymentInitializedUI")));
            Assert.Equal(store.GetProductPrice("subscription.standard.month"), Boot.Get<Text>(subscription, "priceText").text);
            Assert.True(Boot.Get<ButtonSound>(subscription, "priceButton").interactable);
            Assert.False(Boot.Get<GameObject>(subscription, "blockImage").activeSelf);

            screen.OnBuyTicket(0);
            // OnBuyTicket(0) buys the subscription set up by Account(). The wait needs one payment
            // on the server and the screen's ticketBuy flag cleared.
            Assert.True(Boot.FramesUntil(() => ui.Server.State.Payments.Count == 1 && !Boot.Get<bool>(screen, "ticketBuy")));
            screen.OnBuyTicket2(0);
            // OnBuyTicket2(0) buys the course entry. The second payment, ticketBuy cleared and the
            // loading overlay gone mark the end of that purchase.
            Assert.True(Boot.FramesUntil(() => ui.Server.State.Payments.Count == 2 && !Boot.Get<bool>(screen, "ticketBuy") && !ui.LoadingPopup.activeSelf));

            BackendServer.Payment[] payments = ui.Server.State.Payments.Values.ToArray();
            Assert.Equal((1, 1, 0), ((int)payments[0].Order["subscriptionType"], (int)payments[0].Order["subscriptionPeriod"], (int)payments[0].Order["courseMid"]));
            // The course payment carries the course id that Account() put into the first course
            // entry.
            Assert.Equal(Library.Db.GetAllSubjects()[0].Courses[0].ID, (int)payments[1].Order["courseMid"]);
            // Both payments stay "started": the store declined, so neither order was completed.
            Assert.All(payments, p => Assert.Equal("started", p.Status));
            Assert.False(store.IsProductPurchased("subscription.standard.month") || store.IsProductPurchased("course.101"));
            Assert.Equal(SubscriptionType.None, ui.Accounts.Manager.Information.SubscriptionInformation.Type);
            Assert.Empty(ui.Accounts.Manager.Information.PurchasedCoursesInformation.PurchasedCourses);
            GameObject[] subscribed = AccountScreens.Part<GameObject[]>(screen, "main", "subscriptionActives");
            // With nothing granted, the inactive subscription state is still the one shown.
            Assert.True(subscribed[0].activeSelf && !subscribed[1].activeSelf);
        }

        [Fact]
        public void APurchasedCourseCountsWhileItRunsAndAnActiveSubscriptionCountsTheFirstSubjectsCoursesOnce()
        {
            Ui();
            Course[] first = Library.Db.GetAllSubjects()[0].Courses;
            DateTime later = DateTime.UtcNow.AddDays(30), earlier = DateTime.UtcNow.AddDays(-1);
            // Builds purchase information keyed by course id as a string, each with its end date.
            PurchasedCoursesInformation Courses(params (int id, DateTime end)[] courses)
            {
                var info = new PurchasedCoursesInformation();
                foreach (var (id, end) in courses) info.PurchasedCourses[id.ToString()] = end;
                return info;
            }

            // With no information at all, the count is zero.
            Assert.Equal(0, AccountScreen.PurchasedCourseCount(null, null));
            // Only the course that is still running counts; the one that ended a day ago does not,
            // so the result is 1.
            Assert.Equal(1, AccountScreen.PurchasedCourseCount(new SubscriptionInformation(SubscriptionType.None, later), Courses((first[0].ID, later), (first[1].ID, earlier))));
            // An expired subscription with no courses counts nothing.
            Assert.Equal(0, AccountScreen.PurchasedCourseCount(new SubscriptionInformation(SubscriptionType.Standard, earlier), Courses()));
            // An active VIP subscription counts every course of the first subject. A purchased
            // course from that subject is not added again, so the result is first.Length and not
            // first.Length + 1.
            Assert.Equal(first.Length, AccountScreen.PurchasedCourseCount(new SubscriptionInformation(SubscriptionType.VIP, later), Courses((first[0].ID, later))));
        }

        [Fact]
        public void TheKidsProfileScreenListsFourSlotsSelectsDeletesAfterALongPressLogsInAutomaticallyAndACreatedProfileIsSelected()
        {
            Ui();
            ui.AccountMade("Ari", "Ben");
            ui.LogIn(2);
            // After the restart the session is not yet an account session; the stored login has to
            // happen again.
            ui.Accounts.Restart(); // the app started again, its auto-login stored
            Assert.False(Session.DefaultSession.IsAccountSession);
            int synchronised = 0;
            // Counts how often the profiles are synchronised after the automatic login.
            ui.Accounts.Manager.Profiles.OnProfilesChanged += () => synchronised++;

            GameObject list = new GameObject("List");
            var select = AccountScreens.Screen<ProfileSelect>("Screen_ProfileSelect", ("pfProfileSelectItem", ui.ProfileItem(typeof(ProfileButton))), ("selectItemParent", list));
            // Waits for the synchronisation, for the loading overlay to close and for the four
            // slots to be listed.
            Assert.True(Boot.FramesUntil(() => synchronised > 0 && !ui.LoadingPopup.activeSelf && list.transform.childCount == 4));
            // Two more frames, so the profile screen settles before its slots are read.
            Engine.RunFrames(2);
            Assert.Equal(new[] { "Ari", "Ben", null, null }, AccountScreens.Listed(list));
            Assert.False(ui.LoadingPopup.activeSelf);

            AccountScreens.Tap(list, 1);
            int ben = ui.Store.Listing.Profiles.Last();
            // A tap both selects the profile and stores the selection.
            Assert.Equal((ben, ben), (ui.Store.Selection.SelectedProfile, ui.Store.Persistence.SelectedProfile));

            AccountScreens.Hold(list, 0, 0.5f);
            // Half a second is too short: the screen stays out of delete mode.
            Assert.Equal(ProfileSelect.ProfileSelectType.None, select.CurrentProfileSelectType);
            AccountScreens.Hold(list, 0, 1.1f);
            Assert.Equal(ProfileSelect.ProfileSelectType.Delete, select.CurrentProfileSelectType);
            AccountScreens.Tap(list, 0);
            // In delete mode, a tap marks the entry, and OnProfileDelete asks for confirmation
            // through the delete popup.
            select.OnProfileDelete();
            Assert.True(Boot.Get<GameObject>(select, "deletePopup").activeSelf);
            select.OnDeletePopupOK();
            // One frame after confirming, so the entry list has been rebuilt before it is read.
            Engine.Frame();
            Assert.Equal(new[] { "Ben", null, null, null }, AccountScreens.Listed(list));
            Assert.Equal(new[] { ben }, ui.Store.Listing.Profiles);

            // Registers the home menu screen, so the create screen has a screen to go to after
            // saving.
            AppScene.Screen("screen_HomeMenu");
            var create = AccountScreens.Screen<ProfileCreate>("Profile Create");
            Boot.Get<InputField>(create, "nameText").text = "Cleo";
            create.OnNameValueChange();
            Boot.Get<InputField>(create, "yearText").text = "2020";
            Boot.Get<Toggle[]>(create, "genderToggles")[1].isOn = true;
            // The toggle is set and the handler called separately; the test sets the state that a
            // tap on the toggle would give.
            create.OnGenderChoice(1);
            // Character index 4 is the last of the five blank character sprites.
            create.OnCharacterChoice(4);
            create.OnSaveProfileData();
            ProfilesData.ProfileData cleo = ui.Store.Data.GetProfileData(ui.Store.Selection.SelectedProfile);
            Assert.Equal(("Cleo", 2020, 1, 4), (cleo.Name, cleo.AgeYears, cleo.Gender, cleo.CharacterIndex));
            Assert.Equal(cleo.ID, ui.Store.Persistence.SelectedProfile);
            // Saving a new profile goes to the home menu.
            Assert.Equal("screen_HomeMenu", ScreenManager.Global.CurrentActiveScreen.ScreenID);
        }

        [Fact]
        public void TheParentsProfileScreensCreateEditResetAndDeleteProfilesOnTheAccountAndAGuestsProgressionMovesToItsServerProfile()
        {
            Ui();
            AccountScreen screen = ui.Account();
            ui.AccountMade();
            long accountId = ui.Server.State.FindAccount(Email).Id;
            int course = Library.Db.GetAllSubjects()[0].Courses[0].ID;
            // Progress made as a guest is written under the account id and local profile 0: node 2
            // of the first course.
            ProgressionManager.GetProfileProgression(accountId, 0).AddProgression(course, 0, 2, false); // the guest's play, local profile 0
            SignIn(screen, Email, Password);
            // On login the guest profile is created on the server, and the store's listing then
            // holds exactly the server's profile ids.
            Assert.True(Boot.FramesUntil(() => LoggedIn(screen) && ui.Server.State.Profiles.Count == 1 && ui.Store.Listing.Profiles.SequenceEqual(ui.Server.State.Profiles.Keys)));
            int guest = ui.Server.State.Profiles.Keys.Single();
            Assert.Equal(("Guest", guest), (ui.Server.State.Profiles[guest].Name, ui.Store.Selection.SelectedProfile));
            // The guest's progress has moved to its server profile id, and the local profile 0 is
            // back at node 0.
            Assert.Equal(2, ProgressionManager.GetProfileProgression(accountId, guest).GetCourseProgression(course).NodeIndex);
            Assert.Equal(0, ProgressionManager.GetProfileProgression(accountId, 0).GetCourseProgression(course).NodeIndex);

            // Registers the screens the profile screens navigate to.
            foreach (string id in new[] { "screen_ParentsGradeCard", "screen_ParentProfileEdit", "screen_ParentProfileSelect" }) AppScene.Screen(id);
            var edit = AccountScreens.Screen<ParentProfileEdit>("Profile Edit", ("accountInstance", screen));
            GameObject list = new GameObject("List");
            var select = AccountScreens.Screen<ParentProfileSelect>("ProfileSelect", ("parentProfileEditInstance", edit),
                ("pfProfileSelectItem", ui.ProfileItem(typeof(ParentProfileButton))), ("selectItemParent", list));
            Engine.Frame();
            Assert.Equal(new[] { "Guest", null, null, null }, AccountScreens.Listed(list));
            Assert.Equal("SUBSCRIPTION_INACTIVE".LT(), Boot.Get<Text>(select, "subscriptionText").text);

            select.OnProfileCrate();
            // The create handler opens the edit screen in create mode, with the create title.
            Assert.Equal("PROFILE_CREATE".LT(), Boot.Get<Text>(edit, "mainTitleText").text);
            Boot.Get<InputField>(edit, "nameText").text = "Dana";
            edit.OnNameValueChange();
            Boot.Get<InputField>(edit, "yearText").text = "2019";
            edit.OnCharacterChoice(2);
            edit.OnSaveProfileData();
            Assert.True(Boot.FramesUntil(() => ui.Server.State.Profiles.Count == 2 && !ui.LoadingPopup.activeSelf));
            Assert.Equal(("Dana", 2019, 2), ui.Server.State.Profiles.Values.Select(p => (p.Name, p.YearOfBirth, p.Avatar)).Last());
            // After saving a new profile, the parents' screens go to the grade card screen.
            Assert.Equal("screen_ParentsGradeCard", ScreenManager.Global.CurrentActiveScreen.ScreenID);

            ui.Store.Selection.SelectProfile(guest);
            ui.Store.Persistence.WriteSelectedProfile(guest);
            // Re-opened in edit mode for the selected profile, the screen shows that profile's
            // current name.
            edit.Initialize(ParentProfileEdit.ProfileType.ProfileEdit);
            Assert.Equal(("Guest", "PROFILE_EDIT".LT()), (Boot.Get<InputField>(edit, "nameText").text, Boot.Get<Text>(edit, "mainTitleText").text));
            Boot.Get<InputField>(edit, "nameText").text = "Eli";
            edit.OnNameValueChange();
            edit.OnSaveProfileData();
            Assert.Equal("CHARACTER_CHOICE_EMPTY".LT(), ui.Notice()); // the guest has none yet
            edit.OnCharacterChoice(3);
            edit.OnSaveProfileData();
            // The rename and the chosen avatar reach the server's copy of the guest profile.
            Assert.True(Boot.FramesUntil(() => ui.Server.State.Profiles[guest].Name == "Eli" && !ui.LoadingPopup.activeSelf));
            Assert.Equal(("Eli", 3), (ui.Store.Data.GetProfileData(guest).Name, ui.Server.State.Profiles[guest].Avatar));

            // A reset clears the selected profile's progress, here the guest's node 2.
            edit.OnDataReset();
            Assert.Equal("PROGRESS_DATA_RESET_FINISH".LT(), ui.Notice());
            Assert.Equal(0, ProgressionManager.GetProfileProgression(accountId, guest).GetCourseProgression(course).NodeIndex);

            // Dana, made on the account, stays a local profile until the next synchronisation; Eli (the guest) is the account's
            select.Initialize();
            Engine.Frame();
            Assert.Equal(new[] { "Eli", "Dana", null, null }, AccountScreens.Listed(list));
            // A 1.1-second hold puts the parents' list into delete mode, as on the kids' screen.
            AccountScreens.Hold(list, 0, 1.1f);
            Assert.Equal(ParentProfileSelect.ProfileSelectType.Delete, select.CurrentProfileSelectType);
            AccountScreens.Tap(list, 0);
            select.OnShowDeletePopup();
            Assert.True(Boot.Get<GameObject>(select, "deletePopup").activeSelf);
            select.OnDeletePopupOK();
            Assert.Equal("PROFILE_DELETE_FINISH".LT(), ui.Notice());
            // Deleting the account's profile removes it from the server and leaves only the other
            // one.
            Assert.Equal(new[] { "Dana" }, ui.Server.State.Profiles.Values.Select(p => p.Name));
            int dana = ui.Store.Listing.Profiles.Single();
            // The remaining profile is selected after the deletion.
            Assert.Equal(("Dana", dana), (ui.Store.Data.GetProfileData(dana).Name, ui.Store.Selection.SelectedProfile));
        }

        [Fact]
        public void TheParentsListFourSlotsAndCanNeitherChangeProfilesLoggedOutNorDeleteTheGuestOrEveryProfile()
        {
            Ui();
            // These profiles exist on the server only; the app stays logged out until LogIn below.
            ui.AccountMade("Guest", "Finn");
            // A local profile, so the logged-out list has an entry to tap.
            int offline = ui.Store.Listing.AddProfile();
            ui.Store.Data.SetProfileName(offline, "Guest");
            GameObject list = new GameObject("List");
            var select = AccountScreens.Screen<ParentProfileSelect>("ProfileSelect", ("pfProfileSelectItem", ui.ProfileItem(typeof(ParentProfileButton))), ("selectItemParent", list));
            Engine.Frame();

            select.OnProfileCrate();
            // While logged out, both creating and deleting are refused with the same notice.
            Assert.Equal("NOT_PROFILE_CREATE".LT(), ui.Notice());
            select.CurrentProfileSelectType = ParentProfileSelect.ProfileSelectType.Delete;
            AccountScreens.Tap(list, 0);
            select.OnShowDeletePopup();
            Assert.Equal("NOT_PROFILE_CREATE".LT(), ui.Notice());

            ui.LogIn(2);
            select.Initialize();
            Engine.Frame();
            Assert.Equal(new[] { "Guest", "Finn", null, null }, AccountScreens.Listed(list));
            select.CurrentProfileSelectType = ParentProfileSelect.ProfileSelectType.Delete;
            select.OnShowDeletePopup();
            // Delete mode with nothing tapped gets a notice asking for a choice.
            Assert.Equal("NOT_CHOICE_PROFILE".LT(), ui.Notice());
            AccountScreens.Tap(list, 0);
            select.OnShowDeletePopup();
            // A selection that includes the guest profile cannot be deleted.
            Assert.Equal("GUEST_INCLUDED_AND_CAN_NOT_BE_DELETED".LT(), ui.Notice());
            AccountScreens.Tap(list, 1);
            select.OnDeletePopupOK();
            // Once the second entry is tapped too, confirming is refused, and both profiles stay
            // in the app and on the server.
            Assert.Equal("CANT_DELETE_PROFILE".LT(), ui.Notice());
            Assert.Equal(2, ui.Store.Listing.Profiles.Count());
            Assert.Equal(2, ui.Server.State.Profiles.Count);
        }

        /// <summary>The parental gate in the learning-path map's purchase popup, with its number buttons, as the scene holds it.</summary>
        KidsLockPopup Gate(out GameObject[] digits)
        {
            // The gate popup starts hidden under the purchase panel, and its number buttons are
            // its children. That gives the path "Purchase Popup/Kids Lock/Number n" used by the
            // node graph.
            var panel = new GameObject("Purchase Popup");
            var popup = new GameObject("Kids Lock");
            popup.SetActive(false);
            popup.transform.SetParent(panel.transform);
            var gate = (KidsLockPopup)Boot.Add(popup, typeof(KidsLockPopup), ("challengeText", new GameObject("Challenge", typeof(Text)).GetComponent<Text>()),
                ("answerText", new GameObject("Answer", typeof(Text)).GetComponent<Text>()));
            // Button i carries a child Text showing i, so digits[i] is the button for digit i.
            digits = Enumerable.Range(0, 10).Select(i =>
            {
                var button = new GameObject("Number " + i, typeof(Image), typeof(Button));
                button.transform.SetParent(popup.transform);
                var label = new GameObject("Text", typeof(Text));
                label.transform.SetParent(button.transform);
                label.GetComponent<Text>().text = i.ToString();
                return button;
            }).ToArray();
            // The panel holds the popup in its kidsLockPopup field; OpenKidsLock works through
            // that field.
            Boot.Add(panel, typeof(PurchasePopupPanel), ("popupPanel", new GameObject("Panel")), ("kidsLockPopup", popup));
            return gate;
        }

        /// <summary>The digits the gate asks for, read from its challenge text as a grown-up reads it.</summary>
        static int[] Asked(KidsLockPopup gate)
        {
            string text = Boot.Get<Text>(gate, "challengeText").text;
            // The part of the challenge from where "{0}" sits in the localized template onwards
            // holds the number words. This relies on the text before "{0}" being filled in
            // unchanged.
            string words = text.Substring("KIDS_LOCK_CHALLENGE".LT().IndexOf("{0}"));
            // Splits the words on ", " and maps each back to the single digit d whose
            // "KIDS_LOCK_NUMBER_d" text matches it. Single throws if a word matches no digit.
            return words.Split(", ").Select(w => Enumerable.Range(0, 10).Single(d => ("KIDS_LOCK_NUMBER_" + d).LT() == w)).ToArray();
        }

        [Fact]
        public void TheParentalGateOpensTheAccountScreenOnlyForTheRightNumberAndOfflineTheAccountMenuSaysThereIsNoConnection()
        {
            Ui();
            bool accountScreen = false;
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loaded = (scene, mode) =>
            {
                // When the parents' scene loads, the flag is set and the account screen is
                // registered, so navigation has a screen to go to.
                if (scene.name == "ApplicationUIParents") { accountScreen = true; AppScene.Screen("screen_Account"); }
            };
            SceneManager.sceneLoaded += loaded;
            try
            {
                KidsLockPopup gate = Gate(out GameObject[] digits);
                Boot.Add(new GameObject("Open Account Menu"), typeof(OpenAccountMenu));
                var panel = UnityEngine.Object.FindObjectOfType<PurchasePopupPanel>();

                AppStateVariables.BackendAccessAvailable = false;
                // With no backend access, opening the gate gives the no-connection notice, and the
                // gate stays hidden.
                panel.OpenKidsLock();
                Assert.Equal("No connection to the server. Please check your network.", ui.Notice());
                Assert.False(gate.gameObject.activeSelf);

                AppStateVariables.BackendAccessAvailable = true;
                panel.OpenKidsLock();
                Assert.True(gate.gameObject.activeSelf);
                Assert.StartsWith("Grown-ups only: press ", Boot.Get<Text>(gate, "challengeText").text);
                int[] asked = Asked(gate);
                // The challenge is three digits long.
                Assert.Equal(3, asked.Length);
                gate.OnButtonNumberCheck(digits[asked[0]]);
                gate.OnButtonNumberCheck(digits[asked[1]]);
                // Each digit entered shows as one asterisk.
                Assert.Equal("**", Boot.Get<Text>(gate, "answerText").text);
                // (d + 1) % 10 is always a different digit. For example, a 9 asked becomes 0, so
                // the third press is wrong.
                gate.OnButtonNumberCheck(digits[(asked[2] + 1) % 10]);
                Engine.RunFrames(5);
                Assert.False(gate.ChallengeDone || accountScreen);
                Assert.True(gate.gameObject.activeSelf);
                // A wrong answer clears the asterisks and leaves the gate open, with nothing
                // opened.
                Assert.Equal("", Boot.Get<Text>(gate, "answerText").text);

                // The challenge is read again, because the gate may ask a new number after a wrong
                // answer.
                foreach (int digit in Asked(gate)) gate.OnButtonNumberCheck(digits[digit]);
                Assert.True(gate.ChallengeDone);
                Assert.False(gate.gameObject.activeSelf);
                // The right answer closes the gate and ends with the account screen active.
                Assert.True(Boot.FramesUntil(() => ScreenManager.Global.CurrentActiveScreen?.ScreenID == "screen_Account"));
                Assert.True(accountScreen);
            }
            finally
            {
                // The handler is removed even if an assertion fails, so it cannot leak into later
                // tests.
                SceneManager.sceneLoaded -= loaded;
            }
        }

        [Fact]
        public void TheGateAsksANewNumberEachTimeItOpensAndAChallengeMarkedDoneOpensNothing()
        {
            Ui();
            KidsLockPopup gate = Gate(out GameObject[] digits);
            // The gate is shown directly, without the panel's network check.
            gate.gameObject.SetActive(true);
            Text answer = Boot.Get<Text>(gate, "answerText");
            foreach (int digit in Asked(gate).Take(2)) gate.OnButtonNumberCheck(digits[digit]);
            Assert.Equal("**", answer.text);
            gate.OnClose();
            gate.gameObject.SetActive(true);
            Assert.Equal("", answer.text); // the entered digits cleared
            // The number it shows is the one held in its challenge field.
            Assert.Equal(Boot.Get<int[]>(gate, "challenge"), Asked(gate)); // and the number it asks now shown

            gate.ChallengeDone = true; // as a script's "Set KidsLockPopup ChallengeDone" does
            foreach (int digit in Asked(gate)) gate.OnButtonNumberCheck(digits[digit]);
            Engine.RunFrames(3);
            // With the challenge marked done beforehand, the right digits neither close the gate
            // nor start any navigation.
            Assert.True(gate.gameObject.activeSelf);
            Assert.Null(ScreenManager.Global.CurrentActiveScreen);
            Assert.False(ScreenManager.Global.WaitingToActivateScreen);
        }

        [Fact]
        public void KakaoLoginAndLogoutThroughCommonUIEndAsTheSignInStandInAnswersAndLeaveTheAppAsItWas()
        {
            AccountScreen screen = Ui().Account();
            screen.OnShowKakaoSignPopup();
            // Login through the second sign-in popup only shows the loading overlay briefly. It
            // leaves its popup open, starts no session, sets no account information and does not
            // stay authenticating.
            screen.OnKakaoLogin();
            Assert.True(ui.LoadingPopup.activeSelf);
            Engine.RunFrames(3);
            Assert.False(ui.LoadingPopup.activeSelf);
            Assert.True(Boot.Get<GameObject>(screen, "kakaoLoginPopup").activeSelf);
            Assert.False(Session.DefaultSession.IsAccountSession);
            Assert.Null(ui.Accounts.Manager.Information.AccountInformation);
            Assert.False(ui.Accounts.Manager.Authentication.IsAuthenticating);

            ui.AccountMade();
            SignIn(screen, Email, Password);
            Assert.True(Boot.FramesUntil(() => LoggedIn(screen) && ui.Server.State.Profiles.Count == 1 && !ui.LoadingPopup.activeSelf));
            int loggedOut = 0;
            // The logout through CommonUI never calls back within three frames, and the password
            // login stays in place.
            CommonUI.Instance.KakaoLogout(() => loggedOut++);
            Engine.RunFrames(3);
            Assert.Equal(0, loggedOut);
            Assert.False(ui.LoadingPopup.activeSelf);
            Assert.True(LoggedIn(screen));
        }

        [Fact]
        public void TheScreensNodesCallTheGateTheProfileScreensAndTheAccountScreen()
        {
            Ui();
            AccountScreen account = ui.Account();
            KidsLockPopup gate = Gate(out GameObject[] digits);
            gate.gameObject.SetActive(true);
            foreach (string id in new[] { "screen_Nodes", "screen_Again", "screen_HomeMenu" }) AppScene.Screen(id);
            // The kids' screen is built only so the graph can read its select type.
            var kids = AccountScreens.Screen<ProfileSelect>("Screen_ProfileSelect", ("pfProfileSelectItem", ui.ProfileItem(typeof(ProfileButton))), ("selectItemParent", new GameObject("Kids List")));
            GameObject list = new GameObject("List");
            var parents = AccountScreens.Screen<ParentProfileSelect>("ProfileSelect", ("pfProfileSelectItem", ui.ProfileItem(typeof(ParentProfileButton))), ("selectItemParent", list));
            // Two Text objects that the graph writes the two screens' select types into, so the
            // test can read them.
            var probes = new GameObject("Probes");
            new GameObject("Parents", typeof(Text)).transform.SetParent(probes.transform);
            new GameObject("Kids", typeof(Text)).transform.SetParent(probes.transform);
            Engine.Frame();
            // The button for the first digit of the current challenge; the graph presses it by its
            // path.
            GameObject asked = digits[Asked(gate)[0]];
            kids.CurrentProfileSelectType = ProfileSelect.ProfileSelectType.Add;
            // Set to true beforehand, so the account node's initialize can be seen clearing it.
            Boot.Set(account, "paymentInitializedUI", true);
            // A local profile, so the parents' list shows one entry after its initialize node
            // runs.
            int profile = ui.Store.Listing.AddProfile();
            ui.Store.Data.SetProfileName(profile, "Gus");

            const string Popup = "\"kidsLockPopup\": \"Purchase Popup/Kids Lock\"";
            // On activation the graph reads whether the gate is done. If not, it presses one digit
            // and marks the gate done. If done, it resets and closes the gate, re-initializes the
            // parents' list, sets it to delete mode, writes both screens' select types into the
            // probes, initializes the account screen and goes back.
            CalmScene.Host(@"{
                ""nodes"": [
                    { ""id"": ""activated"", ""type"": ""Screens.ScriptingNodes.ScreenActivatedEvent"" },
                    { ""id"": ""done"", ""type"": ""ApplicationUI.KidsLockPopupGetChallengeDone"", ""ports"": { " + Popup + @" } },
                    { ""id"": ""press"", ""type"": ""ApplicationUI.KidsLockPopupCallOnButtonNumberCheck"", ""ports"": { " + Popup + @", ""textNumObj"": ""Purchase Popup/Kids Lock/" + asked.name + @""" } },
                    { ""id"": ""mark"", ""type"": ""ApplicationUI.KidsLockPopupSetChallengeDone"", ""ports"": { " + Popup + @", ""challengeDone"": true } },
                    { ""id"": ""reset"", ""type"": ""ApplicationUI.KidsLockPopupCallResetChallenge"", ""ports"": { " + Popup + @" } },
                    { ""id"": ""close"", ""type"": ""ApplicationUI.KidsLockPopupCallOnClose"", ""ports"": { " + Popup + @" } },
                    { ""id"": ""init"", ""type"": ""ApplicationUI.ParentProfileSelectCallInitialize"", ""ports"": { ""parentProfileSelect"": ""ProfileSelect"" } },
                    { ""id"": ""delete"", ""type"": ""ApplicationUI.ParentProfileSelectSetCurrentProfileSelectType"", ""ports"": { ""parentProfileSelect"": ""ProfileSelect"", ""currentProfileSelectType"": ""Delete"" } },
                    { ""id"": ""parentType"", ""type"": ""ApplicationUI.ParentProfileSelectGetCurrentProfileSelectType"", ""ports"": { ""parentProfileSelect"": ""ProfileSelect"" } },
                    { ""id"": ""parentProbe"", ""type"": ""CalmScript.TextSetText"", ""ports"": { ""text"": ""Probes/Parents"" } },
                    { ""id"": ""kidType"", ""type"": ""ApplicationUI.ProfileSelectGetCurrentProfileSelectType"", ""ports"": { ""profileSelect"": ""Screen_ProfileSelect"" } },
                    { ""id"": ""kidProbe"", ""type"": ""CalmScript.TextSetText"", ""ports"": { ""text"": ""Probes/Kids"" } },
                    { ""id"": ""account"", ""type"": ""AccountCallInitialize"", ""ports"": { ""account"": ""Account Screen/Account"" } },
                    { ""id"": ""back"", ""type"": ""ApplicationUI.ParentProfileSelectCallOnBack"", ""ports"": { ""parentProfileSelect"": ""ProfileSelect"" } }
                ],
                ""flow"": [
                    { ""from"": ""activated"", ""to"": ""done"" },
                    { ""from"": ""done"", ""output"": ""false"", ""to"": ""press"" },
                    { ""from"": ""press"", ""to"": ""mark"" },
                    { ""from"": ""done"", ""output"": ""true"", ""to"": ""reset"" },
                    { ""from"": ""reset"", ""to"": ""close"" },
                    { ""from"": ""close"", ""to"": ""init"" },
                    { ""from"": ""init"", ""to"": ""delete"" },
                    { ""from"": ""delete"", ""to"": ""parentType"" },
                    { ""from"": ""parentType"", ""to"": ""parentProbe"" },
                    { ""from"": ""parentProbe"", ""to"": ""kidType"" },
                    { ""from"": ""kidType"", ""to"": ""kidProbe"" },
                    { ""from"": ""kidProbe"", ""to"": ""account"" },
                    { ""from"": ""account"", ""to"": ""back"" }
                ],
                ""data"": [
                    { ""from"": ""parentType"", ""output"": ""currentProfileSelectType"", ""to"": ""parentProbe"", ""input"": ""text_2"" },
                    { ""from"": ""kidType"", ""output"": ""currentProfileSelectType"", ""to"": ""kidProbe"", ""input"": ""text_2"" }
                ]
            }");

            // The first activation takes the not-done branch: one digit is pressed and the gate is
            // marked done.
            CalmScene.Activate("screen_Nodes");
            Assert.True(gate.ChallengeDone);
            Assert.Equal("*", Boot.Get<Text>(gate, "answerText").text);

            asked.GetComponentInChildren<Text>().text = "?"; // a press after this counts nothing
            CalmScene.Activate("screen_Again"); // (going back activates screen_Nodes again: the script runs a third time, marking it done)
            // With the gate marked done, the later run took the done branch, so the gate is closed
            // and its answer cleared.
            Assert.False(gate.gameObject.activeSelf);
            Assert.Equal("", Boot.Get<Text>(gate, "answerText").text);
            Assert.Equal(new[] { "Gus", null, null, null }, AccountScreens.Listed(list));
            Assert.Equal(ParentProfileSelect.ProfileSelectType.Delete, parents.CurrentProfileSelectType);
            // The probes hold the select types as text: delete for the parents' screen and add, as
            // set above, for the kids' screen.
            Assert.Equal(("Delete", "Add"), (probes.transform.Find("Parents").GetComponent<Text>().text, probes.transform.Find("Kids").GetComponent<Text>().text));
            // The account node's initialize cleared the payment UI flag that was set to true
            // before.
            Assert.False(Boot.Get<bool>(account, "paymentInitializedUI"));
            Assert.Equal("screen_Nodes", ScreenManager.Global.CurrentActiveScreen.ScreenID); // a profile there: back to the previous screen
        }
    }
}
