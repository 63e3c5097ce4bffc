using System;
using System.Collections.Generic;

using CalmWeb;
using Utils;

using BackendAPI.Security;

namespace BackendAPI
{
    /// <summary>
    /// The class encapsulates the Accounts BackendAPI.
    /// </summary>
    public static class Accounts
    {
        #region Types

        /// <summary>
        /// A data structure containing generic account settings.
        /// </summary>
        [Serializable]
        public struct AccountInfo
        {
            private long id;
            private string email;
            private int flags;
            private DateTime created;
            private DateTime lastLogin;
            private int loginCount;
            private string country;
            private string continent;
            private string lang;
            private string tzone;
            private DateTime standardSubscriptionExpiryDate;
            private DateTime vipSubscriptionExpiryDate;
            private Dictionary<string, DateTime> purchasedCourses;
            private int recvPush;

            /// <summary>
            /// Gets the ID of the account.
            /// </summary>
            public long ID
            {
                get { return id; }
            }

            /// <summary>
            /// Gets the e-mail of the account.
            /// </summary>
            public string Email
            {
                get { return email; }
            }

            /// <summary>
            /// Gets the flags of the account.
            /// </summary>
            public int Flags
            {
                get { return flags; }
            }

            /// <summary>
            /// Gets the account's creation date in UTC.
            /// </summary>
            public DateTime Created
            {
                get { return created; }
            }

            /// <summary>
            /// Gets the account's last login date in UTC.
            /// </summary>
            public DateTime LastLogin
            {
                get { return lastLogin; }
            }

            /// <summary>
            /// Gets the total login count of the account.
            /// </summary>
            public int LoginCount
            {
                get { return loginCount; }
            }

            /// <summary>
            /// Gets the country code of the account.
            /// </summary>
            public string Country
            {
                get { return country; }
            }

            /// <summary>
            /// Gets the continent code of the account.
            /// </summary>
            public string Continent
            {
                get { return continent; }
            }

            /// <summary>
            /// Gets the language code of the account.
            /// </summary>
            public string Lang
            {
                get { return lang; }
            }

            /// <summary>
            /// Gets the timezone name of the account.
            /// </summary>
            public string TZone
            {
                get { return tzone; }
            }

            /// <summary>
            /// Gets the expiry date for the standard subscription.
            /// </summary>
            public DateTime StandardSubscriptionExpiryDate
            {
                get { return standardSubscriptionExpiryDate; }
            }

            /// <summary>
            /// Gets the expiry date for the VIP subscription.
            /// </summary>
            public DateTime VipSubscriptionExpiryDate
            {
                get { return vipSubscriptionExpiryDate; }
            }

            /// <summary>
            /// Gets the dictionary of purchased courses keyed by course ID.
            /// </summary>
            public Dictionary<string, DateTime> PurchasedCourses
            {
                get { return purchasedCourses; }
            }
            
            /// <summary>
            /// Gets the flag which specified whether the user wants to receive push notifications, or not.
            /// </summary>
            public int RecvPush
            {
                get { return recvPush; }
            }

            internal AccountInfo(long id, string email, int flags,
                                 DateTime created, DateTime lastLogin, int loginCount, 
                                 string country, string continent, string lang, string tzone,
                                 DateTime standardSubscriptionExpiryDate, DateTime vipSubscriptionExpiryDate,
                                 Dictionary<string, DateTime> purchasedCourses, int recvPush)
            {
                this.id = id;
                this.email = email;
                this.flags = flags;
                this.created = created;
                this.lastLogin = lastLogin;
                this.loginCount = loginCount;
                this.country = country;
                this.continent = continent;
                this.lang = lang;
                this.tzone = tzone;
                this.standardSubscriptionExpiryDate = standardSubscriptionExpiryDate;
                this.vipSubscriptionExpiryDate = vipSubscriptionExpiryDate;
                this.purchasedCourses = purchasedCourses;
                this.recvPush = recvPush;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// The priority of any action involving the Accounts system.
        /// </summary>
        private const int AccountsPriority = 100;
        
        internal const string InvalidEmailError = "EMAIL_INVALID";
        #endregion

        #region Properties

        /// <summary>
        /// Gets the API endpoint for the Accounts server.
        /// </summary>
        private static string APIEndpoint
        {
            get { return Configuration.APIEndpoints.AccountsEndpoint; }
        }

        #endregion

        #region Public methods

        public static bool ValidateEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
                return false;

            if (email.Length < 3)
                return false;

            string[] emailParts = email.Split(new char[] { '@' });
            if (emailParts.Length != 2)
                return false;

            string localPart = emailParts[0];
            string domainPart = emailParts[1];

            if (localPart.Length == 0 || domainPart.Length == 0)
                return false;

            var hostType = Uri.CheckHostName(domainPart);

            if (hostType != UriHostNameType.Dns)
                return false;

            return true;
        }

