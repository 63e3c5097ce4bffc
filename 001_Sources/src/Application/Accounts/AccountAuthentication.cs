/*
 * Signs an account in and out against the backend: password or hash logins, refresh-token logins,
 * external logins, offline logins from stored data, and auto-login from persisted data. A
 * credential login sends an authentication request whose callback, built by
 * CreateAuthenticationCallback, persists auto-login data, builds a session from the returned
 * refresh token and passes it to ActivateAccountSession. ActivateAccountSession waits for the
 * session to be active, stores account and subscription information, makes it the default session
 * and raises OnAccountChanged. The pending request and the activation flag together form
 * IsAuthenticating, which turns away a second login while one is in flight. External logins call
 * PrepareExternalAuthentication first and then hand their request to
 * FinalizeExternalAuthentication.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackendAPI;
using UnityEngine;

namespace Accounts
{
    public class AccountAuthentication
    {
        private AccountPersistence persistence;
        /// <summary>
        /// Backend request currently in flight, or null. It is cleared only at the end of the
        /// callback built by CreateAuthenticationCallback.
        /// </summary>
        private APIRequest<Authentication.RefreshToken> authenticateRequest;
        /// <summary>
        /// The non-account default session that was in place before an account session was
        /// activated; Deauthenticate restores it.
        /// </summary>
        private Session previousDefaultSession;

        /// <summary>
        /// True only after AuthenticateOffline has loaded stored account data; a successful session
        /// activation or Deauthenticate resets it.
        /// </summary>
        private bool isOffline;
        private bool isActivatingSession;

        public delegate void AccountChanged(string email, bool offline);

        private string deviceID = string.Empty;
        private string deviceName = string.Empty;
        private string deviceModel = string.Empty;

        /// <summary>
        /// Starts as an empty handler so the event can be invoked without a null check.
        /// </summary>
        private AccountChanged onAccountChanged = (string a, bool b) => { };

        /// <summary>
        /// External auto-login handlers, tried in registration order; the first one that accepts
        /// the stored data handles it.
        /// </summary>
        private List<IAutoLoginImplementation> autoLoginImplementations = new List<IAutoLoginImplementation>();

        public event AccountChanged OnAccountChanged
        {
            add
            {
                onAccountChanged += value;
            }
            remove
            {
                onAccountChanged -= value;
            }
        }

        public bool IsAuthenticating
        {
            get
            {
                // True while a backend request is pending or a session is being activated, so both
                // phases of a login count as busy.
                return isActivatingSession || authenticateRequest != null;
            }
        }

        public bool IsOffline
        {
            get
            {
                return isOffline;
            }
        }

        public string DeviceID
        {
            get
            {
                return deviceID;
            }
        }
        public string DeviceName
        {
            get
            {
                return deviceName;
            }
        }
        public string DeviceModel
        {
            get
            {
                return deviceModel;
            }
        }

        public AccountAuthentication(AccountPersistence persistence, string deviceID, string deviceName, string deviceModel)
        {
            this.persistence = persistence;
            this.deviceID = deviceID;
            this.deviceName = deviceName;
            this.deviceModel = deviceModel;
        }

        public void AuthenticatePassword(string email, string password, OperationFinished onFinished)
        {
            // The password is replaced by the same number of stars, so only its length reaches the
            // log.
            string tmpStarPassword = new string('*', password.Length);
            Debug.LogFormat("Creating Password Hash {0} {1}", email, tmpStarPassword);
            // The hash is derived from both email and password; everything after this point,
            // including persisted auto-login data, sees only the hash.
            string passwordHash = Authentication.GenerateUserPasswordHash(email, password);
            AuthenticatePasswordHash(email, passwordHash, onFinished);
        }
        public void AuthenticateAdminPassword(string email, string password, OperationFinished onFinished)
        {
            string passwordHash = Authentication.GenerateUserPasswordHash(email, password);
            AuthenticateAdminPasswordHash(email, passwordHash, onFinished);
        }

        public void AuthenticatePasswordHash(string email, string passwordHash, OperationFinished onFinished)
        {
            Authenticate(email, passwordHash, null, onFinished);
        }
        public void AuthenticateAdminPasswordHash(string email, string passwordHash, OperationFinished onFinished)
        {
            // A non-null rights array makes Authenticate pick the AuthenticateWithHash overload
            // that requests these rights.
            string[] adminRights = new[] { "content.test.*", "content.review" };
            Authenticate(email, passwordHash, adminRights, onFinished);
        }

        public void AuthenticateToken(string email, Authentication.RefreshToken token, OperationFinished onFinished)
        {
            // An expiry exactly equal to the current UTC time already counts as expired, and no
            // session is created.
            if (DateTime.UtcNow >= token.Expire)
            {
                Debug.LogFormat("{0} >= {1}", DateTime.UtcNow, token.Expire);
                if (onFinished != null)
                {
                    onFinished(false, null, "TOKEN_EXPIRED");
                }
                return;
            }

            // The session is built locally from the token; ActivateAccountSession does the backend
            // activation. This path skips the busy and already-authenticated checks of
            // Authenticate and stores no auto-login data.
            var newSession = Session.CreateSessionFromRefreshToken(email, deviceID, token);
            ActivateAccountSession(newSession, onFinished);
        }

        public void Deauthenticate()
        {
            // Captured because isOffline is reset below, before the branch that needs the old
            // value.
            bool wasOffline = isOffline;
            isOffline = false;
            persistence.ClearInformation();
            persistence.ClearAutoLoginData();
            var currentSession = Session.DefaultSession;
            // Only an account session is revoked and replaced. An offline login has no account
            // session, so in the else branch listeners are told only when the user was offline.
            if (currentSession != null && currentSession.IsAccountSession)
            {
                currentSession.Revoke();

                // Restores the default session saved by ActivateAccountSession, then drops the
                // reference so a later login saves a fresh one.
                Session.DefaultSession = previousDefaultSession;
                previousDefaultSession = null;
                onAccountChanged(string.Empty, isOffline);
            }
            else
            {
                Debug.LogError("Can't restore session, current session isn't account session.");
                if (wasOffline)
                {
                    onAccountChanged(string.Empty, isOffline);
                }
            }
        }
        /// <summary>
        /// Returns true when an attempt was started, with the outcome reported through onFinished.
        /// With no stored data, onFinished receives NO_AUTO_LOGIN. When no external handler
        /// matches, the method returns false without calling onFinished.
        /// </summary>
        public bool AutoLogin(OperationFinished onFinished)
        {
            persistence.LoadAutoLoginData();
            var autoLoginInfo = persistence.AutoLoginInformation;
            if (autoLoginInfo != null)
            {
                if (autoLoginInfo.ExternalLogin)
                {
                    bool foundImplementation = false;
                    int count = autoLoginImplementations.Count;
                    for (int i = 0; i < count; ++i)
                    {
                        var implementation = autoLoginImplementations[i];
                        if (implementation.CanAutoLogin(autoLoginInfo))
                        {
                            foundImplementation = true;
                            implementation.Authenticate(autoLoginInfo, onFinished);

                            break;
                        }
                    }

                    if (!foundImplementation)
                    {
                        Debug.LogException(new NotImplementedException("No auto login implementation found for external authentication."));
                        return false;
                    }
                }
                else
                {
                    // Reuses the stored hash. Stored admin rights, when present, again select the
                    // admin overload in Authenticate.
                    Authenticate(autoLoginInfo.Email, autoLoginInfo.PasswordHash, autoLoginInfo.AdminRights, onFinished);
                }

                return true;
            }
            Debug.LogError("Can't auto login, no auto login information.");

            if (onFinished != null)
            {
                onFinished(false, null, "NO_AUTO_LOGIN");
            }
            return false;
        }

        /// <summary>
        /// Uses only the stored email and does not contact the backend. External logins are allowed
        /// here, with a warning.
        /// </summary>
        public bool AutoLoginOffline(OperationFinished onFinished)
        {
            persistence.LoadAutoLoginData();
            var autoLoginInfo = persistence.AutoLoginInformation;
            if (autoLoginInfo != null)
            {
                if (autoLoginInfo.ExternalLogin)
                {
                    Debug.LogWarningFormat("Authenticating offline with external account ({0}).", autoLoginInfo.Email);
                }
                AuthenticateOffline(autoLoginInfo.Email, onFinished);
                return true;
            }
            Debug.LogError("Can't auto login, no auto login information.");

            if (onFinished != null)
            {
                onFinished(false, null, "NO_AUTO_LOGIN");
            }
            return false;
        }

        public bool PrepareExternalAuthentication(OperationFinished onFinished)
        {
            // Same busy and already-authenticated checks as Authenticate, but the result is
            // returned as a bool so the caller can decide whether to start its own request.
            if (IsAuthenticating)
            {
                object status = authenticateRequest != null ? (object)authenticateRequest.StatusID : "SESSION_ACTIVATION";
                Debug.LogErrorFormat("Another authentication request already started (Status: {0}).", status);
                if (onFinished != null)
                {
                    onFinished(false, authenticateRequest, "ACCOUNT_SIGN_IN_BUSY");
                }
                return false;
            }

            Session currentSession = Session.DefaultSession;
            if (currentSession != null && currentSession.IsAccountSession)
            {
                Debug.LogErrorFormat("Another authenticated session already active. Session {0}.", currentSession);
                if (onFinished != null)
                {
                    onFinished(false, null, "ACCOUNT_ALREADY_AUTHENTICATED");
                }
                return false;
            }

            return true;
        }

        public void FinalizeExternalAuthentication(BackendAPI.APIRequest<BackendAPI.Authentication.RefreshToken> externalRequest)
        {
            // Stored account information is cleared before the external request is tracked.
            // IsAuthenticating stays true until the callback from CreateAuthenticationCallback
            // clears authenticateRequest.
            persistence.ClearInformation();

            Debug.Log("Authenticating external account.");

            authenticateRequest = externalRequest;
        }

        public APIRequest.RequestDoneDelegate<Authentication.RefreshToken> CreateAuthenticationCallback(AutoLoginInformation autoLogin, OperationFinished onFinished, string email)
        {
            var finishedCallback = onFinished;
            // The returned delegate captures autoLogin, email and the finish callback. The same
            // shape serves password logins and external requests.
            return delegate (BackendAPI.APIRequest<Authentication.RefreshToken> request, object userData)
            {
                if (request.IsSuccessful)
                {
                    Debug.Log("Authenticate successful.");

                    var result = request.Response;
                    Debug.LogFormat("Account ID: {0}", result.AccountId);

                    // An empty email, for example from an external login, is replaced by the
                    // account ID as a string. That value then serves as the email for persistence
                    // and the session.
                    if (string.IsNullOrEmpty(email))
                    {
                        email = result.AccountId.ToString();
                    }

                    autoLogin.Email = email;
                    // Auto-login data is persisted before activation, so it is stored even if
                    // activation later fails.
                    persistence.SetAutoLoginInformation(autoLogin);
                    Session newSession = Session.CreateSessionFromRefreshToken(email, deviceID, result);
                    ActivateAccountSession(newSession, finishedCallback);
                }
                else
                {
                    Debug.LogError("Authenticate failed.");
                    if (finishedCallback != null)
                    {
                        finishedCallback(false, request, "AUTHENTICATE");
                    }
                }
                // Cleared after both outcomes. When activation is still running,
                // isActivatingSession keeps IsAuthenticating true.
                authenticateRequest = null;
            };
        }

        public void RegisterAutoLoginImplementation(IAutoLoginImplementation implementation)
        {
            // Registering the same handler twice has no effect, so it is never tried twice.
            if (autoLoginImplementations.Contains(implementation))
            {
                return;
            }

            autoLoginImplementations.Add(implementation);
        }

        private void Authenticate(string email, string passwordHash, string[] adminRights, OperationFinished onFinished)
        {
            // A second login is rejected while one is running; onFinished receives the pending
            // request, if any, together with ACCOUNT_SIGN_IN_BUSY.
            if (IsAuthenticating)
            {
                object status = authenticateRequest != null ? (object)authenticateRequest.StatusID : "SESSION_ACTIVATION";
                Debug.LogErrorFormat("Another authentication request already started (Status: {0}).", status);
                if (onFinished != null)
                {
                    onFinished(false, authenticateRequest, "ACCOUNT_SIGN_IN_BUSY");
                }
                return;
            }

            Session currentSession = Session.DefaultSession;
            // A new login is refused while an account session is active; the caller must call
            // Deauthenticate first.
            if (currentSession != null && currentSession.IsAccountSession)
            {
                Debug.LogErrorFormat("Another authenticated session already active. Session {0}.", currentSession);
                if (onFinished != null)
                {
                    onFinished(false, null, "ACCOUNT_ALREADY_AUTHENTICATED");
                }
                return;
            }

            // Clear all information
            persistence.ClearInformation();

            Debug.LogFormat("Authenticating Account {0}", email);
            // The final false marks this as a non-external login, so AutoLogin later replays it
            // with Authenticate instead of searching the external handlers.
            var autoLoginInfo = new AutoLoginInformation(email, passwordHash, adminRights, false);
            var requestFinished = CreateAuthenticationCallback(autoLoginInfo, onFinished, email);

            // For example, AuthenticateAdminPasswordHash passes two rights and takes the first
            // overload, while AuthenticatePasswordHash passes null and takes the second.
            if (adminRights != null)
            {
                authenticateRequest = Authentication.AuthenticateWithHash(email, passwordHash, adminRights, deviceID, deviceName, deviceModel, requestFinished);
            }
            else
            {
                authenticateRequest = Authentication.AuthenticateWithHash(email, passwordHash, deviceID, deviceName, deviceModel, requestFinished);
            }
        }

        private void AuthenticateOffline(string email, OperationFinished onFinished)
        {
            // The login succeeds only when persistence holds account data for this email.
            // Otherwise it fails with ACCOUNT_EMAIL_MISMATCH and the user stays online.
            if (!persistence.LoadAccountData(email))
            {
                isOffline = false;
                if (onFinished != null)
                {
                    onFinished(false, null, "ACCOUNT_EMAIL_MISMATCH");
                }
                return;
            }
            isOffline = true;
            // Listeners learn of the offline login before onFinished runs.
            onAccountChanged(email, isOffline);
            if (onFinished != null)
            {
                onFinished(true, null, string.Empty);
            }
        }

        private void ActivateAccountSession(Session session, OperationFinished onFinished)
        {
            Session newSession = session;
            if (session == null)
            {
                Debug.LogError("Session is null.");
                if (onFinished != null)
                {
                    onFinished(false, null, "NO_SESSION");
                }
                return;
            }

            // Only one activation may run at a time; a concurrent call fails with SESSION_BUSY and
            // leaves the running one untouched.
            if (isActivatingSession)
            {
                Debug.LogError("Busy activating another session.");
                if (onFinished != null)
                {
                    onFinished(false, null, "SESSION_BUSY");
                }
                return;
            }
            // Set before MakeSureSessionIsActive so that a call arriving during an asynchronous
            // activation is turned away.
            isActivatingSession = true;
            var finishedCallback = onFinished;

            Debug.LogFormat("Activating Session {0}", session);
            session.MakeSureSessionIsActive((bool success, string error) =>
            {
                if (newSession != null && success)
                {
                    Debug.LogFormat("Activated Session {0}", newSession);
                    isOffline = false;

                    var accountInfo = new AccountInformation(newSession.AccountId, newSession.Email, newSession.AdminRole, newSession.AdminRights);
                    persistence.SetAccountInformation(accountInfo);

                    var subscription = new SubscriptionInformation(newSession.SubscriptionType, newSession.SubscriptionExpireDate);
                    persistence.SetSubscriptionInformation(subscription);

                    // The previous session is saved only when the current default is not an
                    // account session, so Deauthenticate returns to a non-account session rather
                    // than to an earlier account.
                    if (Session.DefaultSession == null || !Session.DefaultSession.IsAccountSession)
                    {
                        previousDefaultSession = Session.DefaultSession;
                    }

                    Session.DefaultSession = newSession;
                    // Listeners are told of the new account before the caller's finish callback
                    // runs.
                    onAccountChanged(newSession.Email, isOffline);
                    if (finishedCallback != null)
                    {
                        finishedCallback(true, null, newSession.Email);
                    }
                }
                else
                {
                    Debug.LogErrorFormat("Couldn't activate session: {0}", error);
                    if (finishedCallback != null)
                    {
                        // On failure the third argument carries the session's email, or
                        // NO_SESSION, rather than the error text, which is only logged.
                        string email = newSession == null ? "NO_SESSION" : newSession.Email;
                        finishedCallback(false, null, email);
                    }
                }

                // Reset only after the callbacks have run, so handlers invoked from
                // finishedCallback still see IsAuthenticating as true.
                isActivatingSession = false;
            });
        }
    }
}
