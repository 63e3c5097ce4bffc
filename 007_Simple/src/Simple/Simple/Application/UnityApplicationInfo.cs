using System;

namespace BackendAPI.Simple.Application
{
	/// <summary>
	/// The information of the running app: its bundle identifier and name as the engine reports them, its version
	/// from the build's version data.
	/// </summary>
	public sealed class UnityApplicationInfo : IApplicationInfo
	{
		public string BundleID
		{
			get { return UnityEngine.Application.identifier; }
		}

		public string ApplicationName
		{
			get { return UnityEngine.Application.productName; }
		}

		public int ApplicationVersion
		{
			get { return Versioning.VersionInfo.AndroidVersionCode; }
		}

		public string ApplicationFullVersion
		{
			get { return Versioning.VersionInfo.FullBuildVersion; }
		}
	}
}