        #region IsEmailUsed
        /// <summary>
        /// Checks whether an e-mail address is already used for an account.
        /// </summary>
        /// 
        /// <param name="session">The session with the actions host.</param>
        /// <param name="email">The email to be checked for existance in the account system.</param>
        /// <param name="doneAction">The action that is invoked when the response is finalized.</param>
        /// <param name="userData">User data that gets stored for the request.</param>
        /// 
        /// <returns>The asynchronous request.</returns>
        [Request(RequiresAuth = true, DisallowsAccountAuth = true)]
        public static APIRequest<bool> IsEmailUsed(
            Session session,
            string email,
            APIRequest.RequestDoneDelegate<bool> doneAction = null,
            object userData = null)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            if (email == null)
                throw new ArgumentNullException("email");

            var request = new APIRequest<bool>(session, doneAction, userData);

            if (ValidateEmail(email) == false)
            {
                request.SetError(InvalidEmailError);
                return request;
            }

            if (BackendAPI.Helpers.RequestHelper.CheckNoAccountSession(request) == false)
                return request;

            request.Priority = Accounts.AccountsPriority;

            QueryData queryData = new QueryData();
            queryData.Add("msg", (int)MsgType.ACCOUNT_EMAIL_USED_REQ);
            queryData.Add("email", email);

            request.MakeGetRequest<JsonObject>(APIEndpoint, "account/isemailused", queryData, (APIRequest req, IWebRequest internalReq, JsonObject response) =>
                {
                    bool isUsed = false;
                    if (response.TryGet<bool>("isUsed", out isUsed))
                        request.SetResponse(isUsed);
                    else
                        request.SetInvalidResponse();

                    return true;
                });

            return request;
        }
        #endregion

        #region Register
        /// <summary>
        /// Performs a register-request.
        /// </summary>
        /// 
        /// <param name="session">The session with the actions host.</param>
        /// <param name="email">The email of the account.</param>
        /// <param name="password">The password, salted with the email address.</param>
        /// <param name="doneAction">The action that is invoked when the response is finalized.</param>
        /// <param name="userData">User data that gets stored for the request.</param>
        /// 
        /// <returns>The asynchronous request.</returns>
        [Request(RequiresAuth = true, DisallowsAccountAuth = true)]
        public static APIRequest Register(
            Session session,
            string email,
            string password,
            APIRequest.RequestDoneDelegate doneAction = null,
            object userData = null)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            if (email == null)
                throw new ArgumentNullException("email");

            if (password == null)
                throw new ArgumentNullException("password");

            APIRequest request = new APIRequest(session, doneAction, userData);

            if (ValidateEmail(email) == false)
            {
                request.SetError(InvalidEmailError);
                return request;
            }

            if (BackendAPI.Helpers.RequestHelper.CheckNoAccountSession(request) == false)
                return request;
            
            PasswordPolicy policy = PasswordPolicy.ActivePolicy;
            if (policy != null)
            {
                string errorCode;
                long? cooldown;
                if (policy.MatchPasswordWithUserInfo(password, email, out errorCode, out cooldown) == false)
                {
                    request.SetError(errorCode, cooldown);
                    return request;
                }
            }
            
            string passwordHash = Authentication.GenerateUserPasswordHash(email, password);

            request.Priority = Accounts.AccountsPriority;

            JsonObject reqData = new JsonObject();
            reqData.Add("msg", MsgType.ACCOUNT_REGISTER_REQ);
            reqData.Add("user", email);
            reqData.Add("pw", passwordHash);

            request.MakePostRequest<JsonObject>(APIEndpoint, "account/register", reqData);

            return request;
        }
        #endregion

