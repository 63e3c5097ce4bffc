/*
 * Version constants. Version is parsed from VersionString when the class initializes, so that
 * string must stay in a valid version format.
 */
using System;

namespace GaldeVio
{
	public static class GaldeVioVersion
	{
		public const string	VersionString = "1.1.0" ;
		internal const string DllVersionString = "1.0.0";
		public static readonly Version	Version = new Version(VersionString) ;
	}
}
