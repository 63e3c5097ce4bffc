/*
 * Stores build version data as a Unity ScriptableObject asset. Its private serialized fields hold
 * the values that persist with the asset, public getters expose them, and internal setters let
 * code in the same assembly write them. VersionInfo loads this asset from Resources and copies
 * each value into its static fields.
 */
using System;
using UnityEngine;

namespace Versioning
{
  /// <summary>
  /// Contains version information for the app or game.
  /// This is implemented as a standalone class rather than inside VersionInfo to help serialization.
  /// </summary>
  sealed class VersionData : ScriptableObject
  {
    [SerializeField]
    private int androidVersionCode = 0;

    [SerializeField]
    private int buildNumber = 0;

    [SerializeField]
    private int revision = 0;

    [SerializeField]
    private long buildDateTicks = 0;

    public string FullBuildVersion
    {
      get { return fullBuildVersion; }
      internal set { fullBuildVersion = value; }
    }
    [SerializeField]
    private string fullBuildVersion = "0.0.0.0";

    public string ShortBuildVersion
    {
      get { return shortBuildVersion; }
      internal set { shortBuildVersion = value; }
    }
    [SerializeField]
    private string shortBuildVersion = "0.0.0";

    public int AndroidVersionCode
    {
      get { return androidVersionCode; }
      internal set { androidVersionCode = value; }
    }

    public int BuildNumber
    {
      get { return buildNumber; }
      internal set { buildNumber = value; }
    }

    public string BuildService
    {
      get { return buildService; }
      internal set { buildService = value; }
    }
    [SerializeField]
    private string buildService = "";

    public string GitCommitHash
    {
      get { return gitCommitHash; }
      internal set { gitCommitHash = value; }
    }
    [SerializeField]
    private string gitCommitHash = "";

    public string GitBranch
    {
      get { return gitBranch; }
      internal set { gitBranch = value; }
    }
    [SerializeField]
    private string gitBranch = "";

    public string ReleaseName
    {
      get { return releaseName; }
      internal set { releaseName = value; }
    }
    [SerializeField]
    private string releaseName = "";

    public int Revision
    {
      get { return revision; }
      internal set { revision = value; }
    }

    public DateTime BuildDate
    {
      // The ticks are always read back with Utc kind, whatever kind the assigned value had.
      get { return new DateTime(buildDateTicks, DateTimeKind.Utc); }
      // ToUniversalTime shifts Local and Unspecified values by the machine's offset before
      // storing, so a local 12:00 at UTC+2 is stored as 10:00 UTC.
      internal set { buildDateTicks = value.ToUniversalTime().Ticks; }
    }
  }
}
