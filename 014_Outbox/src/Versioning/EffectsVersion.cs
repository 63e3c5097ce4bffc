using System;

namespace Effects
{
	//http://www.versioneye.com/help/pages/version_numbers#understanding_major_and_minor_versions
	public static class EffectsVersion
	{
		/// <summary>	Full version of DLL is "0.17.3" </summary>
		public const string VersionString = "0.17.3";

		/// <summary>	This is the version of the DLL. Trinary versioning, see URL. </summary>
		public const string DLLVersionString = "0.0.0";
		public static readonly Version Version = new Version(VersionString);
	}
}
