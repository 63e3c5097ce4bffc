/*
 * Keeps a single lazily built account manager that wires a persistence object, an authentication
 * object and a profiles object together from the app's data path and device details. Each public
 * operation first checks for a default session, then sends a backend request. That request's
 * callback logs any failure and passes the outcome to the caller's OperationFinished. When
 * authentication reports an account change, the manager refreshes stored or backend data depending
 * on whether the change is offline, logged out or logged in. Subscription state is taken from the
 * VIP expiry date first, then from the standard one.
 */
using System;
using BackendAPI;
using UnityEngine;

namespace Accounts
{
    public class AccountManager
    {
        /// <summary>
        /// Set on the first Instance() call and never cleared, so every later call shares the same
        /// persistence, authentication and profiles objects.
        /// </summary>
        private static AccountManager instance;

        private AccountPersistence information;
        private AccountAuthentication authentication;
        private AccountProfiles profiles;

        public AccountPersistence Information
        {
            get
            {
                return information;
            }
        }

        public AccountAuthentication Authentication
        {
            get
            {
                return authentication;
            }
        }

        public AccountProfiles Profiles
        {
            get
            {
                return profiles;
            }
        }

        public static AccountManager Instance()
        {
            if (instance == null)
            {
                instance = new AccountManager(Application.persistentDataPath, SystemInfo.deviceUniqueIdentifier, SystemInfo.deviceName, SystemInfo.deviceModel);
            }
            return instance;
        }

        private AccountManager(string persistentDataPath, string deviceID, string deviceName, string deviceModel)
        {
            // The persistence object is built first because authentication is given it in its
            // constructor.
            information = new AccountPersistence(persistentDataPath);
            authentication = new AccountAuthentication(information, deviceID, deviceName, deviceModel);
            profiles = new AccountProfiles(persistentDataPath);

            // The manager never unsubscribes, so this handler stays attached as long as the
            // singleton lives.
            authentication.OnAccountChanged += Authentication_OnAccountChanged;
        }

        public void Register(string email, string password, OperationFinished onFinished)
        {
            var session = Session.DefaultSession;
            if (!VerifySession(session, onFinished))
                return;

            // If there is no session, VerifySession has already reported the failure and no
            // request is sent.
            BackendAPI.Accounts.Register(session, email, password, CreateRequestCallback(onFinished));
        }

        public void ForgotPassword(string email, OperationFinished onFinished)
        {
            var session = Session.DefaultSession;
            if (!VerifySession(session, onFinished))
                return;

            BackendAPI.Accounts.ForgotPassword(session, email, CreateRequestCallback(onFinished));
        }

        public void PasswordChange(string currentPassword, string newPassword, OperationFinished onFinished)
        {
            var session = Session.DefaultSession;
            if (!VerifySession(session, onFinished))
                return;

            // The backend call takes the new password before the current one, which is the reverse
            // of this method's parameter order.
            BackendAPI.Accounts.ModifyPassword(session, newPassword, currentPassword, CreateRequestCallback(onFinished));
        }

        public void SendPromoCode(string promoCode, OperationFinished onFinished)
        {
            var session = Session.DefaultSession;
            if (!VerifySession(session, onFinished))
                return;

            var finishedCallback = onFinished;
            PromoCode.ActivatePromoCode(session, promoCode, delegate (APIRequest<PromoCode.PromoCodeActivationResult> request, object userData)
                {
                    if (request.IsSuccessful)
                    {
                        var result = request.Response;
                        // On success, subscription and courses are both updated before the caller
                        // is notified; on failure, the stored information stays as it was.
                        information.SetSubscriptionInformation(CreateSubscriptionInformation(result.StandardSubscriptionExpiryDate, result.VipSubscriptionExpiryDate));
                        information.UpdatePurchasedCourses(result.PurchasedCourses);
                    }
                    else
                    {
                        Debug.LogErrorFormat("Couldn't activate promo code: {0}", request.Error);
                    }

                    // Runs on both outcomes, so a caller that gave a callback always hears back
                    // once the request ends.
                    Finish(finishedCallback, request);
                }
            );
        }

