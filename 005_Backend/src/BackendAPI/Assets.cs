using System;
using CalmWeb;
using Utils;
using BackendAPI.Helpers;

namespace BackendAPI
{
	/// <summary>
	/// Class to manage and retrieve assets stored in the backend server.
	/// </summary>
	public static class Assets
	{
		// CLASSES
		//-------------------------

		/// <summary>
		/// A structure that contains information about how to download a file.
		/// </summary>
		[Serializable]
		public struct AssetFileDownloadInfo
		{
			// Fields
			//-------------------------
			private string url;
			private string method;
			private string mimeType;
			/// <summary>
			/// The expiration is read from the serialized key "exp" rather than from the field
			/// name.
			/// </summary>
			[SerializedProperty("exp")]
			private DateTime expirationDate;


			// Properties
			//-------------------------

			/// <summary>
			/// The URL to use to start downloading the asset file.
			/// </summary>
			public string URL
			{
				get { return url; }
			}

			/// <summary>
			/// The method to use when issuing the request (e.g. "GET" or "POST").
			/// </summary>
			public string Method
			{
				get { return method; }
			}

			/// <summary>
			/// The MIME Content-Type value of the asset file.
			/// </summary>
			public string MimeType
			{
				get { return mimeType; }
			}

			/// <summary>
			/// The date when the download info (e.g. URL) will no longer be valid.
			/// </summary>
			public DateTime ExpirationDate
			{
				get { return expirationDate; }
			}


			// Constructors
			//-------------------------

			/// <summary>
			/// Creates a new asset file download info instance.
			/// </summary>
			/// <param name="url">The URL to use to start downloading the asset file.</param>
			private AssetFileDownloadInfo(string url)
			{
				this.url = url;
				this.method = null;
				this.mimeType = null;
				this.expirationDate = DateTime.MinValue;
			}
		}


		// CONSTANTS
		//-------------------------

		/// <summary>
		/// The download priority to use for asset downloads.
		/// </summary>
		private const APIRequest.RequestPriority AssetDownloadPriority = APIRequest.RequestPriority.Lowest;


		// STATIC PROPERTIES
		//-------------------------

		private static string APIEndpoint
		{
			// This is read on every call, so later requests pick up a changed regional endpoint.
			get { return Configuration.APIEndpoints.RegionalEndpoint; }
		}

		// PRIVATE FUNCTIONS
		//-------------------------

		private static bool CreateParentDirectoryIfNotExist(string path)
		{
			// First check if the directory already exists.
			string directoryPath = System.IO.Path.GetDirectoryName(path);

			// GetDirectoryName gives null for a root path and an empty string for a bare file
			// name. In both cases there is nothing to create, so the method reports success.
			if (!string.IsNullOrEmpty(directoryPath) && !System.IO.Directory.Exists(directoryPath))
			{
				// If it does not exist, create the directories including all their 
				// parents.
				System.IO.DirectoryInfo directory = System.IO.Directory.CreateDirectory(directoryPath);

				// Return whether the directory was created or not.
				return (directory != null && directory.Exists);
			}

			// Otherwise return true.
			return true;
		}


		// FUNCTIONS
		//-------------------------

