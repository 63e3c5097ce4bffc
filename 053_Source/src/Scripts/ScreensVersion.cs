/*
 * Version constants, where Version is parsed from VersionString when the type is initialized.
 */
using System;

namespace Screens
{
	public static class ScreensVersion
	{
		public const string VersionString = "0.10.1";
		public const string DLLVersionString = "0.0.0";
		public static readonly Version Version = new Version(VersionString);
	}
}
