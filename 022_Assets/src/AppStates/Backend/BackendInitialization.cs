using System;
using UnityEngine;

namespace LearningLibrary
{
	/// <summary>
	/// Backend initialization.
	/// This class is responsible for initializing the backend for the app and
	/// setting up all the necessary backend states.
	/// </summary>
	public class BackendInitialization : MonoBehaviour
	{
        // Network state 
		BackendNetworkStatusState networkStatusState;

        // Application state
		BackendInitializeApplicationState initializeApplicationState;

        // Session state.
		BackendInitializeSession initializeSessionState;

        // Update state.
		UpdateDatabasesState updateDatabasesState;

        // Backend configuration asset.
		[SerializeField]
		[Tooltip("Backend configuration asset.")]
		private BackendRuntimeConfiguration runtimeConfiguration;

		// Configuration loaded from asset.
        // Default backend configuration.
        private BackendConfiguration configuration;

		// Api key.
		private string apiKey = string.Empty;

        // Api secret.
		private string apiSecret = string.Empty;

        // ID for state browsing for network and session.
		private int splashStateID = -1; // System default states.
		private int runningStateID = -1;


		private void Start()
		{
            if (this.runtimeConfiguration != null)
            {
                BackendConfiguration configuration = new BackendConfiguration();
                configuration.DeserializeFromJson(this.runtimeConfiguration.ConfigurationText);
                this.configuration = configuration;
            }
            else
            {
                enabled = false;
                Debug.LogError("No backend configuration asset specified.", this);
                return;
            }

            if(this.configuration != null)
            {
                Debug.LogFormat(this, "Configuring backend: {0}", this.configuration.FriendlyName);
                this.apiKey = this.configuration.ApiKey;
                this.apiSecret = this.configuration.ApiSecret;

                Configure(this.configuration.AcceptLanguages, 
                          this.configuration.AccountsApiEndpoint,
                          this.configuration.RegionalApiEndpoint,
                          this.configuration.MaxConcurrentRequests, 
                          this.configuration.RequestTimeout);

                LibraryContent.Database.ContentDatabaseDownloader.DatabaseIndexUrl = this.configuration.ContentDatabaseIndexURL;
            }

			// Grab values from localization initially and also enable change monitoring.
			AcceptLanguagesFromLocalization();
			Localization.Localization.LanguageLoaded += Localization_LanguageLoaded;

            // Create network status state and register as persistent system state.
            // This means the state must exist during the splash and running states.
            this.networkStatusState = new BackendNetworkStatusState();
            this.networkStatusState.OnBackendAvailabilityChanged += networkStatusState_OnBackendAvailabilityChanged;

            // Create application initialization state.
			this.initializeApplicationState = new BackendInitializeApplicationState();
            this.initializeApplicationState.OnApplicationServerVersionMismatch += initializeApplicationState_OnApplicationServerVersionMismatch;

            // Create initialize the session state.
            this.initializeSessionState = new BackendInitializeSession();

            // Create databases state.
            this.updateDatabasesState = new UpdateDatabasesState();

			// Get the state management resources.
			AppSystem.StateMachine stateManager = AppSystem.AppSystem.Application.States;
			AppSystem.UserStates userStates = stateManager.UserStates;


			// Register system app states.
            this.splashStateID = userStates.GetDefaultStateID(AppSystem.UserStates.DefaultStates.ApplicationSplash);
            stateManager.RegisterSystemState(this.splashStateID, this.networkStatusState as AppSystem.IAppState);
            stateManager.RegisterSystemState(this.splashStateID, this.initializeApplicationState as AppSystem.IAppState);
            stateManager.RegisterSystemState(this.splashStateID, this.initializeSessionState as AppSystem.IAppState);
			stateManager.RegisterSystemState(this.splashStateID, this.updateDatabasesState as AppSystem.IAppState);


            this.runningStateID = userStates.GetDefaultStateID(AppSystem.UserStates.DefaultStates.ApplicationRunning);
            stateManager.RegisterSystemState(this.runningStateID, this.networkStatusState as AppSystem.IAppState);
            stateManager.RegisterSystemState(this.runningStateID, this.initializeApplicationState as AppSystem.IAppState);
            stateManager.RegisterSystemState(this.runningStateID, this.initializeSessionState as AppSystem.IAppState);
		}


		/// <summary>
		/// Accepts the languages from localization sub-system.
		/// </summary>
		private void Localization_LanguageLoaded()
		{
			AcceptLanguagesFromLocalization();
		}


