using System;

namespace Versioning
{
  /// <summary>
  /// Stores the Versioning plugin version in a way that other scripts can access it.
  /// </summary>
  public static class VersioningVersion
  {
    /// <summary>
    /// Complete plugin version string.
    /// </summary>
    public const string VersionString = "1.3.1";
    /// <summary>
    /// Dll-only version number.
    /// </summary>
    internal const string DllVersionString = "1.0.0";

    /// <summary>
    /// Complete plugin version.
    /// </summary>
    public static readonly Version Version = new Version(VersionString);
  }
}
