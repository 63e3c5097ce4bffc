using System;

namespace Profiles
{
	/// <summary>
	/// Version for the profiles system.
	/// </summary>
	public static class ProfilesVersion
	{
		// the system library version
		public const string VersionString = "0.7.0";
		// project expected profile library version 
		// - update if we change the library dll and expect the new one
		public const string DLLVersionString = "0.0.0";
		public static readonly Version Version = new Version(VersionString);
	}
}