		/// <summary>
		/// Gets the download information for an asset file on the backend server that matches the given file properties.
		/// </summary>
		/// <returns>The file download information request.</returns>
		/// <param name="session">The session of the account that wants to retrieve the information.</param>
		/// <param name="platform">The platform the file is created for.</param>
		/// <param name="fileID">The ID of the file on the server.</param>
		/// <param name="fileVersion">The version of the file to retrieve.</param>
		/// <param name="doneAction">The action to perform when the request is done, regardless of its result.</param>
		/// <param name="userData">Optional custom-user data value to include with the request.</param>
		[Request(RequiresAuth = true, RequiresAccountAuth = false)]
		public static APIRequest<AssetFileDownloadInfo> GetFileDownloadInfo(Session session, AssetPlatform platform, int fileID, int fileVersion = 0, APIRequest.RequestDoneDelegate<AssetFileDownloadInfo> doneAction = null, object userData = null)
		{
			if (session == null)
				throw new ArgumentNullException("session");
			else if (!Enum.IsDefined(typeof(AssetPlatform), platform))
				throw new ArgumentException("The asset platform is not defined.", "platform");
			else if (fileID <= 0)
				throw new ArgumentOutOfRangeException("fileID");
			else if (fileVersion < 0)
				throw new ArgumentOutOfRangeException("fileVersion");

			APIRequest<AssetFileDownloadInfo> request = new APIRequest<AssetFileDownloadInfo>(session, doneAction, userData);
			request.Priority = (int)AssetDownloadPriority;

			QueryData reqData = new QueryData();
			reqData.Add("msg", 0);
			reqData.Add("id", fileID);
			reqData.Add("version", fileVersion);
			// Enum names are sent in invariant lower case, so an enum member named Android becomes
			// "android" whatever the current culture is.
			reqData.Add("platform", platform.ToString().ToLowerInvariant());
			request.MakeGetRequest<AssetFileDownloadInfo>(APIEndpoint, "assetfile/downloadurl", reqData, (req, internalReq, response) =>
			{
				request.SetResponse(response);
				return true;
			});

			return request;
		}

		/// <summary>
		/// Downloads an asset file stored on the backend server.
		/// </summary>
		/// <returns>The file download request.</returns>
		/// <param name="session">The session of the account that wants to download the file.</param>
		/// <param name="platform">The platform the file is created for.</param>
		/// <param name="fileID">The ID of the file on the server.</param>
		/// <param name="fileVersion">The version of the file to retrieve.</param>
		/// <param name="downloadPath">The path to save the file downloaded.</param>
		/// <param name="doneAction">The action to perform when the request is done, regardless of its result.</param>
		/// <param name="userData">Optional custom-user data value to include with the request.</param>
		[Request(RequiresAuth = true, RequiresAccountAuth = false)]
		public static APIRequest DownloadFile(Session session, AssetPlatform platform, int fileID, int fileVersion, string downloadPath, APIRequest.RequestDoneDelegate doneAction = null, object userData = null)
		{
			// The platform is not checked here. GetFileDownloadInfo throws for an undefined
			// platform, and by then the parent directory may already exist.
			if (session == null)
				throw new ArgumentNullException("session");
			else if (fileID <= 0)
				throw new ArgumentOutOfRangeException("fileID");
			else if (fileVersion < 0)
				throw new ArgumentOutOfRangeException("fileVersion");
			else if (downloadPath == null)
				throw new ArgumentNullException("downloadPath");

			APIRequest request = new APIRequest(session, doneAction, userData);

			// Directory creation happens before any network call. If it fails, the request is
			// returned already in the IO_UNAUTHORIZED error state and nothing is sent.
			if (!CreateParentDirectoryIfNotExist(downloadPath))
			{
				request.SetError("IO_UNAUTHORIZED");
				return request;
			}

			request.SetStatus("RETRIEVING_DOWNLOAD_INFO");
			// The download runs in two steps: the child request first asks the server for the
			// download URL and method, and only its callback starts the real download. The status
			// changes to DOWNLOADING_FILE only after the info arrives.
			request.SetChildRequest(GetFileDownloadInfo(session, platform, fileID, fileVersion, (req1, dummy) =>
			{
				if (req1.IsSuccessful)
				{
					AssetFileDownloadInfo info = req1.Response;

					request.SetStatus("DOWNLOADING_FILE");
					request.MakeDownloadRequest(info.Method, info.URL, false, downloadPath, null, (req2, intReq) =>
					{
						return true;
					});
				}
				else
				{
					// A failed lookup is copied onto the parent request. An error code, with its
					// value, takes precedence, and the child's exception is used only when no
					// error code is set.
					if (req1.Error != null)
						request.SetError(req1.Error, req1.ErrorValue);
					else
						request.SetException(req1.Exception);
				}
			}, null));

			return request;
		}
	}
}
