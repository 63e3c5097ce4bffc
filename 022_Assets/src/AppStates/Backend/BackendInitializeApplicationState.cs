using AppSystem;
using BackendAPI;
using BackendAPI.Simple.Application;
using UnityEngine;

namespace LearningLibrary
{
	/// <summary>
	/// Backend application initialization state.
	/// Asks the backend whether it supports this version of the app and keeps the state it is
	/// registered on from unloading while the answer is pending.
	/// </summary>
	public class BackendInitializeApplicationState : IAppState
	{
		public delegate void ApplicationServerVersionMismatch(long applicationVersion, long supportedVersion);

		// Raised when the version the backend supports differs from this app's version.
		public event ApplicationServerVersionMismatch OnApplicationServerVersionMismatch;

		// The app/init request while it is pending.
		private APIRequest<Applications.ApplicationInfo> initializeRequest;

		// This app's version as sent to the backend.
		private int applicationVersion;

		private bool initialized;
		private bool supported;
		private bool cancelStateChange;


		/// <summary>
		/// Gets a value indicating whether the backend has answered the app's initialization.
		/// </summary>
		public bool Initialized
		{
			get { return this.initialized; }
		}

		/// <summary>
		/// Gets a value indicating whether the backend supports this version of the app.
		/// </summary>
		public bool Supported
		{
			get { return this.supported; }
		}

		public bool CancelStateChange
		{
			get { return this.cancelStateChange; }
			set { this.cancelStateChange = value; }
		}


		/// <summary>
		/// Sends the app's bundle ID and version to the backend (app/init); the answer is handled on the state's update.
		/// </summary>
		public void InitializeApplication()
		{
			if (this.initializeRequest != null)
			{
				return;
			}

			IApplicationInfo applicationInfo = new UnityApplicationInfo();
			this.applicationVersion = applicationInfo.ApplicationVersion;

			Debug.LogFormat("Initializing application {0} version {1} ({2}) with the backend.", applicationInfo.BundleID, applicationInfo.ApplicationVersion, applicationInfo.ApplicationFullVersion);
			this.initializeRequest = Applications.InitializeApplication(applicationInfo.BundleID, applicationInfo.ApplicationVersion, applicationInfo.ApplicationFullVersion);
		}


		#region IAppState

		public void OnStateEnter()
		{
		}

		public void OnStateExit()
		{
		}

		public bool OnStateLoading()
		{
			return true;
		}

		public bool OnStateUnloading()
		{
			// Hold while the backend is being asked.
			return this.initializeRequest == null;
		}

		public void OnStateUpdate()
		{
			if (this.initializeRequest == null || this.initializeRequest.IsDone == false)
			{
				return;
			}

			APIRequest<Applications.ApplicationInfo> request = this.initializeRequest;
			this.initializeRequest = null;

			if (request.IsSuccessful)
			{
				long supportedVersion = request.Response.Version;
				this.initialized = true;
				this.supported = true;

				AppStateVariables.BackendApplicationVersion = supportedVersion;
				AppStateVariables.BackendVersionUnsupported = false;
				AppStateVariables.BackendVersionOutdated = this.applicationVersion < supportedVersion;

				Debug.LogFormat("Application initialized: backend application version {0}, app version {1}.", supportedVersion, this.applicationVersion);

				if (supportedVersion != this.applicationVersion && OnApplicationServerVersionMismatch != null)
				{
					OnApplicationServerVersionMismatch(this.applicationVersion, supportedVersion);
				}
			}
			else if (request.Error == "APP_NOT_SUPPORTED" || request.Error == "APP_VERSION_TOO_OLD" || request.Error == "APP_VERSION_TOO_NEW")
			{
				this.initialized = true;
				this.supported = false;

				AppStateVariables.BackendVersionUnsupported = true;

				Debug.LogErrorFormat("The backend doesn't support this application version {0}: {1}", this.applicationVersion, request.Error);

				if (OnApplicationServerVersionMismatch != null)
				{
					OnApplicationServerVersionMismatch(this.applicationVersion, AppStateVariables.BackendApplicationVersion);
				}
			}
			else
			{
				// Not answered: tried again when the backend becomes available again.
				Debug.LogErrorFormat("Application initialization failed: {0}", request.Error);
			}
		}

		public void OnStateCancel()
		{
		}

		#endregion
	}
}
