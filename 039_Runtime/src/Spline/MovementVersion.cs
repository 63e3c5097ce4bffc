/*
 * Holds the package version text and a Version object parsed from it.
 */
using System;

namespace Movement
{
	public static class MovementVersion
	{
		public const string VersionString = "0.7.0";
		public const string DLLVersionString = "0.0.0";

		public static readonly Version Version = new Version(VersionString);
	}
}
