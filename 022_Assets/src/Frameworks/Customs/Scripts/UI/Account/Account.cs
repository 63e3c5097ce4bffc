/*
 * Runs an account screen: sign-in and sign-up, logout, password changes, promo codes, and store
 * purchase buttons for two sets of products. Start subscribes to three change events on
 * AccountManager.Information. Their handlers only raise flags, and Update later consumes those
 * flags to rebuild the email and login state and the subscription and price UI. Validation
 * failures are stored in errorText with errorFinished and shown through CommonUI.Instance.Notice
 * on the next Update. Server work goes through CommonUI.Instance.Network with callbacks such as
 * Initialize, DisplaySignIn, ChangePasswordFinish and InitializePaymentUI. Initialize resets the
 * whole screen; it runs on enable, after login, after a purchase refresh and whenever the
 * subscription information reference changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Accounts;
using Payment;
using System.Collections.Generic;
using BackendAPI;
using Localization;
using System;
using BackendAPI.Security;
using LibraryContent;
using Screens;
using LibraryContent.Database;
using UnityEngine.Analytics;

namespace ApplicationUI
{
    public class Account : MonoBehaviour
    {
        /// <summary>
        /// A pair of tab indicator objects plus the page they select. OnToggle reads entries 0 and
        /// 1 of this array and indexes toggleObject 0 and 1 of each, so the inspector must supply
        /// at least two toggles with two objects each.
        /// </summary>
        [System.Serializable]
        private class Toggle
        {
            public GameObject[] toggleObject;
            public GameObject mainObject;
        }

        /// <summary>
        /// subscriptionActives[0] is shown when the purchased count is zero and
        /// subscriptionActives[1] when it is positive; subscription[1] receives the formatted
        /// count.
        /// </summary>
        [System.Serializable]
        private class Main
        {
            public Text email;
            public Text loginCheck;
            public GameObject[] subscriptionActives;
            public Text[] subscription;
            public InputField promoCode;
            /// <summary>
            /// True while an account is signed in. It is set by AccountInformationInitialize and
            /// cleared by OnLogout and ChangePasswordFinish. OnShowSignPopup and the close handlers
            /// branch on it.
            /// </summary>
            [HideInInspector]
            public bool isLoginCheck;
        }

        [System.Serializable]
        private class PinPasswordChange
        {
            public Text email;
            public InputField newPassword;
            public InputField rePassword;
            public InputField pinCode;
        }

        [System.Serializable]
        private class PasswordChangePopup
        {
            public InputField currentPassword;
            public InputField newPassword;
            public InputField reEnterPassword;
        }

        [System.Serializable]
        private class SignInPopup
        {
            public InputField email;
            public InputField password;
        }

        [System.Serializable]
        private class SignUpPopup
        {
            public InputField email;
            public InputField password;
            public InputField reEnterPassword;
            public InputField coupon;
        }

        /// <summary>
        /// productID is the store key used for availability and price lookup. type, period and
        /// courseID are forwarded unchanged to the network purchase call. blockImage covers the
        /// button while the product cannot be bought.
        /// </summary>
        [System.Serializable]
        private class PaymentUI
        {
            public SubscriptionType type;
            public string productID = string.Empty;
            public Text priceText;
            public ButtonSound priceButton;
            public GameObject[] saleObj;
            public Text[] sale;
            public GameObject blockImage;
            public int courseID;
            public int period = 1;
        }


        /// <summary>
        /// Buttons bought through OnBuyTicket, whose index argument addresses this array.
        /// </summary>
        [SerializeField]
        [Tooltip("Sign up pin code input object.")]
        private PaymentUI[] paymentUIs;
        /// <summary>
        /// Buttons bought through OnBuyTicket2, whose index argument addresses this array.
        /// </summary>
        [SerializeField]
        [Tooltip("Sign up pin code input object.")]
        private PaymentUI[] paymentIndividualUIs;
        [SerializeField]
        [Tooltip("Sign up pin code input object.")]
        private GameObject pinPasswordChangeObject;
        [SerializeField]
        [Tooltip("Change password confirmation window.")]
        private GameObject passwordChangePopupObject;
        [SerializeField]
        [Tooltip("Password button object.")]
        private GameObject passwordButtonObject;
        [SerializeField]
        [Tooltip("Sign in popup object.")]
        private GameObject signPopupObject;
        [SerializeField]
        [Tooltip("Promo code input object.")]
        private GameObject promoCodeObject;
        /// <summary>
        /// Needs at least two entries: index 0 is opened by OnShowPurchaseTicket, index 1 by
        /// OnShowPurchase2Ticket, and OnClosePurchaseTicket hides both.
        /// </summary>
        [SerializeField]
        [Tooltip("PurchaseTicket popup object.")]
        private GameObject[] purchaseTicketPopupObjects;
        [SerializeField]
        [Tooltip("Subscription Info object.")]
        private GameObject subscriptionInfoObject;
        [SerializeField]
        [Tooltip("Pages which can be toggled.")]
        private Toggle[] toggles;
        [SerializeField]
        [Tooltip("Main account UI controls.")]
        private Main main;
        [SerializeField]
        [Tooltip("Pin code UI controls.")]
        private PinPasswordChange pinPasswordChange;
        [SerializeField]
        [Tooltip("Password change UI controls.")]
        private PasswordChangePopup passwordChangePopup;
        [SerializeField]
        [Tooltip("Sign in popup controls.")]
        private SignInPopup signInPopup;
        [SerializeField]
        [Tooltip("Sign up popup controls.")]
        private SignUpPopup signUpPopup;
        [SerializeField]
        [Tooltip("Main android and ios position group change.")]
        private VerticalLayoutGroup mainVericalLayoutGroup;

        /// <summary>
        /// Fetched lazily in several methods rather than only in Start, because Unity calls
        /// OnEnable, and so Initialize, before Start.
        /// </summary>
        private AccountManager accountManager;
        /// <summary>
        /// Light red tint applied by PasswordEndCheck to both password fields when they differ.
        /// </summary>
        private Color incorrectInputHighlightColor = new Color(1, 0.7254902f, 0.7254902f,1);
        private Color defaultInputColor = Color.white;
        /// <summary>
        /// Together with errorText, this defers user-facing error notices to Update: a validator
        /// stores the localized message, sets this flag and returns.
        /// </summary>
        private bool errorFinished = false;
        private string errorText = string.Empty;
        /// <summary>
        /// Set only in OnLogin; OnPasswordChange passes it to the password policy as the account
        /// email.
        /// </summary>
        private string currentEmail = string.Empty;
        /// <summary>
        /// Stays false until InitializePaymentUI finishes with a ready store. While false, Update
        /// keeps scheduling another attempt.
        /// </summary>
        private bool paymentInitializedUI = false;
        /// <summary>
        /// Raised after a purchase request so that the next completed InitializePaymentUI runs a
        /// full Initialize.
        /// </summary>
        private bool ticketBuy = false;
        /// <summary>
        /// Set by the event handlers and cleared by Update. This moves the UI rebuild into the
        /// frame loop instead of running it inside the event callback.
        /// </summary>
        private bool rePurchasedCoursesInformation = false;
        private bool reAccountInformation = false;

        public CallMethod callMethod;

        /// <summary>
        /// Last subscription object seen by Update. When the manager's SubscriptionInformation no
        /// longer compares equal with != to this value, the screen is reinitialized.
        /// </summary>
        private SubscriptionInformation currentSubscriptionInformation;

        /// <summary>
        /// OnToggle treats every value other than SignIn as SignUp.
        /// </summary>
        public enum AccountMenuPage
        {
            SignIn = 0,
            SignUp,
        }

        public delegate void CallMethod();


        /// <summary>
        /// Panel toggled by OnShowSubscriptionInfo and OnCloseSubscriptionInfo, separate from
        /// subscriptionInfoObject, which Start activates.
        /// </summary>
        [SerializeField]
        GameObject subscriptionInfo;

        /// <summary>
        /// Subscribes the three change handlers. OnDestroy removes the same three, so both methods
        /// must change together.
        /// </summary>
        void Start()
        {
            if (accountManager == null)
            {
                accountManager = AccountManager.Instance();
            }

            
            subscriptionInfoObject.SetActive(true);
            
            accountManager.Information.OnAccountInformationChanged += Information_OnAccountInformationChanged;
            accountManager.Information.OnPurchasedCoursesInformationChanged += Information_OnPurchasedCoursesInformationChanged;
            accountManager.Information.OnSubscriptionInformationChanged += Information_OnSubscriptionInformationChanged;

        }

        void OnDestroy()
        {
            accountManager.Information.OnAccountInformationChanged -= Information_OnAccountInformationChanged;
            accountManager.Information.OnPurchasedCoursesInformationChanged -= Information_OnPurchasedCoursesInformationChanged;
            accountManager.Information.OnSubscriptionInformationChanged -= Information_OnSubscriptionInformationChanged;
        }

        /// <summary>
        /// A subscription change also forces the purchased UI rebuild, because PurchasedCourseCount
        /// depends on both the subscription and the purchased-course records.
        /// </summary>
        void Information_OnSubscriptionInformationChanged()
        {
            rePurchasedCoursesInformation = true;
        }

        void Information_OnPurchasedCoursesInformationChanged()
        {
            rePurchasedCoursesInformation = true;
        }

        void Information_OnAccountInformationChanged()
        {
            reAccountInformation = true;
        }

        /// <summary>
        /// Account information is rebuilt before purchase information, so the login state and
        /// popups are settled before prices and counts are refreshed.
        /// </summary>
        void Update()
        {
            if (reAccountInformation)
            {
                reAccountInformation = false;
                AccountInformationInitialize();
            }
            if (rePurchasedCoursesInformation)
            {
                rePurchasedCoursesInformation = false;
                PurchasedInitialize();
            }



            if (!paymentInitializedUI)
            {
                // Invoke calls the method by its string name, so renaming InitializePaymentUI
                // would make this call fail only at runtime.
                this.Invoke("InitializePaymentUI", 0.5f);
            }


            if (errorFinished)
            {
                CommonUI.Instance.Notice(errorText);
                errorFinished = false;
            }

            if (accountManager != null)
            {
                // Initialize runs before the reference is stored, so a second change during the
                // same call is picked up on the next frame.
                if (accountManager.Information.SubscriptionInformation != currentSubscriptionInformation)
                {
                    Initialize();
                    currentSubscriptionInformation = accountManager.Information.SubscriptionInformation;
                }
            }

        }



        void OnEnable()
        {
            Initialize();
        }

        /// <summary>
        /// When signed out, it disables every price button in both arrays, shows "0" as the price
        /// and selects the no-purchase indicator. When signed in, it recomputes the purchased
        /// count, refreshes prices if the store is ready and asks the network to update purchased
        /// courses.
        /// </summary>
        private void PurchasedInitialize() // 구매정보
        {
            if (accountManager == null)
            {
                accountManager = AccountManager.Instance();
            }

            if (accountManager.Information.AccountInformation == null)
            {
                for (int i = 0; i < paymentUIs.Length; i++)
                {
                    PaymentUI ui = paymentUIs[i];
                    ui.blockImage.SetActive(true);
                    ui.priceText.text = "0";
                }
                for (int i = 0; i < paymentIndividualUIs.Length; i++)
                {
                    PaymentUI ui = paymentIndividualUIs[i];
                    ui.blockImage.SetActive(true);
                    ui.priceText.text = "0";
                }
                main.subscriptionActives[0].SetActive(true);
                main.subscriptionActives[1].SetActive(false);
            }
            else
            {
                // 구독정보
                SubscriptionInformation subscriptionInfo = accountManager.Information.SubscriptionInformation;
                UpdateSubscriptionUi(subscriptionInfo, accountManager.Information.PurchasedCoursesInformation);

                InitializePaymentUI();
                NetworkManager.Instance.UpdatePurchasedCourses();
            }
        }

        /// <summary>
        /// When signed out, it clears isLoginCheck before OnShowSignPopup so that call opens the
        /// sign-in popup instead of logging out. When signed in, it sets the flag first so
        /// OnCloseSignPopup does not navigate away.
        /// </summary>
        private void AccountInformationInitialize() // 이메일, 계정 정보
        {
            if (accountManager == null)
            {
                accountManager = AccountManager.Instance();
            }

            if (accountManager.Information.AccountInformation == null)
            {
                main.isLoginCheck = false;
                OnShowSignPopup();
                main.email.text = string.Empty;
                main.loginCheck.text = Localization.Localization.LT("LOGIN");
                pinPasswordChange.email.text = string.Empty;
                passwordButtonObject.SetActive(false);
            }
            else
            {
                main.isLoginCheck = true;
                OnCloseSignPopup();
                KakaoSingPopupClose();
                AccountInformation accountInfo = accountManager.Information.AccountInformation;
                main.email.text = accountInfo.Email;
                main.loginCheck.text = Localization.Localization.LT("LOGOUT");
                pinPasswordChange.email.text = accountInfo.Email;
                passwordButtonObject.SetActive(true);
            }
        }

        /// <summary>
        /// Resets every part of the screen. Clearing paymentInitializedUI makes Update retry price
        /// setup. The ordering matters: login state is resolved first, then the popups are closed
        /// and the tabs reset to sign-in.
        /// </summary>
        public void Initialize()
        {
            Debug.Log("Initialize()");
            if (accountManager == null)
            {
                accountManager = AccountManager.Instance();
            }

            paymentInitializedUI = false;

            // iPhone builds hide the promo code field and use a different vertical padding on the
            // main layout. The sign-up coupon field is hidden on every platform.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                promoCodeObject.SetActive(false);
                signUpPopup.coupon.gameObject.SetActive(false);
                mainVericalLayoutGroup.padding.top = -100;
                mainVericalLayoutGroup.padding.bottom = -120;
            }
            else
            {
                promoCodeObject.SetActive(true);
                signUpPopup.coupon.gameObject.SetActive(false);
                mainVericalLayoutGroup.padding.top = -140;
                mainVericalLayoutGroup.padding.bottom = -170;
            }


            AccountInformationInitialize();
            PurchasedInitialize();
            PasswordValueChageEmpty();
            OnClosePasswordChangePopup();
            OnClosePurchaseTicket();
            OnToggle(AccountMenuPage.SignIn);
            OnCloseSubscriptionInfo();
            pinPasswordChangeObject.SetActive(false);
            PinCodePasswordChangeStringEmpty();
        }

        /// <summary>
        /// Example: a count of 3 hides indicator 0, shows indicator 1 and formats the AND_SUBJECT
        /// text with 3. A count of 0 shows indicator 0 and leaves the text unchanged.
        /// </summary>
        private void UpdateSubscriptionUi(SubscriptionInformation subscriptionInfo, PurchasedCoursesInformation purchasedCoursesInfo)
        {
            int purchasedCount = PurchasedCourseCount(subscriptionInfo, purchasedCoursesInfo);
            if (purchasedCount > 0)
            {
                main.subscriptionActives[0].SetActive(false);
                main.subscriptionActives[1].SetActive(true);
                main.subscription[1].text = string.Format(Localization.Localization.LT("AND_SUBJECT"), purchasedCount);
            }
            else
            {
                main.subscriptionActives[0].SetActive(true);
                main.subscriptionActives[1].SetActive(false);
            }
        }

        /// <summary>
        /// Counts distinct course IDs the user can currently open. An active subscription needs a
        /// type other than None and an expiry after UtcNow, and it grants every course of the first
        /// subject only. Any course, including first-subject ones, also counts when
        /// PurchasedCourses maps its ID string to a date after UtcNow. The list prevents double
        /// counting. Example: subject 0 has courses 1 and 2, subject 1 has 3 and 4, the
        /// subscription is active and the map has "2" and "4" in the future and "3" in the past,
        /// giving {1,2,4}, a count of 3.
        /// </summary>
        public static int PurchasedCourseCount(SubscriptionInformation subscriptionInfo, PurchasedCoursesInformation purchasedCoursesInfo)
        {
            
            ContentDatabase contentDatabase = ContentApplication.ContentDatabase;
            Subject[] subjects = contentDatabase.GetAllSubjects();
            bool hasActiveSubscription = subscriptionInfo != null &&
                                         subscriptionInfo.Type != SubscriptionType.None &&
                                         subscriptionInfo.ExpireDate > DateTime.UtcNow;
            List<int> purchased = new List<int>();
            for (int s = 0, sLength = subjects != null ? subjects.Length : 0; s < sLength; s++)
            {
                Subject subject = subjects[s];
                Course[] courses = subject.Courses;
                int count = courses != null ? courses.Length : 0;
                if (hasActiveSubscription && s == 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (!purchased.Contains(courses[i].ID))
                            purchased.Add(courses[i].ID);
                    }
                }
                for (int i = 0; i < count; i++)
                {
                    // Stays MinValue when there is no purchase record. A missing key also leaves
                    // date at default(DateTime), which is MinValue, so that course fails the
                    // future-date test.
                    DateTime date = DateTime.MinValue;

	                var key = courses[i].ID.ToString();
	                if (purchasedCoursesInfo != null && purchasedCoursesInfo.PurchasedCourses != null)
		                purchasedCoursesInfo.PurchasedCourses.TryGetValue(key, out date);
	                if (date > DateTime.UtcNow && !purchased.Contains(courses[i].ID))
                        purchased.Add(courses[i].ID);
                }

            }
            return purchased.Count;
        }

        /// <summary>
        /// Exits without setting paymentInitializedUI when the payment instance is missing or not
        /// ready, or the store is not ready, so Update keeps retrying. Both button arrays get the
        /// same treatment: an available product shows its store price and is enabled; an
        /// unavailable one shows "0", is disabled and is covered by blockImage.
        /// </summary>
        private void InitializePaymentUI()
        {
            Payment.Payment payment = Payment.Payment.Instance;

            if (payment == null)
            {
                return;
            }

            if (!payment.IsReady)
            {
                return;
            }

            if (!payment.StoreReady)
            {
                return;
            }

            for (int i = 0; i < paymentUIs.Length; i++)
            {
                PaymentUI ui = paymentUIs[i];
                
                if (payment.IsProductAvailableForPurchase(ui.productID))
                {
                    string price = payment.GetProductPrice(ui.productID);
                    ui.priceText.text = price;
                    ui.priceButton.interactable = true;
                    ui.blockImage.SetActive(false);
                }
                else
                {
                    ui.priceText.text = "0";
                    ui.priceButton.interactable = false;
                    ui.blockImage.SetActive(true);
                }
            }

            for (int i = 0; i < paymentIndividualUIs.Length; i++)
            {
                PaymentUI ui = paymentIndividualUIs[i];
                
                if (payment.IsProductAvailableForPurchase(ui.productID))
                {
                    string price = payment.GetProductPrice(ui.productID);
                    ui.priceText.text = price;
                    ui.priceButton.interactable = true;
                    ui.blockImage.SetActive(false);
                }
                else
                {
                    ui.priceText.text = "0";
                    ui.priceButton.interactable = false;
                    ui.blockImage.SetActive(true);
                }
            }
            
            // ticketBuy is cleared before Initialize runs. Initialize, through
            // PurchasedInitialize, calls this method again, so without clearing the flag first
            // that call would repeat Initialize. Initialize also resets paymentInitializedUI, and
            // the assignment below sets it back to true.
            if (ticketBuy)
            {
                ticketBuy = false;
                Initialize();
            }

            paymentInitializedUI = true;
        }



        /// <summary>
        /// Hides all four indicators and both pages and clears every sign-in and sign-up field.
        /// Then it shows the mirrored set: for SignIn, indicator 0 of toggle 0, indicator 1 of
        /// toggle 1 and page 0; for SignUp, the opposite indicators and page 1.
        /// </summary>
        public void OnToggle(AccountMenuPage page)
        {
            toggles[0].toggleObject[0].SetActive(false);
            toggles[0].toggleObject[1].SetActive(false);
            toggles[1].toggleObject[0].SetActive(false);
            toggles[1].toggleObject[1].SetActive(false);
            toggles[0].mainObject.SetActive(false);
            toggles[1].mainObject.SetActive(false);
            SignStringEmpty();

            if (page == AccountMenuPage.SignIn)
            {
                toggles[0].toggleObject[0].SetActive(true);
                toggles[1].toggleObject[1].SetActive(true);
                toggles[0].mainObject.SetActive(true);
            }
            else
            {
                toggles[0].toggleObject[1].SetActive(true);
                toggles[1].toggleObject[0].SetActive(true);
                toggles[1].mainObject.SetActive(true);
            }
        }

        /// <summary>
        /// Also serves as the success callback of Register, so a new account lands on a cleared
        /// sign-in tab.
        /// </summary>
        public void DisplaySignIn()
        {
            OnToggle(AccountMenuPage.SignIn);
        }

        public void DisplaySignUp()
        {
            OnToggle(AccountMenuPage.SignUp);
        }

        /// <summary>
        /// Acts as a combined login and logout button. When signed in, OnLogout clears isLoginCheck
        /// and calls back into this method, which on that second pass opens the sign-in popup.
        /// Either path resets the password field tints.
        /// </summary>
        public void OnShowSignPopup()
        {
            if (main.isLoginCheck)
            {
                OnLogout();
            }
            else
            {
                OnToggle(AccountMenuPage.SignIn);
                signPopupObject.SetActive(true);
            }
            PasswordValueChageEmpty();
        }

        /// <summary>
        /// Closing the popup while signed out navigates to the screen_ParentsGradeCard screen.
        /// Closing it while signed in only hides it and clears the fields.
        /// </summary>
        public void OnCloseSignPopup()
        {
            signPopupObject.SetActive(false);
            SignStringEmpty();
            if(main.isLoginCheck== false)
            {
                ScreenMove("screen_ParentsGradeCard");

            }

        }

        public void OnShowPasswordChangePopup()
        {
            passwordChangePopupObject.SetActive(true);
            PasswordValueChageEmpty();
        }

        public void OnClosePasswordChangePopup()
        {
            passwordChangePopupObject.SetActive(false);
            PasswordChangeStringEmpty();
        }

        /// <summary>
        /// A blank sign-in email field queues the EMAIL_EMPTY notice.
        /// </summary>
        public void OnShowPinCodePasswordChange()
        {
            string email = signInPopup.email.text;
            if (email.Equals(string.Empty))
            {
                errorText = Localization.Localization.LT("EMAIL_EMPTY");
                errorFinished = true;
                return;
            }
        }

        /// <summary>
        /// Reopening through OnShowSignPopup means that when a user is signed in, this logs them
        /// out before showing the popup.
        /// </summary>
        public void OnClosePinCodePasswordChange()
        {
            pinPasswordChangeObject.SetActive(false);
            PinCodePasswordChangeStringEmpty();
            OnShowSignPopup();
        }

        /// <summary>
        /// Clears the text of the given field; there is one overload for InputField and one for
        /// Text.
        /// </summary>
        public void OnStringEmpty(InputField text)
        {
            text.text = string.Empty;
        }

        public void OnStringEmpty(Text text)
        {
            text.text = string.Empty;
        }

        public void OnShowPurchaseTicket()
        {
            purchaseTicketPopupObjects[0].SetActive(true);
        }

        public void OnShowPurchase2Ticket()
        {
            purchaseTicketPopupObjects[1].SetActive(true);
        }

        public void OnClosePurchaseTicket()
        {
            purchaseTicketPopupObjects[0].SetActive(false);
            purchaseTicketPopupObjects[1].SetActive(false);
        }

        /// <summary>
        /// Clears both the sign-in and sign-up inputs, including the hidden coupon field.
        /// </summary>
        private void SignStringEmpty()
        {
            signInPopup.email.text = string.Empty;
            signInPopup.password.text = string.Empty;
            signUpPopup.email.text = string.Empty;
            signUpPopup.password.text = string.Empty;
            signUpPopup.reEnterPassword.text = string.Empty;
            signUpPopup.coupon.text = string.Empty;
        }

        private void MainStringEmpty()
        {
            main.email.text = string.Empty;
            main.promoCode.text = string.Empty;
        }

        private void PasswordChangeStringEmpty()
        {
            passwordChangePopup.currentPassword.text = string.Empty;
            passwordChangePopup.newPassword.text = string.Empty;
            passwordChangePopup.reEnterPassword.text = string.Empty;
        }

        private void PinCodePasswordChangeStringEmpty()
        {
            pinPasswordChange.email.text = string.Empty;
            pinPasswordChange.newPassword.text = string.Empty;
            pinPasswordChange.rePassword.text = string.Empty;
            pinPasswordChange.pinCode.text = string.Empty;
        }

        /// <summary>
        /// Checks run in this order: empty email, empty password, mismatched confirmation, then the
        /// password policy. The first failure queues its notice and stops, so only one message is
        /// shown.
        /// </summary>
        public void OnRegister()
        {
            string email = signUpPopup.email.text;
            string password = signUpPopup.password.text;
            string rePassword = signUpPopup.reEnterPassword.text;
            if (email.Equals(string.Empty))
            {
                errorText = Localization.Localization.LT("EMAIL_EMPTY");
                errorFinished = true;
                return;
            }
            if (password.Equals(string.Empty))
            {
                errorText = Localization.Localization.LT("PASSWORD_EMPTY");
                errorFinished = true;
                return;
            }
            if (!password.Equals(rePassword))
            {
                errorText = Localization.Localization.LT("PASSWORD_NOMATCHING");
                errorFinished = true;
                return;
            }
            if (CheckPasswordIsValid(email, password))
            {
                CommonUI.Instance.Network.Register(email, password, DisplaySignIn);
            }
        }

        /// <summary>
        /// The email is recorded before the network call so that a later password change can check
        /// the policy against it. On success Initialize rebuilds the screen.
        /// </summary>
        public void OnLogin()
        {
            string email = signInPopup.email.text;
            string password = signInPopup.password.text;
            if (email.Equals(string.Empty))
            {
                errorText = Localization.Localization.LT("EMAIL_EMPTY");
                errorFinished = true;
                return;
            }
            if (password.Equals(string.Empty))
            {
                errorText = Localization.Localization.LT("PASSWORD_EMPTY");
                errorFinished = true;
                return;
            }
            currentEmail = signInPopup.email.text;
            CommonUI.Instance.Network.Login(email, password, Initialize);
        }

        /// <summary>
        /// The local UI is reset immediately, without waiting for the network logout. isLoginCheck
        /// is cleared before OnShowSignPopup so that call opens the popup instead of logging out
        /// again.
        /// </summary>
        public void OnLogout()
        {
            CommonUI.Instance.Network.LogOut();

            main.email.text = string.Empty;
            main.subscriptionActives[0].SetActive(true);
            main.subscriptionActives[1].SetActive(false);
            main.loginCheck.text = Localization.Localization.LT("LOGIN");
            main.isLoginCheck = false;
            passwordButtonObject.SetActive(false);
            OnShowSignPopup();
        }

        public void OnForgotPassword()
        {
            string email = signInPopup.email.text;
            if (email.Equals(string.Empty))
            {
                errorText = Localization.Localization.LT("EMAIL_EMPTY");
                errorFinished = true;
                return;
            }
            CommonUI.Instance.Network.ForgetPassword(email);
        }

        /// <summary>
        /// IsNullOrEmpty is used here, while the other validators compare with string.Empty; an
        /// empty value in any of the three fields gives the same PASSWORD_EMPTY notice.
        /// </summary>
        public void OnPasswordChange()
        {
            string currentPassword = passwordChangePopup.currentPassword.text;
            string password = passwordChangePopup.newPassword.text;
            string rePassword = passwordChangePopup.reEnterPassword.text;

            if (string.IsNullOrEmpty(currentPassword) ||
                string.IsNullOrEmpty(password) || string.IsNullOrEmpty(rePassword))
            {
                errorText = Localization.Localization.LT("PASSWORD_EMPTY");
                errorFinished = true;
                return;
            }

            if (!string.Equals(password,rePassword))
            {
                errorText = Localization.Localization.LT("PASSWORD_NOMATCHING");
                errorFinished = true;
                return;
            }

            if (CheckPasswordIsValid(currentEmail, password))
            {
                CommonUI.Instance.Network.ChangePassword(currentPassword, password, ChangePasswordFinish);
            }
        }


        public void OnShowSubscriptionInfo()
        {
            subscriptionInfo.SetActive(true);
        }

        public void OnCloseSubscriptionInfo()
        {
            subscriptionInfo.SetActive(false);
        }

        /// <summary>
        /// Runs after a successful password change. It applies the same signed-out UI reset as
        /// OnLogout without calling LogOut on the network, then shows the sign-in popup so the user
        /// signs in again.
        /// </summary>
        private void ChangePasswordFinish()
        {
            OnClosePasswordChangePopup();
            main.email.text = string.Empty;
            main.subscriptionActives[0].SetActive(true);
            main.subscriptionActives[1].SetActive(false);
            main.loginCheck.text = Localization.Localization.LT("LOGIN");
            main.isLoginCheck = false;
            passwordButtonObject.SetActive(false);
            OnShowSignPopup();
        }

        /// <summary>
        /// The policy reports a key that is passed through Localization.LT for the notice.
        /// remainingDays is requested but not used. A failure queues the notice, and the caller
        /// only proceeds on true.
        /// </summary>
        private bool CheckPasswordIsValid(string email, string password)
        {
            PasswordPolicy passwordPolicy = PasswordPolicy.ActivePolicy;


            string errorMessage = string.Empty;
            long? remainingDays = 0;
            bool valid = passwordPolicy.MatchPasswordWithUserInfo(password, email, out errorMessage,
                                                                  out remainingDays);
            if (!valid)
            {
                errorText = Localization.Localization.LT(errorMessage);
                errorFinished = true;
            }
            return valid;
        }

        /// <summary>
        /// Restores the default tint on all four password fields that PasswordEndCheck can
        /// highlight.
        /// </summary>
        public void PasswordValueChageEmpty()
        {
            passwordChangePopup.newPassword.GetComponent<Image>().color = defaultInputColor;
            passwordChangePopup.reEnterPassword.GetComponent<Image>().color = defaultInputColor;
            signUpPopup.password.GetComponent<Image>().color = defaultInputColor;
            signUpPopup.reEnterPassword.GetComponent<Image>().color = defaultInputColor;
        }

        /// <summary>
        /// type 0 checks the change-password popup and type 1 the sign-up popup; other values do
        /// nothing. The colors are touched only when both fields are non-empty. For example, "abc"
        /// against "abd" tints both light red, and a field left empty keeps whatever tint it had.
        /// </summary>
        public void PasswordEndCheck(int type)
        {
            switch (type)
            {
                case 0:
                    if (passwordChangePopup.newPassword.text.Length > 0 && passwordChangePopup.reEnterPassword.text.Length > 0)
                    {
                        if (!passwordChangePopup.newPassword.text.Equals(passwordChangePopup.reEnterPassword.text))
                        {
                            passwordChangePopup.newPassword.GetComponent<Image>().color = incorrectInputHighlightColor;
                            passwordChangePopup.reEnterPassword.GetComponent<Image>().color = incorrectInputHighlightColor;
                        }
                        else
                        {
                            passwordChangePopup.newPassword.GetComponent<Image>().color = defaultInputColor;
                            passwordChangePopup.reEnterPassword.GetComponent<Image>().color = defaultInputColor;
                        }
                    }

                    break;
                case 1:
                    if (signUpPopup.password.text.Length > 0 && signUpPopup.reEnterPassword.text.Length > 0)
                    {
                        if (!signUpPopup.password.text.Equals(signUpPopup.reEnterPassword.text))
                        {
                            signUpPopup.password.GetComponent<Image>().color = incorrectInputHighlightColor;
                            signUpPopup.reEnterPassword.GetComponent<Image>().color = incorrectInputHighlightColor;
                        }
                        else
                        {
                            signUpPopup.password.GetComponent<Image>().color = defaultInputColor;
                            signUpPopup.reEnterPassword.GetComponent<Image>().color = defaultInputColor;
                        }
                    }

                    break;
            }
        }


        /// <summary>
        /// A null array counts as length zero, so every index from 0 upward is rejected with a
        /// logged error instead of throwing.
        /// </summary>
        public void OnBuyTicket(int index)
        {
            int count = paymentUIs != null ? paymentUIs.Length : 0;
            if (index >= count)
            {
                Debug.LogErrorFormat("Invalid ticked button index: {0}", index);
                return;
            }

            PaymentUI ui = paymentUIs[index];
            if (ui == null)
            {
                Debug.LogErrorFormat("Payment UI information for button {0} is null.", index);
                return;
            }
            
            PaymentBuy(ui);

        }

        public void OnBuyTicket2(int index)
        {
            int count = paymentIndividualUIs != null ? paymentIndividualUIs.Length : 0;
            if (index >= count)
            {
                Debug.LogErrorFormat("Invalid ticked button index: {0}", index);
                return;
            }

            PaymentUI ui = paymentIndividualUIs[index];
            if (ui == null)
            {
                Debug.LogErrorFormat("PaymentIndividua UI information for button {0} is null.", index);
                return;
            }
            
            PaymentBuy(ui);
        }

        /// <summary>
        /// InitializePaymentUI is the completion callback. Because ticketBuy is raised here, that
        /// callback's next completed run performs a full Initialize.
        /// </summary>
        private void PaymentBuy(PaymentUI paymentUI)
        {
            Debug.LogFormat("Requesting Purchase: {0} {1} {2}", paymentUI.productID, paymentUI.type, paymentUI.period);
            CommonUI.Instance.Network.PaymentBuy(paymentUI.productID, paymentUI.type, paymentUI.period, paymentUI.courseID, InitializePaymentUI);
            ticketBuy = true;
        }

        /// <summary>
        /// A blank code queues the ENTER_TEXT notice and sends nothing.
        /// </summary>
        public void OnSendPromocode()
        {
            string code = main.promoCode.text;
            if (code.Equals(string.Empty))
            {
                errorText = Localization.Localization.LT("ENTER_TEXT");
                errorFinished = true;
                return;
            }
            CommonUI.Instance.Network.PromoCode(code, PromocodeFinish);
        }

        /// <summary>
        /// Clears the code field and recomputes only the purchased indicator from the manager's
        /// current data; prices are not refreshed.
        /// </summary>
        private void PromocodeFinish()
        {
            main.promoCode.text = string.Empty;
            UpdateSubscriptionUi(accountManager.Information.SubscriptionInformation, accountManager.Information.PurchasedCoursesInformation);
        }


        public void ScreenMove(string screenID)
        {
            CommonUI.Instance.screenNavigation.ScreenMove(screenID);
        }


        public void ScreenBack()
        {
            CommonUI.Instance.screenNavigation.ScreenBack();
        }

        /// <summary>
        /// A second login popup. Its close handler mirrors OnCloseSignPopup, including the
        /// navigation when signed out.
        /// </summary>
        [SerializeField]
        GameObject kakaoLoginPopup;
        public void OnShowKakaoSignPopup()
        {
            kakaoLoginPopup.SetActive(true);
            
        }

        public void OnCloseKakaoSignPopup()
        {
            kakaoLoginPopup.SetActive(false);
            SignStringEmpty();
            if (main.isLoginCheck == false)
            {
                ScreenMove("screen_ParentsGradeCard");

            }
        }

        /// <summary>
        /// Hides the popup without clearing fields or navigating. AccountInformationInitialize uses
        /// it once an account is present, and OnKakaoLogin passes it as the success callback.
        /// </summary>
        public void KakaoSingPopupClose()
        {
            kakaoLoginPopup.SetActive(false);
        }


        public void OnKakaoLogin() {
            CommonUI.Instance.KakaoLogin(KakaoSingPopupClose);
		}
                

        public void OnKakaoLogout() {
            
        }

    }
}
