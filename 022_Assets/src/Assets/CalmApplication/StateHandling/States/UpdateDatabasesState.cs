using AppSystem;
using LibraryContent.Database;
using UnityEngine;
using System.IO;

/// <summary>
/// Download state for databases.
/// </summary>
namespace LearningLibrary
{
	/// <summary>
	/// A state to check if databases needs updates.
	/// </summary>
	public class UpdateDatabasesState : IAppState
	{
		public const string ResourceDatabaseName = "resource";

		/// <summary>
		/// Initializes a new instance of the LearningLibrary.UpdateDatabasesState
		/// class.
		/// </summary>
		public UpdateDatabasesState()
		{
			if (!hasRegisteredResourceDatabase)
			{
				hasRegisteredResourceDatabase = true;
				RegisterResourceDatabase();
			}
		}

		#region Public Interface

		#region Interface of IAppState
		private bool cancelStateChange;

		/// <summary>
		/// Gets or sets a value indicating whether state loading or unloading
		/// should be cancelled - to be used for states with delayed loading,
		/// unloading etc. The flag will be reset before calling OnStateLoading
		/// and OnStateUnloading.
		/// </summary>
		/// <value><c>true</c> if cancel state change; otherwise, <c>false</c>.</value>
		public bool CancelStateChange
		{
			get { return cancelStateChange; }
			set { cancelStateChange = value; }
		}

		/// <summary>
		/// Called when the state has finished loading. Use this to put any
		/// initalization which was dependent on loading the scene.
		/// </summary>
		public void OnStateEnter()
		{

		}

		/// <summary>
		/// Called when the state has finished unloading and is ready to change
		/// to the next state.
		/// </summary>
		public void OnStateExit()
		{

		}

		/// <summary>
		/// Use this to load anything that needs to be initalized before the
		/// scene is loaded.
		/// </summary>
		/// <returns><c>true</c>, if state is done loading, <c>false</c> otherwise.</returns>
		public bool OnStateLoading()
		{
			return true;
		}

		/// <summary>
		/// Use this method to unload anything that needs unloading before
		/// switcing scene.
		/// </summary>
		/// <returns><c>true</c>, if unloading is done, <c>false</c> if the state
		/// should stay active until unloaded.</returns>
		public bool OnStateUnloading()
		{
			if (ContentDatabaseDownloader.IsCheckingForUpdates)
			{
				return false;
			}

			if (ContentDatabaseDownloader.IsUpdatingDatabase)
			{
				return false;
			}

			if (ResourceManager.ResourceDatabase.IsDownloadingDatabase)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Called every frame while the state is loaded.
		/// </summary>
		public void OnStateUpdate()
		{

		}

		/// <summary>
		/// Handle canceling here, for example if the state should simply end if userlogs out.
		/// </summary>
		public void OnStateCancel()
		{

		}

		#endregion

		/// <summary>
		/// Start downloading of database
		/// </summary>
		public void UpdateDatabases()
		{
			// Do not download databases in Unityeditor
			if (Application.isEditor)
			{
				return;
			}


			Debug.Log("Checking for updates to the application databases.");
			ContentDatabaseDownloader.CheckForUpdates();
		}

		#endregion

		#region Private Interface

		#region Private Members
		private static bool hasRegisteredResourceDatabase = false;
		#endregion

		#region Private Methods

		private static void RegisterResourceDatabase()
		{
			string databasePath = ResourceManager.ResourceDatabase.DownloadedDatabasePath;
			ContentDatabaseDownloader.RegisterDatabase(ResourceDatabaseName, databasePath, ValidateResourceDatabase);
		}

		/// <summary>
		/// Copy the database from the temporary to the final path and delete the temporary path file.
		/// </summary>
		/// <returns><c>true</c>, if resource database was validated, <c>false</c> otherwise.</returns>
		/// <param name="databasePath">Database path.</param>
		/// <param name="temporaryDatabasePath">Temporary database path.</param>
		/// <param name="finalDatabasePath">Final database path.</param>
		private static bool ValidateResourceDatabase(string databasePath, string temporaryDatabasePath, string finalDatabasePath)
		{
			File.Copy(temporaryDatabasePath, finalDatabasePath, true);
			File.Delete(temporaryDatabasePath);

			ResourceManager.ResourceDatabase.ReloadDatabase();

			return true;
		}


		#endregion

		#endregion
	}
}
