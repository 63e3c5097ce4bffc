using System;

namespace BackendAPI.Simple.Application
{
	/// <summary>
	/// Information about the application that is running.
	/// </summary>
	public interface IApplicationInfo
	{
		/// <summary>
		/// Gets the application bundle identifier.
		/// </summary>
		string BundleID { get; }
		/// <summary>
		/// Gets the application name.
		/// </summary>
		string ApplicationName { get; }
		/// <summary>
		/// Gets the application version.
		/// </summary>
		int ApplicationVersion { get; }
		/// <summary>
		/// Gets the application full version.
		/// </summary>
		string ApplicationFullVersion { get; }
	}
	
	/// <summary>
	/// Provides access to the current application information.
	/// </summary>
	public static class ApplicationInfo
	{
		private static IApplicationInfo applicationInfo;

		/// <summary>
		/// Gets the application bundle identifier.
		/// </summary>
		public static string BundleID
		{
			get
			{
				if (applicationInfo == null)
				{
					throw new InvalidOperationException("The application information implementation has not been set.");
				}
				return applicationInfo.BundleID;
			}
		}
		/// <summary>
		/// Gets the application name.
		/// </summary>
		public static string ApplicationName
		{
			get
			{
				if (applicationInfo == null)
				{
					throw new InvalidOperationException("The application information implementation has not been set.");
				}
				return applicationInfo.ApplicationName;
			}
		}
		/// <summary>
		/// Gets the application unique version.
		/// </summary>
		public static int ApplicationVersion
		{
			get
			{
				if (applicationInfo == null)
				{
					throw new InvalidOperationException("The application information implementation has not been set.");
				}
				return applicationInfo.ApplicationVersion;
			}
		}
		/// <summary>
		/// Gets the application full formatted version.
		/// </summary>
		public static string ApplicationFullVersion
		{
			get
			{
				if (applicationInfo == null)
				{
					throw new InvalidOperationException("The application information implementation has not been set.");
				}
				return applicationInfo.ApplicationFullVersion;
			}
		}

		/// <summary>
		/// Sets the application information implementation.
		/// </summary>
		/// <param name="applicationInfo">The application information implementation.</param>
		public static void SetDeviceInfo(IApplicationInfo applicationInfo)
		{
			ApplicationInfo.applicationInfo = applicationInfo;
		}
	}
}