		/// <summary>
		/// Accepts the languages from localization sub-system.
		/// </summary>
		private void AcceptLanguagesFromLocalization()
		{
			string acceptLanguagesString = Localization.Localization.LT("ACCEPT_LANGUAGES");
			if (string.IsNullOrEmpty(acceptLanguagesString) == false && string.Equals(acceptLanguagesString, "{ACCEPT_LANGUAGES}") == false)
			{
				string[] acceptLanguages = acceptLanguagesString.Split(new char[] { ','});
				
				if (acceptLanguages != null && acceptLanguages.Length > 0)
				{
					ConfigureAcceptLanguages(acceptLanguages);
				}
			}
		}


		private void Update()
		{
			if (this.initializeApplicationState.Initialized && this.initializeSessionState.SessionInitialized == false && this.initializeApplicationState.Supported)
			{
				this.initializeSessionState.CreateSessionWithKey(this.apiKey, this.apiSecret);

				// download update files.
				this.updateDatabasesState.UpdateDatabases();

				// The app has been initialized for backend access we also need to perform an initial login if needed.
				Accounts.AccountManager accounts = Accounts.AccountManager.Instance();
				Accounts.AccountAuthentication authentication = accounts.Authentication;

				if (authentication.IsAuthenticating == false)
				{
					if (authentication.IsOffline == true)
					{
						authentication.AutoLogin(null);
					}
				}
			}
		}


		void initializeApplicationState_OnApplicationServerVersionMismatch (long applicationVersion, long supportedVersion)
		{
		}


		private void networkStatusState_OnBackendAvailabilityChanged(BackendNetworkStatusState.BackendAvailability availability)
		{
			if (this.initializeApplicationState.Initialized == false)
			{
				if (availability == BackendNetworkStatusState.BackendAvailability.Available)
				{
					// Safe to initialize the backend API services.
					this.initializeApplicationState.InitializeApplication();
				}
			}
		}

		/// <summary>
		/// Called when the object gets destroyed.
		/// </summary>
		void OnDestroy()
		{
			// Unregister the state system resources.
			AppSystem.AppSystem appsystem = AppSystem.AppSystem.Application;

			if (appsystem != null)
			{
				AppSystem.StateMachine statemanager = appsystem.States;
				statemanager.UnregisterSystemState(this.runningStateID, this.networkStatusState as AppSystem.IAppState);
			}

			// Unsubscribe.
			Localization.Localization.LanguageLoaded -= Localization_LanguageLoaded;
		}


		#region Public Interface

		/// <summary>
		/// Configure the specified acceptLanguages, accountsApiEndpoint, regionalApiEndpoint, maxConcurrentRequests and requestTimeout.
		/// </summary>
		/// <param name="acceptLanguages">Accept languages.</param>
		/// <param name="accountsApiEndpoint">Accounts API endpoint.</param>
		/// <param name="regionalApiEndpoint">Regional API endpoint.</param>
		/// <param name="maxConcurrentRequests">Max concurrent requests.</param>
		/// <param name="requestTimeout">Request timeout.</param>
		public void Configure(string[] acceptLanguages, string accountsApiEndpoint, string regionalApiEndpoint, int maxConcurrentRequests, int requestTimeout)
		{
			BackendAPI.Configuration.AcceptLanguages = acceptLanguages;

			BackendAPI.Configuration.APIEndpoints.RegionalEndpoint = regionalApiEndpoint;
			BackendAPI.Configuration.APIEndpoints.AuthenticationEndpoint = accountsApiEndpoint;
			BackendAPI.Configuration.APIEndpoints.AccountsEndpoint = accountsApiEndpoint;
			BackendAPI.Configuration.MaxConcurrentRequests = maxConcurrentRequests;
			BackendAPI.Configuration.RequestTimeout = requestTimeout;

			BackendAPI.Configuration.UserAgent = BackendAPI.Configuration.MakeUserAgentString(Application.productName, Versioning.VersionInfo.FullBuildVersion, SystemInfo.operatingSystem);
		}


		/// <summary>
		/// Configures the accept languages for backend web requests.
		/// </summary>
		/// <param name="acceptLanguages">Accept languages.</param>
		public void ConfigureAcceptLanguages(string[] acceptLanguages)
		{
			BackendAPI.Configuration.AcceptLanguages = acceptLanguages;
		}

		#endregion

	}
}
