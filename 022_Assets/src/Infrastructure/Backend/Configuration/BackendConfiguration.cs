using System;
using UnityEngine;

namespace LearningLibrary
{

	/// <summary>
	/// Backend configuration.
	/// A set of parameters to use with the backend system.  This defines backend servers to connect to and
	/// other backend access configuration.
	/// </summary>
	[Serializable]
	public class BackendConfiguration
	{
		// Developer friendly name of backend.
		[SerializeField]
		[Tooltip("Developer friendly name.")]
		private string friendlyName;

		// Accept languages string.
		[SerializeField]
		[Tooltip("Accept Languages.")]
		private string[] acceptLanguages;

		// Accounts API endpoint.
		[SerializeField]
		[Tooltip("Accounts API Endpoint.")]
		private string accountsApiEndpoint;

		// Regional API endpoint.
		[SerializeField]
		[Tooltip("Regional API Endpoint.")]
		private string regionalApiEndpoint;

		// Maximum concurrent requests allowed.
		[SerializeField]
		[Range(1, 1024)]
		[Tooltip("Maximum number of concurrent requests.")]
		private int maxConcurrentRequests = 1024;

		// Request timeout.
		[SerializeField]
		[Tooltip("Request timeout (milliseconds).")]
		private int requestTimeout = 5000;

		// API key.
		[SerializeField]
		[Tooltip("API Key")]
		private string apiKey = "YOUR_API_KEY";

		// API secret.
		[SerializeField]
		[Tooltip("API Secret")]
		private string apiSecret = "YOUR_API_SECRET";

		// Backend content database index url.
		[SerializeField]
		[Tooltip("Content Database Index URL")]
		private string contentDatabaseIndexUrl;


		/// <summary>
		/// Initializes a new instance of the <see cref="LearningLibrary.BackendConfiguration"/> class.
		/// </summary>
		public BackendConfiguration()
		{
			this.friendlyName = "no-name";
			this.acceptLanguages = new[] { "en_US" };
			this.accountsApiEndpoint = "127.0.0.1";
			this.regionalApiEndpoint = "127.0.0.1";
			this.maxConcurrentRequests = 1024;
			this.requestTimeout = 5000;
			this.apiKey = string.Empty;
			this.apiSecret = string.Empty;

			this.contentDatabaseIndexUrl = "https://127.0.0.1/content_db.index";
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="LearningLibrary.BackendConfiguration"/> class.
		/// </summary>
		public BackendConfiguration(
			string friendlyName,
			string[] acceptLanguages,
			string accountsApiEndpoint,
			string regionalApiEndpoint,
			int maxConcurrentRequests,
			int requestTimeout,
			string apiKey,
			string apiSecret,
            string contentDatabaseIndexUrl)
		{
			this.friendlyName = friendlyName;
			this.acceptLanguages = acceptLanguages;
			this.accountsApiEndpoint = accountsApiEndpoint;
			this.regionalApiEndpoint = regionalApiEndpoint;
			this.maxConcurrentRequests = maxConcurrentRequests;
			this.requestTimeout = requestTimeout;
			this.apiKey = apiKey;
			this.apiSecret = apiSecret;
			this.contentDatabaseIndexUrl = contentDatabaseIndexUrl;
		}


		/// <summary>
		/// Gets or sets the friendly name of the configuration.
		/// </summary>
		/// <value>The name of the friendly name.</value>
		public string FriendlyName
		{
			get { return this.friendlyName; }
			set { this.friendlyName = value; }
		}


		/// <summary>
		/// Gets or sets the accpet languages to use for locale.
		/// </summary>
		/// <value>The accept languages.</value>
		public string[] AcceptLanguages
		{
			get { return this.acceptLanguages; }
			set { this.acceptLanguages = value; }
		}


		/// <summary>
		/// Gets or sets the accounts API endpoint.
		/// </summary>
		/// <value>The accounts API endpoint.</value>
		public string AccountsApiEndpoint
		{
			get { return this.accountsApiEndpoint; }
			set { this.accountsApiEndpoint = value; }
		}


		/// <summary>
		/// Gets or sets the regional API endpoint.
		/// </summary>
		/// <value>The regional API endpoint.</value>
		public string RegionalApiEndpoint
		{
			get { return this.regionalApiEndpoint; }
			set { this.regionalApiEndpoint = value; }
		}


		/// <summary>
		/// Gets or sets the maximum number of concurrent requests.
		/// </summary>
		/// <value>The maximum number of concurrent requests.</value>
		public int MaxConcurrentRequests
		{
			get { return this.maxConcurrentRequests; }
			set { this.maxConcurrentRequests = value; }
		}


		/// <summary>
		/// Gets or sets the request timeout.
		/// </summary>
		/// <value>The request timeout.</value>
		public int RequestTimeout
		{
			get { return this.requestTimeout; }
			set { this.requestTimeout = value; }
		}


		/// <summary>
		/// Gets or sets the API key.
		/// </summary>
		/// <value>The API key.</value>
		public string ApiKey
		{
			get { return this.apiKey; }
			set { this.apiKey = value; }
		}


		/// <summary>
		/// Gets or sets the API secret.
		/// </summary>
		/// <value>The API secret.</value>
		public string ApiSecret
		{
			get { return this.apiSecret; }
			set { this.apiSecret = value; }
		}


        /// <summary>
        /// Gets or sets the content database index URL.
        /// </summary>
        /// <value>The database index URL.</value>
        public string ContentDatabaseIndexURL
        {
            get { return this.contentDatabaseIndexUrl; }
            set { this.contentDatabaseIndexUrl = value; }
        }

		/// <summary>
		/// Serializes to json.
		/// </summary>
		/// <returns>The to json.</returns>
		public string SerializeToJson()
		{
			string json = Utils.Json.Serialize(this);
			return json;
		}


		/// <summary>
		/// Deserializes from json.
		/// </summary>
		/// <returns><c>true</c>, if from json was successful, <c>false</c> otherwise.</returns>
		/// <param name="json">Json string to deserialize from.</param>
		public bool DeserializeFromJson(string json)
		{	
			BackendConfiguration deserializeConfig = null;

			if (Utils.Json.TryDeserialize<BackendConfiguration>(json, false, out deserializeConfig))
			{
				this.friendlyName = deserializeConfig.friendlyName;
				this.acceptLanguages = deserializeConfig.acceptLanguages;
				this.accountsApiEndpoint = deserializeConfig.accountsApiEndpoint;
				this.apiKey = deserializeConfig.apiKey;
				this.apiSecret = deserializeConfig.apiSecret;
				this.maxConcurrentRequests = deserializeConfig.maxConcurrentRequests;
				this.regionalApiEndpoint = deserializeConfig.regionalApiEndpoint;
				this.requestTimeout = deserializeConfig.requestTimeout;
                this.contentDatabaseIndexUrl = deserializeConfig.contentDatabaseIndexUrl;

				return true;
			}

			return false;
		}
	}
}
