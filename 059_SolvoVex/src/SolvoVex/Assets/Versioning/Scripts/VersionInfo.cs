using System;
using UnityEngine;

namespace Versioning
{
  /// <summary>
  /// Provides convenient access to auto-generated version information for the app or game.
  /// </summary>
  public static class VersionInfo
  {
    public const string CloudBuildServiceName = "CloudBuild";

    public const string JenkinsServiceName = "Jenkins";

    #region Fields

    internal const string VersionDataFileName = "Version";
    internal const string VersionDataPath = "SolvoVex/Version";

    private static string fullBuildVersion;
    private static string buildVersion;
    private static string shortBuildVersion;
    private static int androidVersionCode;
    private static int buildNumber;
    private static string buildService;
    private static string gitCommitHash;
    private static string gitBranch;
    private static string releaseName;
    private static int revision;
    private static DateTime buildDate;

    #endregion // Fields

    #region Properties

    /// <summary>
    /// Full version string of the app or game.
    /// </summary>
    public static string FullBuildVersion { get { return fullBuildVersion; } }

    /// <summary>
    /// Value of the dotted version string of the app or game, excluding the fourth component, if any.
    /// </summary>
    public static string BuildVersion { get { return buildVersion; } }

    /// <summary>
    /// Convenience version of the dotted version string of the app or game, consisting of only the first two components, e.g. "1.2.3.4" becomes "1.2".
    /// </summary>
    public static string ShortBuildVersion { get { return shortBuildVersion; } }

    /// <summary>
    /// Android "Bundle Version Code" integer value, to specify a build as newer than any build with a smaller value.
    /// </summary>
    public static int AndroidVersionCode { get { return androidVersionCode; } }

    /// <summary>
    /// iOS "Build Number" string value, to specify a build as newer than any build with a smaller value.
    /// </summary>
    public static string IOSBuildNumber { get { return fullBuildVersion; } }

    /// <summary>
    /// The Subversion branch revision number.
    /// </summary>
    public static int SVNRevision { get { return revision; } }

    /// <summary>
    /// Determines whether the current build was built with Cloud Build.
    /// </summary>
    public static bool IsBuiltWithCloudBuild { get { return string.Equals(BuildService, CloudBuildServiceName); } }

    /// <summary>
    /// Determines whether the current build was built with Jenkins.
    /// </summary>
    public static bool IsBuiltWithJenkins { get { return string.Equals(BuildService, JenkinsServiceName); } }

    [Obsolete("Replace this with the 'BuildNumber' property, and check if the build service is Cloud Build.", true)]
    public static int CloudBuildNumber { get { return IsBuiltWithCloudBuild ? BuildNumber : 0; } }

    /// <summary>
    /// The build number given by the build service, if any.
    /// </summary>
    public static int BuildNumber { get { return buildNumber; } }

    /// <summary>
    /// The name of the build service used to generate the current build, if any.
    /// The "CloudBuildServiceName" and "JenkinsServiceName" constants are available for comparison with this string.
    /// </summary>
    public static string BuildService { get { return buildService; } }

    /// <summary>
    /// The Git commit hash of the project from which the build was generated.
    /// </summary>
    public static string GitCommitHash { get { return gitCommitHash; } }

    /// <summary>
    /// The Git branch from which the build was generated.
    /// </summary>
    public static string GitBranch { get { return gitBranch; } }

    /// <summary>
    /// A friendly name of the test operation, corresponding to the branch name of a Test build.
    /// Otherwise this will be empty.
    /// </summary>
    public static string ReleaseName { get { return releaseName; } }

    /// <summary>
    /// An alternative version number, typically the Subversion revision number that generated the current build.
    /// </summary>
    public static int Revision { get { return revision; } }

    /// <summary>
    /// The timestamp of the build.
    /// </summary>
    public static DateTime BuildDate { get { return buildDate; } }

    /// <summary>
    /// The version number of the Unity Editor that was used for generating the current build.
    /// </summary>
    public static string UnityVersion { get { return Application.unityVersion; } }

    #endregion // Properties

    #region Constructors and Methods

    static VersionInfo()
    {
      // Initialize the version info here, before attempting to load it.
      fullBuildVersion = "0.0.0.0";
      buildVersion = "0.0.0";
      shortBuildVersion = "0.0";
      androidVersionCode = 0;
      buildNumber = 0;
      buildService = "";
      gitCommitHash = "";
      gitBranch = "";
      releaseName = "";
      revision = 0;
      buildDate = DateTime.MinValue;
      GetVersionInfo();  // This modifies any values set here.
    }

    /// <summary>
    /// Gets and stores version info from the generated VersionData.
    /// </summary>
    private static void GetVersionInfo()
    {
      // Attempt to load the version data.
      var versionData = Resources.Load<VersionData>(VersionDataPath);   // During editing, note that changing this path requires updating the scripts that generate the version files.
      if (versionData != null)
      {
        // Retrieve the version info from the VersionData resource.
        fullBuildVersion = versionData.FullBuildVersion;
        buildVersion = versionData.ShortBuildVersion;
        if (string.IsNullOrEmpty(fullBuildVersion))
        {
          if (!string.IsNullOrEmpty(buildVersion))
          {
            fullBuildVersion = buildVersion;
          }
          else
          {
            // Neither version is defined, set safe defaults.
            fullBuildVersion = "0.0.0.0";
            buildVersion = "0.0.0";
          }
        }
        else if (string.IsNullOrEmpty(buildVersion))
        {
          // Version string was not saved, extract it using the full version.
          buildVersion = GetShortVersionString(fullBuildVersion, 3);
        }

        // Generate the shortened version from the successfully assigned version strings.
        shortBuildVersion = GetShortVersionString(buildVersion, 2);

        // Set other version data.
        androidVersionCode = versionData.AndroidVersionCode;
        revision = versionData.Revision;
        buildNumber = versionData.BuildNumber;
        buildService = versionData.BuildService;
        gitCommitHash = versionData.GitCommitHash;
        gitBranch = versionData.GitBranch;
        releaseName = versionData.ReleaseName;
        buildDate = versionData.BuildDate;
      }
      else
      {
        // Extract all the version info from the preassigned version strings.
        fullBuildVersion = Application.version;
        buildVersion = Application.version;
        shortBuildVersion = GetShortVersionString(buildVersion, 2);
        androidVersionCode = 0;
        revision = 0;
        buildNumber = 0;
        buildService = "";
        gitCommitHash = "";
        gitBranch = "";
        releaseName = "";
        buildDate = DateTime.UtcNow;
      }
    }
    
    /// <summary>
    /// Convert a version string to a shortened version string with a choice of how many components to keep.
    /// </summary>
    /// <param name="versionStr">Version string to shorten.</param>
    /// <param name="count">Number of version components to keep.</param>
    private static string GetShortVersionString(string versionStr, int count)
    {
      if (string.IsNullOrEmpty(versionStr))
      {
        return "0.0";  // Return safe default value.
      }
      Version version;
      try
      {
        version = new Version(versionStr);
        return version.ToString(count);
      }
      catch
      {
        // Unable to construct Version.
        try
        {
          // Fall back to the default version.
          return new Version("0.0.0.0").ToString(count);
        }
        catch
        {
          return count > 2 ? "0.0.0" : "0.0";
        }
      }
    }

    /// <summary>
    /// Refresh version info. Useful after another class has updated and saved the VersionData asset.
    /// </summary>
    public static void Refresh()
    {
      GetVersionInfo();
    }

    #endregion // Constructors and Methods
  }
}
