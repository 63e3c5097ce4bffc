/*
 * Holds the puzzle version both as a string and as a parsed System.Version.
 */
namespace Puzzle
{
	using System;

	public static class PuzzleVersion
	{
		public const string VersionString = "0.2.1";
		public static readonly Version Version = new Version(VersionString);

		public const string DLLVersionString = "0.0.0";
	}
}
