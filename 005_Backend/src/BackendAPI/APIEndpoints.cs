/*
 * Holds the three base URLs the API client uses, one each for accounts, authentication and
 * regional calls. Each starts at its built-in default. Setting a property to null or empty
 * restores that default, and any other value is checked and normalised by FixEndpoint before it is
 * stored.
 */
using System;

namespace BackendAPI
{
    public sealed class APIEndpoints
    {
        #region Constants

        private const string DefaultAccountsEndpoint = "https://account.example-backend.example/";
        private const string DefaultAuthenticationEndpoint = "https://account.example-backend.example/";
        private const string DefaultRegionalEndpoint = "https://region-seoul.example-backend.example/";

        #endregion

        #region Private variables

        /// <summary>
        /// These fields only ever hold a default or a FixEndpoint result, so every stored endpoint
        /// ends with '/'.
        /// </summary>
        private string accountsEndpoint = DefaultAccountsEndpoint;
        private string authenticationEndpoint = DefaultAuthenticationEndpoint;
        private string regionalEndpoint = DefaultRegionalEndpoint;

        #endregion

        #region Properties

        public string AccountsEndpoint
        {
            get { return accountsEndpoint; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    accountsEndpoint = FixEndpoint(value, "value");
                else
                    accountsEndpoint = DefaultAccountsEndpoint;
            }
        }

        public string AuthenticationEndpoint
        {
            get { return authenticationEndpoint; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    authenticationEndpoint = FixEndpoint(value, "value");
                else
                    authenticationEndpoint = DefaultAuthenticationEndpoint;
            }
        }

        public string RegionalEndpoint
        {
            get { return regionalEndpoint; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    regionalEndpoint = FixEndpoint(value, "value");
                else
                    regionalEndpoint = DefaultRegionalEndpoint;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The constructor is internal, so only code in this assembly can create an instance.
        /// </summary>
        internal APIEndpoints()
        {
        }

        #endregion

        #region Internal static methods

        internal static string FixEndpoint(string endpointUrl, string parameterName)
        {
            Uri endpoint;
            if (!Uri.TryCreate(endpointUrl, UriKind.Absolute, out endpoint))
                throw new ArgumentException("The endpoint is not a valid URI.", parameterName);

            if (!endpointUrl.EndsWith("/"))
                endpointUrl += '/';

            return endpointUrl;
        }

        #endregion
    }
}
