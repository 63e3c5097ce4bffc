/*
 * Holds one client's credentials, either an account refresh token or an API key and secret, and
 * from them obtains the short-lived access token that request authorization headers are built
 * from. ForceReactivate, also reached through MakeSureSessionIsActive when access is missing or
 * expired, starts at most one reauthentication at a time and queues every caller's callback under
 * a lock. HandleReactivationResponse stores the new token, and ParseAccessToken decodes its first
 * segment to fill in admin role and rights, subscription dates and country. OnReactivationDone
 * then clears the pending request and runs the queued callbacks. The static DefaultSession and
 * OverrideSession slots let one session stand in for all callers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Utils;
using BackendAPI.Helpers;

namespace BackendAPI
{
    public sealed class Session
    {
        #region Error codes.

        private const string InvalidTokenTypeError = "INVALID_TOKEN_TYPE";

        #endregion

        public delegate void ReactivateCallback(bool success, string errorID);

        #region Variables

        /// <summary>
        /// True only for sessions built from a refresh token; API key sessions set it false and
        /// keep email and account id empty.
        /// </summary>
        private bool isAccountSession;

        private string email;
        private long accountId;
        // These values need to be in sync or interlocked because they are used by both the main thread and the request threads.
        // Currently this is not the case, and we may get strange errors in extreme circumstances.
        private string deviceID;
        private DateTime refreshTokenExpire = DateTime.MinValue;
        private string refreshToken;

        /// <summary>
        /// The API key and secret are set only for key sessions; a non-null key is what makes
        /// IsApiKeySession true and what ForceReactivate falls back to when there is no refresh
        /// token.
        /// </summary>
        private string apiKey;
        private string apiSecret;

        /// <summary>
        /// Access token state is cleared by ForceReactivate and refilled by
        /// HandleReactivationResponse; the expiry is stored in UTC so it can be compared against
        /// DateTime.UtcNow.
        /// </summary>
        private string accessToken;
        private Authentication.AccessTokenType accessTokenType;
        private DateTime accessTokenExpire = DateTime.MinValue;

        private int adminRole;
        private string[] adminRights;

        private DateTime subscriptionStandardExpireDate = DateTime.MinValue;
        private DateTime subscriptionVipExpireDate = DateTime.MinValue;
        private string country;

        /// <summary>
        /// Non-null while a reauthentication is in flight; it is read and replaced under
        /// reactivateSyncObj, and callbacks added meanwhile wait in reactivateCallbacks until
        /// OnReactivationDone.
        /// </summary>
        private APIRequest reactivateRequest = null;
        private object reactivateSyncObj = new object();
        private List<ReactivateCallback> reactivateCallbacks = new List<ReactivateCallback>();

        #endregion

        #region Properties

        public bool IsAccountSession { get { return isAccountSession; } }
        public bool IsApiKeySession { get { return apiKey != null; } }

        public string Email { get { return email; } }
        public long AccountId { get { return accountId; } }
        public string DeviceID { get { return deviceID; } }

        public bool IsValid
        {
            // An API key session never has a refresh token, so it reports false here even while
            // its access token is active.
            get { return (refreshToken != null && refreshTokenExpire > DateTime.UtcNow); }
        }

        public bool IsActive
        {
            get { return (accessToken != null && accessTokenExpire > DateTime.UtcNow); }
        }

        public bool AccessShouldBeReactivated
        {
            get { return ShouldUpdateAccess(); }
        }

        public int AdminRole
        {
            get { return adminRole; }
        }

        public string[] AdminRights
        {
            get { return adminRights; }
        }

        #region Subscription.

        public SubscriptionType SubscriptionType
        {
            get
            {
                // VIP takes precedence: if both expiry dates lie in the future the session reports
                // VIP, and Standard is returned only when VIP has lapsed.
                if (subscriptionVipExpireDate > DateTime.Now)
                    return SubscriptionType.VIP;
                if (subscriptionStandardExpireDate > DateTime.Now)
                    return SubscriptionType.Standard;
                return SubscriptionType.None;
            }
        }

        public DateTime SubscriptionExpireDate
        {
            get
            {
                // Follows the same precedence as SubscriptionType, returning the VIP date first,
                // then the standard one, and DateTime.MinValue when neither is still in the
                // future.
                if (subscriptionVipExpireDate > DateTime.Now)
                    return subscriptionVipExpireDate;
                if (subscriptionStandardExpireDate > DateTime.Now)
                    return subscriptionStandardExpireDate;
                return DateTime.MinValue;
            }
        }

        public DateTime SubscriptionStandardExpireDate
        {
            get { return subscriptionStandardExpireDate; }
        }

        public DateTime SubscriptionVipExpireDate
        {
            get { return subscriptionVipExpireDate; }
        }

        public string Country
        {
            get { return country; }
        }

        #endregion // Subscription.

        #endregion // Properties

        #region Constructors.

        [Serializable]
        private struct SessionInfo //used for reading session tokens
        {
            /// <summary>
            /// Each SerializedProperty names the JSON key read from the access token, so the short
            /// key "accId" fills accountID.
            /// </summary>
            [SerializedProperty("accId")]
            public long? accountID;

            [SerializedProperty("exp")]
            public DateTime expireDate;

            [SerializedProperty("country")]
            public string country;

            /// <summary>
            /// Admin and subscription sections are nullable so ParseAccessToken can skip them by
            /// checking for null when the token does not carry them.
            /// </summary>
            [SerializedProperty("admin")]
            public SessionAdminInfo? admin;

            [SerializedProperty("sub")]
            public SessionSubscriptionInfo? subscription;

            // Constructors.
            private SessionInfo(long accountID)
            {
                this.accountID = accountID;
                this.expireDate = DateTime.MinValue;
                this.country = string.Empty;
                this.admin = null;
                this.subscription = null;
            }
        }

        [Serializable]
        private struct SessionAdminInfo //used for reading session tokens
        {
            [SerializedProperty("role")]
            public int role;

            [SerializedProperty("rights")]
            public string[] rights;

            // Constructors.
            private SessionAdminInfo(int role)
            {
                this.role = role;
                this.rights = null;
            }
        }

        [Serializable]
        private struct SessionSubscriptionInfo //used for reading session tokens
        {
            [SerializedProperty("stdExp")]
            public DateTime standardExpireDate;

            [SerializedProperty("vipExp")]
            public DateTime vipExpireDate;

            // Constructors.
            private SessionSubscriptionInfo(DateTime date)
            {
                this.standardExpireDate = date;
                this.vipExpireDate = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Account session: the account id, token and expiry come from the refresh token, and the
        /// API key fields stay null so reactivation uses the refresh token path.
        /// </summary>
        private Session(string email, string deviceID, Authentication.RefreshToken refreshToken)
        {
            this.isAccountSession = true;

            this.email = email;
            this.deviceID = deviceID;
            this.accountId = refreshToken.AccountId;
            this.refreshToken = refreshToken.Token;
            this.refreshTokenExpire = refreshToken.Expire;

            this.apiKey = null;
            this.apiSecret = null;
        }

        /// <summary>
        /// Key session: refresh token fields are left empty and the expiry is MinValue, so
        /// ForceReactivate takes the API key branch and IsValid stays false.
        /// </summary>
        private Session(string apiKey, string apiSecret, string deviceID)
        {
            this.isAccountSession = false;

            this.email = null;
            this.deviceID = deviceID;
            this.accountId = 0;
            this.refreshToken = null;
            this.refreshTokenExpire = DateTime.MinValue;

            this.apiKey = apiKey;
            this.apiSecret = apiSecret;
        }

        #endregion // Constructors.

        #region Private methods

        /// <summary>
        /// Any access token whose expiry is earlier than now needs renewal, as does a missing one.
        /// </summary>
        private bool ShouldUpdateAccess()
        {
            // If it doesn't have an one we need one.
            if (accessToken == null)
                return true;
            // If it has expired we need one.
            if (accessTokenExpire < DateTime.UtcNow)
                return true;
            return false;
        }

        private void ParseAccessToken()
        {
            // All derived values are reset first, so a missing token, a token without a dot or one
            // whose segment fails to deserialize leaves the session with no admin rights, no
            // subscription and no country.
            this.adminRole = 0;
            this.adminRights = null;
            this.subscriptionStandardExpireDate = DateTime.MinValue;
            this.subscriptionVipExpireDate = DateTime.MinValue;
            this.country = null;

            if (accessToken == null)
                return;

            // Only the text before the first dot is read; for a token "aaa.bbb.ccc" that is "aaa",
            // which is Base64Url-decoded and parsed as UTF-8 JSON.
            int separatorPos = accessToken.IndexOf('.');
            if (separatorPos == -1)
                return;

            byte[] headerData = EncodingHelper.Base64UrlDecode(accessToken.Substring(0, separatorPos));
            string headerJson = Encoding.UTF8.GetString(headerData);
            SessionInfo headerInfo;

            if (Json.TryDeserialize<SessionInfo>(headerJson, false, out headerInfo))
            {
                if (headerInfo.admin != null)
                {
                    SessionAdminInfo adminInfo = headerInfo.admin.Value;

                    this.adminRole = adminInfo.role;
                    if (adminInfo.rights != null)
                    {
                        // The rights are copied element by element into a new array, so later
                        // changes to the deserialized array do not reach adminRights.
                        this.adminRights = new string[adminInfo.rights.Length];
                        for (int r = 0; r < adminInfo.rights.Length; r++)
                            this.adminRights[r] = adminInfo.rights[r];
                    }
                }

                if (headerInfo.subscription != null)
                {
                    SessionSubscriptionInfo subscriptionInfo = headerInfo.subscription.Value;

                    this.subscriptionStandardExpireDate = subscriptionInfo.standardExpireDate;
                    this.subscriptionVipExpireDate = subscriptionInfo.vipExpireDate;
                }

                // Country is taken from the token whenever it deserializes, even if it has no
                // admin or subscription section.
                this.country = headerInfo.country;
            }
        }

        /// <summary>
        /// Clears the current token before sending, then keeps the returned request so
        /// ForceReactivate can see one is pending; the account id is sent as its decimal string.
        /// </summary>
        private void ReactivateSessionWithRefreshToken()
        {
            accessToken = null;
            string accountIdStr = accountId.ToString();
            reactivateRequest = Authentication.Reauthenticate(accountIdStr, refreshToken, deviceID, HandleReactivationResponse);
        }

        private void ReactivateSessionWithAPIKey()
        {
            accessToken = null;
            reactivateRequest = Authentication.AuthenticateWithKey(apiKey, apiSecret, deviceID, HandleReactivationResponse);
        }

        #endregion Private methods.

        #region Callbacks.

        /// <summary>
        /// Runs when reauthentication completes; every outcome ends in OnReactivationDone, so each
        /// queued callback is answered once.
        /// </summary>
        private void HandleReactivationResponse(APIRequest request, object userData)
        {
            // Save the latest access token if the request was using it and the call succeeded.
            if (request.IsSuccessful)
            {
                Authentication.AccessToken accessToken;
                // A successful request is still treated as a failure unless the response parses
                // and carries both a token type and a token.
                if (request.TryGetResponse<Authentication.AccessToken>(out accessToken) && accessToken.TokenType != null && accessToken.Token != null)
                {
                    this.accessToken = accessToken.Token;
                    this.accessTokenType = Authentication.ParseAccessTokenType(accessToken.TokenType);
                    // Converted to UTC so IsActive and ShouldUpdateAccess, which compare against
                    // UtcNow, see the right instant.
                    this.accessTokenExpire = accessToken.Expire.ToUniversalTime();

                    ParseAccessToken();
                    // The token and its parsed values are kept even when the type is unknown, but
                    // callers are told of failure, and GetAuthorizationHeader returns null for
                    // that type.
                    if (this.accessTokenType != Authentication.AccessTokenType.Unknown)
                        OnReactivationDone(true, null);
                    else
                        OnReactivationDone(false, InvalidTokenTypeError);
                }
                else
                {
                    OnReactivationDone(false, "APIREQUEST_INVALID_RESPONSE");
                }
            }
            else
            {
                OnReactivationDone(false, request.Error);
            }
        }

        private void OnReactivationDone(bool success, string errorID)
        {
            lock (reactivateSyncObj)
            {
                reactivateRequest = null;
                // The list is swapped for a fresh one before invoking, so callbacks that start a
                // new reactivation add to the new list rather than to the one being run; callbacks
                // run while the lock is held.
                List<ReactivateCallback> callbacks = reactivateCallbacks;
                reactivateCallbacks = new List<ReactivateCallback>();
                for (int r = callbacks.Count, i = 0; i < r; i++)
                    callbacks[i].Invoke(success, errorID);
            }
        }

        #endregion // Callbacks.

        /// <summary>
        /// A right of "*" grants everything, a right ending in ".*" grants any name starting with
        /// its prefix (for "shop.*", the prefix "shop." matches "Shop.edit" ignoring case), and
        /// anything else must match exactly ignoring case.
        /// </summary>
        private static bool MatchAdminRights(string actualRight, string expectedRight)
        {
            if (String.Equals(actualRight, "*"))
                return true;
            if (actualRight.EndsWith(".*"))
            {
                string base_ = actualRight.Substring(0, actualRight.Length - 1);
                return expectedRight.StartsWith(base_, StringComparison.InvariantCultureIgnoreCase);
            }
            return String.Equals(actualRight, expectedRight, StringComparison.InvariantCultureIgnoreCase);
        }

        #region Public methods.

        internal void OnRequestError(string error, long? errorValue)
        {
        }

        public string GetAuthorizationHeader()
        {
            // Only Bearer tokens produce a header, for example "Bearer abc" for token "abc";
            // Unknown, including the state just after ForceReactivate clears access, yields null.
            switch (accessTokenType)
            {
                case Authentication.AccessTokenType.Bearer:
                    return string.Format("Bearer {0}", accessToken);
                default:
                    return null;
            }
        }

        public APIRequest MakeSureSessionIsActive(ReactivateCallback callback)
        {
            // When access is still current the callback runs at once with success and no error,
            // and null is returned because no request was made.
            if (!ShouldUpdateAccess())
            {
                if (callback != null)
                    callback(true, null);
                return null;
            }
            return ForceReactivate(callback);
        }

        public APIRequest ForceReactivate(ReactivateCallback callback)
        {
            // The lock makes concurrent callers share one pending reauthentication: each callback
            // is queued, but a request is started only when none is already in flight.
            lock (reactivateSyncObj)
            {
                if (callback != null)
                    reactivateCallbacks.Add(callback);

                if (reactivateRequest == null)
                {
                    // Clear the existing access values first.
                    accessToken = null;
                    accessTokenType = Authentication.AccessTokenType.Unknown;
                    accessTokenExpire = DateTime.MinValue;

                    // The refresh token is preferred over the API key; with neither, no request is
                    // made, null is returned and queued callbacks wait until a later reactivation
                    // completes.
                    if (refreshToken != null)
                        ReactivateSessionWithRefreshToken();
                    else if (apiKey != null)
                        ReactivateSessionWithAPIKey();
                    // else: We can't reactivate a session with no credentials.
                }

                return reactivateRequest;
            }
        }

        /// <summary>
        /// Throws on a null name, returns false when the session has no rights, and otherwise
        /// succeeds on the first stored right that matches.
        /// </summary>
        public bool HasAdminRight(string right)
        {
            if (right == null)
                throw new ArgumentNullException("right");

            if (adminRights == null || adminRights.Length == 0)
                return false;

            bool hasRight = false;

            for (int r = 0; r < adminRights.Length; r++)
            {
                if (MatchAdminRights(adminRights[r], right))
                {
                    hasRight = true;
                    break;
                }
            }

            return hasRight;
        }

        public bool HasAdminRights(string[] rights)
        {
            // An empty or null list counts as granted even when the session has no rights at all.
            if (rights == null || rights.Length == 0)
                return true;
            if (adminRights == null || adminRights.Length == 0)
                return false;

            bool allRights = true;

            // Each required right must match some stored right; the outer loop stops at the first
            // one that finds no match, leaving the result false.
            for (int right = 0; right < rights.Length && allRights; right++)
            {
                allRights = false;
                for (int r = 0; r < adminRights.Length; r++)
                {
                    if (MatchAdminRights(adminRights[r], rights[right]))
                    {
                        allRights = true;
                        break;
                    }
                }
            }

            return allRights;
        }

        public APIRequest Revoke()
        {
            // Only do something if the session wasn't revoked already.
            if (deviceID != null && refreshToken != null && refreshTokenExpire > DateTime.UtcNow)
            {
                var revokeRequest = Authentication.RevokeAuthenticatedDevice(this, deviceID, null, null);
                // Immediately mark the session as expired.
                this.refreshTokenExpire = DateTime.UtcNow;
                return revokeRequest;
            }
            return null;
        }

        #endregion Public methods.

        #region Static methods.

        /// <summary>
        /// Same checks as the overload below but with no email, which creates an account session
        /// whose Email is null.
        /// </summary>
        public static Session CreateSessionFromRefreshToken(string deviceID, Authentication.RefreshToken refreshToken)
        {
            if (deviceID == null)
                throw new ArgumentNullException("deviceID");
            if (deviceID.Length == 0)
                throw new ArgumentException("The device ID cannot be empty.", "deviceID");
            if (refreshToken.Token == null)
                throw new ArgumentException("The refresh token is not valid.", "refreshToken");

            return new Session(null, deviceID, refreshToken);
        }

        public static Session CreateSessionFromRefreshToken(string email, string deviceID, Authentication.RefreshToken refreshToken)
        {
            if (deviceID == null)
                throw new ArgumentNullException("deviceID");
            if (deviceID.Length == 0)
                throw new ArgumentException("The device ID cannot be empty.", "deviceID");
            if (refreshToken.Token == null)
                throw new ArgumentException("The refresh token is not valid.", "refreshToken");

            return new Session(email, deviceID, refreshToken);
        }

        public static Session CreateSessionFromAPIKey(string apiKey, string apiSecret, string deviceID)
        {
            if (apiKey == null)
                throw new ArgumentNullException("apiKey");
            if (apiKey.Length == 0)
                throw new ArgumentException("The API key cannot be empty.", "apiKey");
            if (apiSecret == null)
                throw new ArgumentNullException("apiSecret");
            if (apiSecret.Length == 0)
                throw new ArgumentException("The API secret cannot be empty.", "apiSecret");
            if (deviceID == null)
                throw new ArgumentNullException("deviceID");
            if (deviceID.Length == 0)
                throw new ArgumentException("The device ID cannot be empty.", "deviceID");

            return new Session(apiKey, apiSecret, deviceID);
        }

        /// <summary>
        /// Reads return the override whenever one is set, while the setter writes only the default,
        /// so assigning DefaultSession has no visible effect until OverrideSession is cleared back
        /// to null.
        /// </summary>
        public static Session DefaultSession { get { return overrideSession != null ? overrideSession : defaultSession; } set { defaultSession = value; } }
        public static Session OverrideSession { get { return overrideSession; } set { overrideSession = value; } }

        static Session defaultSession;
        static Session overrideSession;

        #endregion // Static methods.
    }
}
