/*
 * Provides a lazily created singleton that runs Kakao sign-in and sign-out through CalmKakao and
 * the account manager's authentication. Sign-in starts only if authentication agrees to prepare an
 * external authentication. After a successful Kakao login, it logs out of Kakao again and reports
 * failure with "KAKAO_AUTHENTICATION_UNAVAILABLE". Sign-out deauthenticates the account only when
 * the saved auto-login was external and the default session is an account session.
 */
using BackendAPI;
using UnityEngine;

namespace Accounts.Kakao
{
    /// <summary>
    /// Signs in and out of the account with a Kakao account, through AccountAuthentication's external authentication.
    /// </summary>
    public class AccountAuthenticateKakao
    {
        private static AccountAuthenticateKakao instance;

        public static AccountAuthenticateKakao Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AccountAuthenticateKakao();
                }
                return instance;
            }
        }

        public void AuthenticateKakao(OperationFinished onFinished)
        {
            AccountAuthentication authentication = AccountManager.Instance().Authentication;
            // A false result ends the call here, and this method reports nothing further itself.
            if (!authentication.PrepareExternalAuthentication(onFinished))
            {
                return;
            }

            CalmKakao.CalmKakao.Login((bool successful, string accessToken, string error) =>
            {
                if (!successful)
                {
                    Debug.LogFormat("Kakao login ended: {0}", error);
                    if (onFinished != null)
                    {
                        onFinished(false, null, error);
                    }
                    return;
                }

                // BackendAPI holds no request trading a Kakao access token for the account's refresh token.
                Debug.LogError("Kakao login: the backend has no Kakao authentication.");
                // Signs out of Kakao so that a Kakao login does not outlive the failed account
                // sign-in.
                CalmKakao.CalmKakao.Logout(null);
                if (onFinished != null)
                {
                    onFinished(false, null, "KAKAO_AUTHENTICATION_UNAVAILABLE");
                }
            });
        }

        public void DeauthenticateKakao(OperationFinished onFinished)
        {
            CalmKakao.CalmKakao.Logout((bool successful, string error) =>
            {
                if (successful)
                {
                    AccountManager accountManager = AccountManager.Instance();
                    AutoLoginInformation autoLogin = accountManager.Information.AutoLoginInformation;
                    Session session = Session.DefaultSession;
                    // Deauthenticates only when all of these hold: auto-login information exists,
                    // it came from an external login, and the default session is an account
                    // session.
                    if (autoLogin != null && autoLogin.ExternalLogin && session != null && session.IsAccountSession)
                    {
                        accountManager.Authentication.Deauthenticate();
                    }
                }
                if (onFinished != null)
                {
                    // Reports the Kakao logout result even when the account was left signed in;
                    // the error is empty on success.
                    onFinished(successful, null, successful ? string.Empty : error);
                }
            });
        }
    }
}