        /// <summary>
        /// Shares ReloadAccountInformation with ReloadCoursesInformation; each applies only its own
        /// part of the fetched account info.
        /// </summary>
        public void ReloadSubscriptionInformation(OperationFinished onFinished)
        {
            ReloadAccountInformation(onFinished, delegate (BackendAPI.Accounts.AccountInfo accountInfo)
                {
                    information.SetSubscriptionInformation(CreateSubscriptionInformation(accountInfo.StandardSubscriptionExpiryDate, accountInfo.VipSubscriptionExpiryDate));
                }
            );
        }

        public void ReloadCoursesInformation(OperationFinished onFinished)
        {
            ReloadAccountInformation(onFinished, delegate (BackendAPI.Accounts.AccountInfo accountInfo)
                {
                    information.UpdatePurchasedCourses(accountInfo.PurchasedCourses);
                }
            );
        }

        private void ReloadAccountInformation(OperationFinished onFinished, Action<BackendAPI.Accounts.AccountInfo> onAccountInfo)
        {
            var session = Session.DefaultSession;
            if (!VerifySession(session, onFinished))
                return;

            var finishedCallback = onFinished;
            BackendAPI.Accounts.GetAccountInfo(session, delegate (APIRequest<BackendAPI.Accounts.AccountInfo> request, object userData)
                {
                    if (request.IsSuccessful)
                    {
                        // The part-specific update runs only on success and always before Finish
                        // notifies the caller.
                        onAccountInfo(request.Response);
                    }
                    else
                    {
                        Debug.LogErrorFormat("Couldn't reload account information: {0}", request.Error);
                    }

                    Finish(finishedCallback, request);
                }
            );
        }

        private void Authentication_OnAccountChanged(string email, bool offline)
        {
            // Three cases: offline reloads what persistence stored; an empty email means logged
            // out and reloads default profiles; otherwise courses and profiles are fetched for the
            // account.
            if (offline)
            {
                // Offline the account's subscription and courses are the ones stored last time
                information.LoadSubscriptionData();
                information.LoadCourseData();
            }
            else if (string.IsNullOrEmpty(email))
            {
                profiles.ReloadDefaultProfiles();
            }
            else
            {
                // Logged in: the account's courses and profiles come from the backend
                ReloadCoursesInformation(null);
                profiles.SynchronizeAccountProfiles(null);
            }
        }

        /// <summary>
        /// Example: if the VIP date is yesterday and the standard date is ten days ahead, the
        /// result is Standard with that date. If both dates are past, the result is None with
        /// DateTime.MinValue. An expiry exactly equal to DateTime.Now counts as expired.
        /// </summary>
        private static SubscriptionInformation CreateSubscriptionInformation(DateTime standardExpireDate, DateTime vipExpireDate)
        {
            if (vipExpireDate > DateTime.Now)
                return new SubscriptionInformation(SubscriptionType.VIP, vipExpireDate);
            if (standardExpireDate > DateTime.Now)
                return new SubscriptionInformation(SubscriptionType.Standard, standardExpireDate);
            return new SubscriptionInformation(SubscriptionType.None, DateTime.MinValue);
        }

        private static APIRequest.RequestDoneDelegate CreateRequestCallback(OperationFinished onFinished)
        {
            var finishedCallback = onFinished;
            return delegate (APIRequest request, object userData)
            {
                if (!request.IsSuccessful)
                {
                    Debug.LogErrorFormat("Account request failed: {0}", request.Error);
                }
                Finish(finishedCallback, request);
            };
        }

        private static void Finish(OperationFinished onFinished, APIRequest request)
        {
            if (onFinished != null)
            {
                // The error string is empty on success and request.Error on failure.
                onFinished(request.IsSuccessful, request, request.IsSuccessful ? string.Empty : request.Error);
            }
        }

        private static bool VerifySession(Session session, OperationFinished onFinished)
        {
            if (session == null)
            {
                // Callers then receive false, a null request and "NO_SESSION", so an
                // OperationFinished handler must cope with a null request.
                Debug.LogError("Account operation can't be finished because there's no session.");

                if (onFinished != null)
                    onFinished(false, null, "NO_SESSION");

                return false;
            }

            return true;
        }
    }
}
