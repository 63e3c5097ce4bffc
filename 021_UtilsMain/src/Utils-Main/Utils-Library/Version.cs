/*
 * Holds the library version as constant strings, plus a System.Version parsed from VersionString.
 */
using System;

namespace Utils
{
	/// <summary>
	/// Stores version information.
	/// </summary>
	public static class UtilsVersion
	{
		public const string VersionString		= "0.17.2";
		public const string DllVersionString	= "0.0.0";

		/// <summary>
		/// Parsed once at type initialization, so an unparsable VersionString makes the first use
		/// of UtilsVersion throw.
		/// </summary>
		public static readonly System.Version Version = new System.Version(VersionString);
	}
}