        #region ModifyPassword
        /// <summary>
        /// Performs a password-update request.
        /// </summary>
        /// 
        /// <param name="session">The session with the actions host.</param>
        /// <param name="password">The new password, salted with the email address.</param>
        /// <param name="oldPassword">The old password, salted with the email address.</param>
        /// <param name="doneAction">The action that is invoked when the response is finalized.</param>
        /// <param name="userData">User data that gets stored for the request.</param>
        /// 
        /// <returns>The asynchronous request.</returns>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest ModifyPassword(
            Session session,
            string password,
            string oldPassword,
            APIRequest.RequestDoneDelegate doneAction = null,
            object userData = null)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            if (password == null)
                throw new ArgumentNullException("password");

            if (oldPassword == null)
                throw new ArgumentNullException("oldPassword");

            APIRequest request = new APIRequest(session, doneAction, userData);
            if (BackendAPI.Helpers.RequestHelper.CheckAccountSession(request) == false)
                return request;
            
            PasswordPolicy policy = PasswordPolicy.ActivePolicy;
            if (policy != null)
            {
                string errorCode;
                long? cooldown;
                if (policy.MatchPasswordWithUserInfo(password, session.Email, out errorCode, out cooldown) == false)
                {
                    request.SetError(errorCode, cooldown);
                    return request;
                }
            }
            
            string newPasswordHash = Authentication.GenerateUserPasswordHash(session.Email, password);
            string oldPasswordHash = Authentication.GenerateUserPasswordHash(session.Email, oldPassword);

            request.Priority = Accounts.AccountsPriority;

            JsonObject reqData = new JsonObject();
            reqData.Add("msg", MsgType.ACCOUNT_PASSWD_UPDATE_REQ);
            reqData.Add("pw", newPasswordHash);
            reqData.Add("oldpw", oldPasswordHash);

            request.MakePostRequest<JsonObject>(APIEndpoint, "account/modify/password", reqData, null, null);

            return request;
        }
        #endregion

        #region ForgotPassword
        /// <summary>
        /// Performs a forgot-password request.
        /// </summary>
        /// 
        /// <param name="session">The session with the actions host.</param>
        /// <param name="accountEmail">The email of the account to generate the request for.</param>
        /// <param name="doneAction">The action that is invoked when the response is finalized.</param>
        /// <param name="userData">User data that gets stored for the request.</param>
        /// 
        /// <returns>The asynchronous request.</returns>
        [Request(RequiresAuth = true, DisallowsAccountAuth = true)]
        public static APIRequest ForgotPassword(
            Session session,
            string accountEmail,
            APIRequest.RequestDoneDelegate doneAction = null,
            object userData = null)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            if (accountEmail == null)
                throw new ArgumentNullException("accountEmail");

            APIRequest request = new APIRequest(session, doneAction, userData);

            if (BackendAPI.Helpers.RequestHelper.CheckNoAccountSession(request) == false)
                return request;

            request.Priority = Accounts.AccountsPriority;

            JsonObject reqData = new JsonObject();
            reqData.Add("msg", MsgType.ACCOUNT_FORGOT_PASSWD_REQ);
            reqData.Add("user", accountEmail);

            request.MakePostRequest<JsonObject>(APIEndpoint, "account/forgot/password", reqData, null, null);

            return request;
        }
        #endregion

        #region VerifyAccount
        /// <summary>
        /// Performs an account-verification request.
        /// </summary>
        /// 
        /// <param name="session">The session with the actions host.</param>
        /// <param name="accountID">The ID of the account to verify.</param>
        /// <param name="secretKey">The verification secret key to verify with.</param>
        /// <param name="doneAction">The action that is invoked when the response is finalized.</param>
        /// <param name="userData">User data that gets stored for the request.</param>
        /// 
        /// <returns>The asynchronous request.</returns>
        [Request(RequiresAuth = true, DisallowsAccountAuth = true)]
        public static APIRequest VerifyAccount(
            Session session,
            string accountID,
            string secretKey,
            APIRequest.RequestDoneDelegate doneAction = null,
            object userData = null)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            if (accountID == null)
                throw new ArgumentNullException("accountID");

            if (secretKey == null)
                throw new ArgumentNullException("secretKey");

            APIRequest request = new APIRequest(session, doneAction, userData);

            if (BackendAPI.Helpers.RequestHelper.CheckNoAccountSession(request) == false)
                return request;

            request.Priority = Accounts.AccountsPriority;

            JsonObject reqData = new JsonObject();
            reqData.Add("msg", MsgType.ACCOUNT_VERIFY_ACCOUNT_REQ);
            reqData.Add("id", accountID);
            reqData.Add("key", secretKey);

            request.MakePostRequest<JsonObject>(APIEndpoint, "account/verify/account", reqData, null, null);

            return request;
        }
        #endregion

        #region VerifyPasswordChange
        /// <summary>
        /// Performs an verify-password-change request.
        /// </summary>
        /// 
        /// <param name="session">The session with the actions host.</param>
        /// <param name="accountEmail">The e-mail of the account to verify.</param>
        /// <param name="secretKey">The verification secret key to verify with.</param>
        /// <param name="password">The new password.</param>
        /// <param name="doneAction">The action that is invoked when the response is finalized.</param>
        /// <param name="userData">User data that gets stored for the request.</param>
        /// 
        /// <returns>The asynchronous request.</returns>
        [Request(RequiresAuth = true, DisallowsAccountAuth = true)]
        public static APIRequest VerifyPasswordChange(
            Session session,
            string accountEmail,
            string secretKey,
            string password,
            APIRequest.RequestDoneDelegate doneAction = null,
            object userData = null)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            if (accountEmail == null)
                throw new ArgumentNullException("accountEmail");

            if (secretKey == null)
                throw new ArgumentNullException("secretKey");

            if (password == null)
                throw new ArgumentNullException("password");

            APIRequest request = new APIRequest(session, doneAction, userData);

            if (BackendAPI.Helpers.RequestHelper.CheckNoAccountSession(request) == false)
                return request;
            
            PasswordPolicy policy = PasswordPolicy.ActivePolicy;
            if (policy != null)
            {
                string errorCode;
                long? cooldown;
                if (policy.MatchPasswordWithUserInfo(password, accountEmail, out errorCode, out cooldown) == false)
                {
                    request.SetError(errorCode, cooldown);
                    return request;
                }
            }
            
            string passwordHash = Authentication.GenerateUserPasswordHash(accountEmail, password);

            request.Priority = Accounts.AccountsPriority;

            JsonObject reqData = new JsonObject();
            reqData.Add("msg", MsgType.ACCOUNT_VERIFY_PASSWD_REQ);
            reqData.Add("user", accountEmail);
            reqData.Add("key", secretKey);
            reqData.Add("pw", passwordHash);

            request.MakePostRequest<JsonObject>(APIEndpoint, "account/verify/passwordchange", reqData, null, null);

            return request;
        }
        #endregion

        #region GetAccountInfo
        /// <summary>
        /// Gets the account information of the current account.
        /// </summary>
        /// 
        /// <param name="session">The session with the actions host.</param>
        /// <param name="doneAction">The action that is invoked when the response is finalized.</param>
        /// <param name="userData">User data that gets stored for the request.</param>
        /// 
        /// <returns>The asynchronous request.</returns>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest<AccountInfo> GetAccountInfo(
            Session session,
            APIRequest.RequestDoneDelegate<AccountInfo> doneAction = null,
            object userData = null)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            APIRequest<AccountInfo> request = new APIRequest<AccountInfo>(session, doneAction, userData);

            if (BackendAPI.Helpers.RequestHelper.CheckAccountSession(request) == false)
                return request;

            request.Priority = Accounts.AccountsPriority;

            request.MakeGetRequest<AccountInfo>(APIEndpoint, "account/info", null, (APIRequest req, IWebRequest internalReq, AccountInfo response) =>
                {
                    request.SetResponse(response);
                    return true;
                });

            return request;
        }
        #endregion

        #region EditAccountInfo
        /// <summary>
        /// Performs a request to update the account settings.
        /// </summary>
        /// 
        /// <param name="session">The session with the actions host.</param>
        /// <param name="lang">The language code of the current account.</param>
        /// <param name="tzone">The timezone of the current account.</param>
        /// <param name="doneAction">The action that is invoked when the response is finalized.</param>
        /// <param name="userData">User data that gets stored for the request.</param>
        /// 
        /// <returns>The asynchronous request.</returns>
        [Request(RequiresAccountAuth = true)]
        public static APIRequest EditAccountInfo(
            Session session,
            string lang,
            string tzone,
            APIRequest.RequestDoneDelegate doneAction = null,
            object userData = null)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            if (lang == null)
                throw new ArgumentNullException("language");

            if (tzone == null)
                throw new ArgumentNullException("timezone");

            lang = lang.Trim();
            if (lang.Length != 5)
                throw new ArgumentException("The account language must be 5 characters.", "lang");

            tzone = tzone.Trim();
            if (tzone.Length != 5)
                throw new ArgumentException("The account timzone must be 5 characters.", "tzone");

            APIRequest request = new APIRequest(session, doneAction, userData);

            if (BackendAPI.Helpers.RequestHelper.CheckAccountSession(request) == false)
                return request;

            request.Priority = Accounts.AccountsPriority;

            JsonObject reqData = new JsonObject();
            reqData.Add("msg", MsgType.ACCOUNT_INFO_UPDATE_REQ);
            reqData.Add("lang", lang);
            reqData.Add("tzone", tzone);

            request.MakePostRequest<JsonObject>(APIEndpoint, "account/info", reqData);

            return request;
        }
        #endregion

        #endregion
    }
}
