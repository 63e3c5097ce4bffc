using AppSystem;
using BackendAPI;
using UnityEngine;

namespace LearningLibrary
{
	/// <summary>
	/// Backend session initialization state.
	/// Makes the app's API key session the default backend session, unless an account session is already there.
	/// </summary>
	public class BackendInitializeSession : IAppState
	{
		private bool sessionInitialized;
		private bool cancelStateChange;


		/// <summary>
		/// Gets a value indicating whether the backend session has been made.
		/// </summary>
		public bool SessionInitialized
		{
			get { return this.sessionInitialized; }
		}

		public bool CancelStateChange
		{
			get { return this.cancelStateChange; }
			set { this.cancelStateChange = value; }
		}


		/// <summary>
		/// Creates the default session from the app's API key and secret.
		/// </summary>
		/// <param name="apiKey">API key.</param>
		/// <param name="apiSecret">API secret.</param>
		public void CreateSessionWithKey(string apiKey, string apiSecret)
		{
			if (this.sessionInitialized)
			{
				return;
			}

			Session currentSession = Session.DefaultSession;
			if (currentSession == null || currentSession.IsAccountSession == false)
			{
				Session.DefaultSession = Session.CreateSessionFromAPIKey(apiKey, apiSecret, SystemInfo.deviceUniqueIdentifier);
				Debug.Log("Backend API key session created.");
			}

			this.sessionInitialized = true;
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
			return true;
		}

		public void OnStateUpdate()
		{
		}

		public void OnStateCancel()
		{
		}

		#endregion
	}
}
